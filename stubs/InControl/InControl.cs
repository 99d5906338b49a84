// Stand-in for InControl (gamepad input plug-in): one local gamepad whose buttons and sticks the host sets
// through InputManager.SetPressed / SetLeftStick, or with the arrow keys; InputManager.Update turns them into per-frame presses.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	public enum InputControlType
	{
		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight,
		LeftBumper,
		RightBumper,
		Action1,
		Action2,
		Action3,
		Action4,
		Start,
		Select,
		Count
	}

	public class InputControl
	{
		public bool IsPressed { get; private set; }
		public bool WasPressed { get; private set; }

		internal bool Apply(bool Pressed)
		{
			WasPressed = Pressed && !IsPressed;
			bool Changed = Pressed != IsPressed;
			IsPressed = Pressed;
			return Changed;
		}
	}

	public class TwoAxisInputControl
	{
		public Vector2 Vector { get; private set; }
		public bool State { get { return Vector != Vector2.zero; } }

		internal bool Apply(Vector2 Value)
		{
			bool Changed = Value != Vector;
			Vector = Value;
			return Changed;
		}
	}

	public class InputDevice
	{
		public static readonly InputDevice Null = new InputDevice();

		InputControl[] Controls = new InputControl[(int)InputControlType.Count];
		public TwoAxisInputControl LeftStick = new TwoAxisInputControl();
		public TwoAxisInputControl RightStick = new TwoAxisInputControl();
		public ulong LastChangeTick { get; internal set; }

		public InputDevice()
		{
			for (int Idx = 0; Idx < Controls.Length; Idx++)
			{
				Controls[Idx] = new InputControl();
			}
		}

		public InputControl GetControl(InputControlType Type)
		{
			// An unknown type gets a new, never-pressed control on each call, where InControl
			// hands back its shared InputControl.Null.
			return Type < InputControlType.Count ? Controls[(int)Type] : new InputControl();
		}

		public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
		public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
		public InputControl Action3 { get { return GetControl(InputControlType.Action3); } }
		public InputControl Action4 { get { return GetControl(InputControlType.Action4); } }
		public InputControl LeftBumper { get { return GetControl(InputControlType.LeftBumper); } }
		public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }

		// The d-pad when one of its buttons is held, else the left stick.
		public Vector2 Direction
		{
			get
			{
				Vector2 Pad = new Vector2(
					(GetControl(InputControlType.DPadRight).IsPressed ? 1.0f : 0.0f) - (GetControl(InputControlType.DPadLeft).IsPressed ? 1.0f : 0.0f),
					(GetControl(InputControlType.DPadUp).IsPressed ? 1.0f : 0.0f) - (GetControl(InputControlType.DPadDown).IsPressed ? 1.0f : 0.0f));
				return Pad != Vector2.zero ? Pad : LeftStick.Vector;
			}
		}
	}

	public static class InputManager
	{
		static InputDevice Device;
		static bool[] Pressed = new bool[(int)InputControlType.Count];
		static Vector2 LeftStick;
		static ulong Tick;

		// The Null device until the host first sets a control, as when no gamepad is attached.
		public static InputDevice ActiveDevice { get { return Device ?? InputDevice.Null; } }

		/// <summary>
		/// Does nothing, unlike InControl, where Setup starts the manager; here the one gamepad is
		/// created lazily by SetPressed, SetLeftStick or the first arrow key seen in Update.
		/// </summary>
		public static void Setup()
		{
		}

		// The arrow keys work the d-pad, as the plug-in's keyboard profile maps them.
		static readonly KeyCode[] Arrows = { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow };

		public static void Update()
		{
			if (Device == null && Array.Exists(Arrows, Input.GetKey))
			{
				Device = new InputDevice();
			}
			if (Device == null)
			{
				return;
			}
			Tick++;
			bool Changed = false;
			for (int Idx = 0; Idx < Pressed.Length; Idx++)
			{
				Changed |= Device.GetControl((InputControlType)Idx).Apply(Pressed[Idx] || (Idx < Arrows.Length && Input.GetKey(Arrows[Idx])));
			}
			Changed |= Device.LeftStick.Apply(LeftStick);
			if (Changed)
			{
				Device.LastChangeTick = Tick;
			}
		}

		public static void SetPressed(InputControlType Type, bool IsPressed)
		{
			Device = Device ?? new InputDevice();
			Pressed[(int)Type] = IsPressed;
		}

		public static void SetLeftStick(Vector2 Value)
		{
			Device = Device ?? new InputDevice();
			LeftStick = Value;
		}
	}
}
