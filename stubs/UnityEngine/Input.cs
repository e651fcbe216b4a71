// Stand-in for Unity 4's Input: keys, mouse buttons, virtual buttons and axes that the host
// presses, holds, releases and sets. A key pressed before a frame is down in that frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Backspace, Return, Escape, Space, LeftControl,
		A, D, E, Q, S, T, W,
		Mouse0, Mouse1,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton8, JoystickButton9
	}

	public static class Input
	{
		private static HashSet<string> held = new HashSet<string>();
		private static HashSet<string> pressed = new HashSet<string>(), released = new HashSet<string>();
		private static HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
		private static Dictionary<string, float> axes = new Dictionary<string, float>();

		// Host side: a key (KeyCode name), mouse button ("Mouse0") or virtual button ("Jump").
		public static void PressKey(string name)
		{
			if (held.Add(name))
				pressed.Add(name);
		}

		public static void ReleaseKey(string name)
		{
			if (held.Remove(name))
				released.Add(name);
		}

		public static void SetAxis(string name, float value)
		{
			axes[name] = value;
		}

		internal static void NextFrame()
		{
			down = pressed;
			up = released;
			pressed = new HashSet<string>();
			released = new HashSet<string>();
		}

		internal static void Reset()
		{
			held.Clear();
			pressed.Clear();
			released.Clear();
			down.Clear();
			up.Clear();
			axes.Clear();
		}

		// The first key pressed this frame, for OnGUI's key event.
		internal static KeyCode FirstKeyDown()
		{
			foreach (string name in down)
			{
				KeyCode key;
				if (System.Enum.TryParse(name, out key))
					return key;
			}
			return KeyCode.None;
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key.ToString()) || down.Contains(key.ToString());
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key.ToString());
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return up.Contains(key.ToString());
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(button == 0 ? KeyCode.Mouse0 : KeyCode.Mouse1);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return down.Contains(buttonName);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0;
		}
	}
}
