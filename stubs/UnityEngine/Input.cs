// Stand-in for UnityEngine.Input, fed by the host: one mouse button (a touch mirrors it while held or
// on the frame it is released) and the accelerometer. SetMouse and SetAcceleration are the host's,
// not Unity's; a change shows from the next frame on.
namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Vector3 hostMouse;
		static bool hostHeld;
		static Vector3 mouse;
		static Vector3 mouseDelta;
		static bool held;
		static bool down;
		static bool up;
		static Vector3 accel = new Vector3(0f, 0f, -1f);

		public static void SetMouse(Vector3 position, bool held)
		{
			hostMouse = position;
			hostHeld = held;
		}

		public static void SetAcceleration(Vector3 acceleration) { accel = acceleration; }

		internal static void Reset()
		{
			hostMouse = mouse = mouseDelta = Vector3.zero;
			hostHeld = held = down = up = false;
			accel = new Vector3(0f, 0f, -1f);
		}

		internal static void BeginFrame()
		{
			down = hostHeld && !held;
			up = !hostHeld && held;
			held = hostHeld;
			mouseDelta = hostMouse - mouse;
			mouse = hostMouse;
		}

		public static Vector3 mousePosition { get { return mouse; } }
		public static Vector3 acceleration { get { return accel; } }

		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

		public static int touchCount { get { return held || up ? 1 : 0; } }

		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0)
				throw new System.IndexOutOfRangeException("Index out of bounds.");
			TouchPhase phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : mouseDelta != Vector3.zero ? TouchPhase.Moved : TouchPhase.Stationary;
			return new Touch { position = mouse, deltaPosition = mouseDelta, phase = phase };
		}
	}
}
