// Stand-in for Unity 4's camera, GUI, art and sound types. Nothing is rendered or played: the
// camera projects points, GUI calls are recorded for the host to print, particle systems and
// audio sources keep their state.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		// The enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled)
						return c;
				}
				return null;
			}
		}

		// A plain perspective projection; z is the depth in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float scale = Screen.height / 2f / (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			if (p.z != 0)
				scale /= p.z;
			return new Vector3(Screen.width / 2f + p.x * scale, Screen.height / 2f + p.y * scale, p.z);
		}
	}

	public enum EventType
	{
		Repaint, keyDown
	}

	public enum ScaleMode
	{
		StretchToFill, ScaleAndCrop, ScaleToFit
	}

	public class Event
	{
		public EventType type;
		public KeyCode keyCode;

		public static Event current;
	}

	// Immediate mode GUI: what OnGUI draws in a frame is kept in GUI.drawn, one line a call.
	public static class GUI
	{
		public static Color color = Color.white;
		public static List<string> drawn = new List<string>();
		private static List<string> frame = new List<string>();
		private static string nextControlName = "", focused = "", typed;
		private static bool focusedFieldDrawn;

		internal static void BeginFrame()
		{
			KeyCode key = Input.FirstKeyDown();
			Event.current = new Event();
			Event.current.type = key == KeyCode.None ? EventType.Repaint : EventType.keyDown;
			Event.current.keyCode = key;
			frame = new List<string>();
			focusedFieldDrawn = false;
		}

		internal static void EndFrame()
		{
			drawn = frame;
		}

		// Host side: text typed while a GUI text field has the focus goes into it.
		public static bool Type(string text)
		{
			if (!focusedFieldDrawn)
				return false;
			typed = text;
			return true;
		}

		private static void Record(string what, Rect r, string text)
		{
			frame.Add(what + " (" + r.x.ToString("0") + ", " + r.y.ToString("0") + ") " + color + ": " + text);
			nextControlName = "";
		}

		public static void Label(Rect position, string text)
		{
			Record("Label", position, text);
		}

		public static void DrawTexture(Rect position, Texture2D image, ScaleMode scaleMode, bool alphaBlend)
		{
			Record("Texture", position, image.name);
		}

		public static void Box(Rect position, string text)
		{
			Record("Box", position, text);
		}

		public static string TextField(Rect position, string text, int maxLength)
		{
			if (nextControlName == focused && focused != "")
			{
				focusedFieldDrawn = true;
				if (typed != null)
					text = (text + typed).Length > maxLength ? (text + typed).Substring(0, maxLength) : text + typed;
				typed = null;
			}
			Record("TextField", position, text);
			return text;
		}

		public static void SetNextControlName(string name)
		{
			nextControlName = name;
		}

		public static void FocusControl(string name)
		{
			focused = name;
		}
	}

	public static class Gizmos
	{
		public static Color color;

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}

	// Blank placeholder art.
	public class Texture2D : Object
	{
		public int width, height;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class AudioClip : Object
	{
		public float length = 1;
	}

	public class AudioSource : Behaviour
	{
		public float pitch = 1;
		public bool mute;

		public void PlayOneShot(AudioClip clip)
		{
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}

	// A system that does not loop stops by itself after its duration.
	public class ParticleSystem : Component
	{
		public float duration = 1;
		public bool loop = true;
		private bool playing = true;
		private float startTime;

		public bool isPlaying
		{
			get { return playing && (loop || Time.time - startTime < duration); }
		}

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}

		public void Stop()
		{
			playing = false;
		}
	}

	[System.Serializable]
	public class Material
	{
		public Color color = Color.white;
		private Dictionary<string, float> floats = new Dictionary<string, float>();

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}

		public float GetFloat(string name)
		{
			float value;
			return floats.TryGetValue(name, out value) ? value : 0;
		}
	}

	public class Renderer : Component
	{
		public Material[] materials = { new Material() };

		public Material material
		{
			get { return materials[0]; }
		}
	}
}
