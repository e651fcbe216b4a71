// Stand-in for Unity 4's UnityEngine.Object: names, destroyed objects that compare equal to
// null, Instantiate (deep copies of a GameObject hierarchy) and Destroy (at the end of the frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] private string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		/// <summary>
		/// Unlike Unity, whose Equals also treats a destroyed object as equal to null, this stub
		/// compares references only, so a destroyed object's Equals(null) is false.
		/// </summary>
		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		/// <summary>
		/// Unity's ToString gives the name followed by the type in brackets; this stub gives the
		/// bare name.
		/// </summary>
		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// The copy is activated inside the call below before these lines move it, whereas Unity
		/// places it at the given position and rotation before its Awake runs.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(original);
			GameObject go = copy as GameObject ?? (copy as Component).gameObject;
			go.transform.position = position;
			go.transform.rotation = rotation;
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			if (ReferenceEquals(original, null))
				throw new ArgumentException("The Object you want to instantiate is null.");
			Component component = original as Component;
			GameObject go = original as GameObject;
			if (component != null)
				go = component.gameObject;
			if (go == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject clone = CloneHierarchy(go, null, map);
			clone.name = go.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				Component from = pair.Key as Component;
				if (from != null && !(from is Transform))
					CopyFields(from, pair.Value, map);
			}
			clone.Activate();
			return component != null ? (Object)map[component] : clone;
		}

		private static GameObject CloneHierarchy(GameObject go, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(go.name);
			copy.tag = go.tag;
			copy.layer = go.layer;
			copy.activeSelfValue = go.activeSelfValue;
			map[go] = copy;
			map[go.transform] = copy.transform;
			copy.transform.SetLocal(parent, go.transform.localPosition, go.transform.localRotation, go.transform.localScale);
			foreach (Component c in go.components)
			{
				if (c is Transform)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType());
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in go.transform.children.ToArray())
				CloneHierarchy(child.gameObject, copy.transform, map);
			return copy;
		}

		private static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				bool engineType = t.Assembly.GetName().Name != "Assembly-CSharp";
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly)
						continue;
					// Fields of game scripts are copied only when public; Unity also copies
					// private ones marked SerializeField.
					if (!engineType && !f.IsPublic)
						continue;
					object value;
					if (CloneValue(f.GetValue(from), map, out value))
						f.SetValue(to, value);
				}
			}
		}

		// Copies a serialized value: engine objects inside the copied hierarchy are pointed at their
		// copies, arrays, lists and [Serializable] classes are copied, other classes are left out.
		private static bool CloneValue(object value, Dictionary<object, object> map, out object result)
		{
			result = value;
			if (value == null || value is string || value.GetType().IsValueType)
				return true;
			if (value is Object)
			{
				object mapped;
				if (map.TryGetValue(value, out mapped))
					result = mapped;
				return true;
			}
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					object element;
					CloneValue(source.GetValue(i), map, out element);
					copy.SetValue(element, i);
				}
				result = copy;
				return true;
			}
			if (value is IList && type.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object element;
					CloneValue(item, map, out element);
					copy.Add(element);
				}
				result = copy;
				return true;
			}
			if (!type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(object).Assembly)
				return false;
			result = Activator.CreateInstance(type);
			CopyFields(value, result, map);
			return true;
		}

		// The active components of that type in the scene.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (Component c in Engine.components)
				if (type.IsInstanceOfType(c) && !c.destroyed && c.gameObject.activeInHierarchy)
					found.Add(c);
			return found.ToArray();
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj == null)
				return;
			Engine.ScheduleDestroy(obj, Time.time + t);
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;

		public RequireComponent(Type type)
		{
			this.type = type;
		}
	}

	// Unity 4's legacy networking attribute, which PUN uses to mark its RPC methods.
	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute
	{
	}
}
