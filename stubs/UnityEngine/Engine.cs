// Stand-in for the Unity 4 player around the scripts: the host registers levels and prefabs here
// and runs the frame loop, which sends the scripts' messages (Awake, Start, Update, LateUpdate,
// OnGUI, triggers, OnDestroy), resumes coroutines and destroys objects at the end of the frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float fixedStep = 0.02f;
		public static Action<string> output = Console.WriteLine;
		public static string prefsPath = "PlayerPrefs.txt";

		// Called once a frame before the scripts' Update, while the scene can still take messages.
		public static event Action beforeUpdate;

		internal static bool buildingAsset, loading;
		internal static List<GameObject> scene = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		private static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		private static List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
		private static Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		private static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		private static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		internal static int loadedLevel = -1, pendingLevel = -1;
		private static HashSet<string> printed = new HashSet<string>();

		public static void AddLevel(string name, Action build)
		{
			levels.Add(new KeyValuePair<string, Action>(name, build));
		}

		// The prefab is built on its first load, outside the scene.
		public static void AddPrefab(string path, Func<GameObject> build)
		{
			prefabBuilders[path] = build;
		}

		internal static Object LoadAsset(string path)
		{
			Object asset;
			if (assets.TryGetValue(path, out asset))
				return asset;
			Func<GameObject> build;
			if (prefabBuilders.TryGetValue(path, out build))
			{
				buildingAsset = true;
				try
				{
					asset = build();
				}
				finally
				{
					buildingAsset = false;
				}
			}
			else if (path.StartsWith("Interface/") || path.StartsWith("Textures/"))
				asset = new Texture2D(64, 64);
			else
				return null;
			asset.name = path.Substring(path.LastIndexOf('/') + 1);
			assets[path] = asset;
			return asset;
		}

		public static string levelName
		{
			get { return loadedLevel < 0 ? "" : levels[loadedLevel].Key; }
		}

		// Replaces every object of the current scene by the level's.
		public static void LoadLevel(int index)
		{
			pendingLevel = -1;
			foreach (GameObject go in scene.ToArray())
				if (go.transform.parent == null)
					DestroyNow(go);
			scene.Clear();
			components.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			Physics.Reset();
			printed.Clear();
			loadedLevel = index;
			loading = true;
			try
			{
				levels[index].Value();
			}
			finally
			{
				loading = false;
			}
			foreach (GameObject go in scene.ToArray())
				if (go.transform.parent == null)
					go.Activate();
		}

		// Runs one frame of fixedStep seconds, scaled by Time.timeScale. The player's input events
		// (NGUI's clicks and submits) are handled after the scripts' Update.
		public static void Frame(Action input = null)
		{
			Input.NextFrame();
			Time.deltaTime = fixedStep * Time.timeScale;
			Time.time += Time.deltaTime;

			foreach (Behaviour b in Live())
				if (!b.started && IsLive(b))
				{
					b.started = true;
					Send(b, "Start", null);
				}
			Physics.Step();
			ResumeCoroutines(true);
			if (beforeUpdate != null)
				beforeUpdate();
			foreach (Behaviour b in Live())
				if (b.started && IsLive(b))
					Send(b, "Update", null);
			if (input != null)
				input();
			ResumeCoroutines(false);
			foreach (Behaviour b in Live())
				if (b.started && IsLive(b))
					Send(b, "LateUpdate", null);
			GUI.BeginFrame();
			foreach (Behaviour b in Live())
				if (b.started && IsLive(b))
					Send(b, "OnGUI", null);
			GUI.EndFrame();

			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
				if (d.Value <= Time.time)
				{
					destroyQueue.Remove(d);
					DestroyNow(d.Key);
				}
			if (pendingLevel >= 0)
				LoadLevel(pendingLevel);
		}

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds / fixedStep); i > 0; i--)
				Frame();
		}

		// The behaviours that are active and enabled now, in the order they were made.
		private static List<Behaviour> Live()
		{
			List<Behaviour> live = new List<Behaviour>();
			foreach (Component c in components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null && IsLive(b))
					live.Add(b);
			}
			return live;
		}

		private static bool IsLive(Behaviour b)
		{
			return b.enabled && b.awoken && !b.destroyed && b.gameObject.activeInHierarchy;
		}

		private static void ResumeCoroutines(bool fixedUpdate)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
					c.done = true;
				else if (c.waitsForFixedUpdate == fixedUpdate)
					c.Step();
				if (c.done)
					coroutines.Remove(c);
			}
		}

		// Sends a message to every active behaviour of the scene, as Photon's callbacks are.
		public static void Broadcast(string message, params object[] args)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && c.gameObject.activeInHierarchy)
					Send(c, message, args);
		}

		// The window gains or loses focus.
		public static void Focus(bool focused)
		{
			Broadcast("OnApplicationFocus", focused);
		}

		internal static void SendToObject(GameObject go, string message, object arg)
		{
			foreach (Component c in go.components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.enabled && !b.destroyed)
					Send(b, message, new object[] { arg });
			}
		}

		internal static void Wake(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || b.awoken)
				return;
			b.awoken = true;
			Send(b, "Awake", null);
		}

		// Finds the message by name on the runtime type, private ones and those of base classes
		// included, and calls it; an exception is printed and the frame goes on.
		public static bool Send(Component target, string message, object arg)
		{
			object[] args = arg == null ? new object[0] : arg as object[] ?? new object[] { arg };
			MethodInfo method = FindMessage(target.GetType(), message, args.Length);
			if (method == null)
				return false;
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException);
			}
			return true;
		}

		internal static MethodInfo FindMessage(Type type, string message, int argCount)
		{
			MethodInfo method;
			if (messages.TryGetValue((type, message + argCount), out method))
				return method;
			for (Type t = type; t != null && method == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == message && m.GetParameters().Length == argCount)
					{
						method = m;
						break;
					}
			messages[(type, message + argCount)] = method;
			return method;
		}

		// Printed once a level, as Unity's console collapses repeats.
		internal static void LogException(Exception e)
		{
			string where = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Split(" in ")[0].Trim();
			string line = e.GetType().Name + ": " + e.Message + " " + where;
			if (printed.Add(line))
				output(line);
		}

		internal static void ScheduleDestroy(Object obj, float time)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, time));
		}

		private static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				obj.destroyed = true;
				return;
			}
			foreach (Transform child in go.transform.children.ToArray())
				DestroyNow(child.gameObject);
			foreach (Component c in go.components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.awoken)
					Send(b, "OnDestroy", null);
				c.destroyed = true;
				components.Remove(c);
			}
			go.destroyed = true;
			scene.Remove(go);
			if (go.transform.parent != null)
				go.transform.parent.children.Remove(go.transform);
		}

		// Clears the scene, the registrations and the clock, for a fresh start.
		public static void Reset()
		{
			scene.Clear();
			components.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			levels.Clear();
			prefabBuilders.Clear();
			assets.Clear();
			loadedLevel = pendingLevel = -1;
			Physics.Reset();
			Time.time = 0;
			Time.timeScale = 1;
			Input.Reset();
			PlayerPrefs.Reload();
		}
	}

	public static class Time
	{
		public static float deltaTime;
		public static float time;
		public static float timeScale = 1;
	}

	public static class Screen
	{
		/// <summary>
		/// These sizes are fixed values in this stub, while Unity's Screen.width and Screen.height
		/// follow the player's window.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
		public static bool lockCursor;
		/// <summary>
		/// Setting this only stores the flag and changes no window, unlike Unity, where it switches
		/// the player between full screen and windowed.
		/// </summary>
		public static bool fullScreen;
	}

	public static class Application
	{
		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isWebPlayer
		{
			get { return false; }
		}

		public static int loadedLevel
		{
			get { return Engine.loadedLevel; }
		}

		public static string loadedLevelName
		{
			get { return Engine.levelName; }
		}

		// The level is loaded at the end of the frame.
		public static void LoadLevel(int index)
		{
			Engine.pendingLevel = index;
		}

		/// <summary>
		/// The URL is only printed here, while Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url)
		{
			Engine.output("Application.OpenURL: " + url);
		}

		/// <summary>
		/// The script is only printed here, while Unity's web player runs it in the page that holds
		/// the player.
		/// </summary>
		public static void ExternalEval(string script)
		{
			Engine.output("Application.ExternalEval: " + script);
		}

		/// <summary>
		/// This only prints a line and the frame loop goes on, while Unity closes the built player.
		/// </summary>
		public static void Quit()
		{
			Engine.output("Application.Quit");
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Any path under Interface/ or Textures/ that has no registered prefab gives a blank 64 by
		/// 64 texture here, where Unity's Resources.Load gives null for an asset that is not in
		/// Resources.
		/// </summary>
		public static Object Load(string path)
		{
			return Engine.LoadAsset(path);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.output(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			Engine.output("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Engine.output("Error: " + message);
		}
	}

	// Kept in a small text file (Engine.prefsPath), one "key<TAB>value" a line.
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;

		private static Dictionary<string, string> Values()
		{
			if (values == null)
			{
				values = new Dictionary<string, string>();
				if (System.IO.File.Exists(Engine.prefsPath))
					foreach (string line in System.IO.File.ReadAllLines(Engine.prefsPath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0)
							values[line.Substring(0, tab)] = line.Substring(tab + 1);
					}
			}
			return values;
		}

		internal static void Reload()
		{
			values = null;
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return Values().TryGetValue(key, out value) ? value : defaultValue;
		}

		public static int GetInt(string key)
		{
			int value;
			return int.TryParse(GetString(key, "0"), out value) ? value : 0;
		}

		/// <summary>
		/// The whole file is rewritten on every set here, while Unity keeps changes in memory and
		/// writes them on quit or on PlayerPrefs.Save.
		/// </summary>
		public static void SetString(string key, string value)
		{
			Values()[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values)
				lines.Add(pair.Key + "\t" + pair.Value);
			System.IO.File.WriteAllLines(Engine.prefsPath, lines);
		}

		public static void SetInt(string key, int value)
		{
			SetString(key, value.ToString());
		}
	}
}
