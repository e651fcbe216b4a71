// Stand-in for Unity 4's physics, kept plain: every collider is a sphere of its radius (times the
// object's scale) around its transform. Casts honour layer masks and ignore colliders that already
// hold their start point (a sphere cast that touches one at its start hits it at distance 0).
// Triggers are reported between objects of different roots when one of the two is a trigger and
// one of them has a Rigidbody on its root, as Unity's rules ask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public float radius = 0.5f;

		internal float worldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal bool live
		{
			get { return enabled && !destroyed && gameObject.activeInHierarchy; }
		}
	}

	public class SphereCollider : Collider
	{
	}

	public class CapsuleCollider : Collider
	{
	}

	// Marks a moving body: trigger messages need one on either side.
	public class Rigidbody : Component
	{
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;

		public Transform transform
		{
			get { return collider.transform; }
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public static class Physics
	{
		public const int AllLayers = ~0;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			return SphereCast(origin, 0, direction, out hit, distance, layerMask);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			List<RaycastHit> hits = Cast(origin, radius, direction, distance, layerMask);
			hit = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit, int layerMask)
		{
			return Raycast(start, end - start, out hit, (end - start).magnitude, layerMask);
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance)
		{
			return Cast(ray.origin, radius, ray.direction, distance, AllLayers).ToArray();
		}

		// Hits along the cast, nearest first.
		private static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			direction = direction.normalized;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				Vector3 center = c.transform.position;
				float r = c.worldRadius;
				Vector3 toCenter = center - origin;
				if (toCenter.magnitude <= r)
					continue;
				float along = Vector3.Dot(toCenter, direction);
				float reach = r + radius;
				if ((toCenter - direction * Mathf.Clamp(along, 0, distance)).magnitude > reach)
					continue;
				float miss = (toCenter - direction * along).magnitude;
				float t = Math.Max(0, along - (float)Math.Sqrt(reach * reach - miss * miss));
				RaycastHit hit = new RaycastHit();
				hit.distance = t;
				hit.collider = c;
				Vector3 sweptCenter = origin + direction * t;
				hit.point = sweptCenter + (center - sweptCenter).normalized * radius;
				hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		private static List<Collider> Colliders()
		{
			List<Collider> found = new List<Collider>();
			foreach (Component c in Engine.components)
			{
				Collider collider = c as Collider;
				if (collider != null && collider.live)
					found.Add(collider);
			}
			return found;
		}

		private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// Sends OnTriggerEnter on the first frame two colliders overlap and OnTriggerStay after.
		internal static void Step()
		{
			List<Collider> colliders = Colliders();
			int n = colliders.Count;
			Vector3[] centers = new Vector3[n];
			float[] radii = new float[n];
			Transform[] roots = new Transform[n];
			bool[] bodies = new bool[n];
			for (int i = 0; i < n; i++)
			{
				centers[i] = colliders[i].transform.position;
				radii[i] = colliders[i].worldRadius;
				roots[i] = colliders[i].transform.root;
				bodies[i] = roots[i].GetComponent<Rigidbody>() != null;
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					if ((!colliders[i].isTrigger && !colliders[j].isTrigger) || (!bodies[i] && !bodies[j]) || roots[i] == roots[j])
						continue;
					if (Vector3.Distance(centers[i], centers[j]) < radii[i] + radii[j])
						now.Add((colliders[i], colliders[j]));
				}
			foreach ((Collider a, Collider b) in now)
			{
				string message = touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
				if (a.live && b.live)
					Engine.SendToObject(a.gameObject, message, b);
				if (a.live && b.live)
					Engine.SendToObject(b.gameObject, message, a);
			}
			touching = now;
		}

		internal static void Reset()
		{
			touching.Clear();
		}
	}
}
