// Stands in for the engine (Unity): Input (keys, mouse, touches, axes) as the host sets them, Touch, KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] current = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }
		public static float GetAxisRaw(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0; }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int index) { return current[index]; }

		// host side: GetKeyDown/GetKeyUp hold until the end of the next frame
		public static void SetKey(KeyCode key, bool down)
		{
			if (down ? held.Add(key) : held.Remove(key)) (down ? pressed : released).Add(key);
		}
		public static void SetAxis(string name, float value) { axes[name] = value; }
		// touches last across frames: after a frame Began/Moved become Stationary, Ended/Canceled go away
		public static void SetTouches(params Touch[] touches) { current = touches ?? new Touch[0]; }

		internal static void EndFrame()
		{
			pressed.Clear();
			released.Clear();
			var next = new List<Touch>(current.Length);
			foreach (Touch t in current)
				if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) next.Add(new Touch(TouchPhase.Stationary, t.position, t.fingerId));
			if (next.Count > 0 || current.Length > 0) current = next.ToArray();
		}
		internal static void Reset()
		{
			held.Clear(); pressed.Clear(); released.Clear(); axes.Clear();
			current = new Touch[0];
			mousePosition = Vector3.zero;
		}
	}

	public struct Touch
	{
		public Touch(TouchPhase phase, Vector2 position, int fingerId) { this.phase = phase; this.position = position; this.fingerId = fingerId; }
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
		public int fingerId { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	// the engine's numbers; joystick buttons are 330 + 20 * joystick + button
	public enum KeyCode { None = 0, Escape = 27, A = 97, C = 99, E = 101, H = 104, T = 116, Mouse0 = 323 }
}
