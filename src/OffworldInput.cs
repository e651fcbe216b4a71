/*
 * Maps action names to key codes and axis names in three dictionaries that LoadInput fills, and
 * each getter looks the name up and asks UnityEngine.Input. LoadInput must run before any getter,
 * since the dictionaries start null, and an action missing from a table throws
 * KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Offworld
{
	//Maps the game's actions to keys, joystick buttons and axes
	public static class OffworldInput
	{
		private static Dictionary<string, KeyCode> keyboard;
		private static Dictionary<string, KeyCode> joystick;
		private static Dictionary<string, string> axes;

		/// <summary>
		/// The joystick table has no weapon-switch entries, so only the keyboard can switch
		/// weapons.
		/// </summary>
		public static void LoadInput()
		{
			keyboard = new Dictionary<string, KeyCode>();
			keyboard["Fire"] = KeyCode.Mouse0;
			keyboard["Alt Fire"] = KeyCode.Mouse1;
			keyboard["Accelerate"] = KeyCode.W;
			keyboard["Deaccelerate"] = KeyCode.S;
			keyboard["Tilt Left"] = KeyCode.A;
			keyboard["Tilt Right"] = KeyCode.D;
			keyboard["Switch Weapon Left"] = KeyCode.Q;
			keyboard["Switch Weapon Right"] = KeyCode.E;

			joystick = new Dictionary<string, KeyCode>();
			joystick["Fire"] = KeyCode.JoystickButton0;
			joystick["Alt Fire"] = KeyCode.JoystickButton1;
			joystick["Accelerate"] = KeyCode.JoystickButton2;
			joystick["Deaccelerate"] = KeyCode.JoystickButton3;
			joystick["Tilt Left"] = KeyCode.JoystickButton8;
			joystick["Tilt Right"] = KeyCode.JoystickButton9;

			axes = new Dictionary<string, string>();
			axes["Axis X"] = "Horizontal";
			axes["Axis Y"] = "Vertical";
		}

		public static bool GetKeyboardButton(string action)
		{
			return Input.GetKey(keyboard[action]);
		}

		public static bool GetKeyboardButtonUp(string action)
		{
			return Input.GetKeyUp(keyboard[action]);
		}

		public static bool GetJoystickButton(string action)
		{
			return Input.GetKey(joystick[action]);
		}

		public static float GetJoystickAxis(string axis)
		{
			// "Axis X" reads Horizontal and "Axis Y" reads Vertical.
			return Input.GetAxis(axes[axis]);
		}
	}
}
