// Stand-in for the Unity engine's Input: mouse, touch and keys fed frame by frame from the host commands (members src calls only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	#region Types
	public enum KeyCode
	{
		None = 0,
		I = 105,
		O = 111,
		R = 114,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}
	#endregion

	public static class Input
	{
		#region State
		// One queued step is applied at the start of a frame.
		private class Step
		{
			public bool Press;
			public bool Release;
			public bool Move;
			public Vector2 Position;
			public KeyCode KeyDown;
			public KeyCode KeyUp;
		}

		private static Queue<Step> s_Queue = new Queue<Step>();
		private static Vector3 s_MousePosition;
		private static Vector2 s_MouseDelta;
		private static bool s_Held;
		private static bool s_Down;
		private static bool s_Up;
		private static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

		internal static bool Busy { get { return s_Queue.Count > 0 || s_Held || s_Keys.Count > 0; } }
		#endregion

		#region Host feed
		// `touch X Y`: press on one frame, release on the next.
		internal static void QueueTouch(float x, float y)
		{
			Vector2 p = new Vector2(x, y);
			s_Queue.Enqueue(new Step { Press = true, Position = p });
			s_Queue.Enqueue(new Step { Release = true, Position = p });
		}

		// `drag X1 Y1 X2 Y2`: press at the start, move over 10 frames, release at the end.
		internal static void QueueDrag(float x1, float y1, float x2, float y2)
		{
			const int moves = 10;
			s_Queue.Enqueue(new Step { Press = true, Position = new Vector2(x1, y1) });
			for (int i = 1; i <= moves; i++)
			{
				float t = i / (float)moves;
				s_Queue.Enqueue(new Step { Move = true, Position = new Vector2(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t) });
			}
			s_Queue.Enqueue(new Step { Release = true, Position = new Vector2(x2, y2) });
		}

		// `key NAME`: down on one frame, up on the next.
		internal static void QueueKey(KeyCode key)
		{
			s_Queue.Enqueue(new Step { KeyDown = key });
			s_Queue.Enqueue(new Step { KeyUp = key });
		}

		internal static void BeginFrame()
		{
			if (s_Queue.Count == 0) return;
			Step s = s_Queue.Dequeue();
			if (s.Press || s.Release || s.Move)
			{
				Vector3 p = new Vector3(s.Position.x, s.Position.y, 0f);
				s_MouseDelta = new Vector2(p.x - s_MousePosition.x, p.y - s_MousePosition.y);
				if (s.Press) s_MouseDelta = Vector2.zero;
				s_MousePosition = p;
			}
			if (s.Press) { s_Down = true; s_Held = true; }
			if (s.Release) { s_Up = true; s_Held = false; }
			if (s.KeyDown != KeyCode.None) { s_KeysDown.Add(s.KeyDown); s_Keys.Add(s.KeyDown); }
			if (s.KeyUp != KeyCode.None) s_Keys.Remove(s.KeyUp);
		}

		internal static void EndFrame()
		{
			s_Down = false;
			s_Up = false;
			s_MouseDelta = Vector2.zero;
			s_KeysDown.Clear();
		}

		internal static void Reset()
		{
			s_Queue.Clear();
			s_MousePosition = Vector3.zero;
			s_MouseDelta = Vector2.zero;
			s_Held = s_Down = s_Up = false;
			s_Keys.Clear();
			s_KeysDown.Clear();
		}
		#endregion

		#region Mouse
		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }
		#endregion

		#region Touch
		// One touch while the mouse is down (and on the frame it is released).
		public static int touchCount { get { return (s_Held || s_Up) ? 1 : 0; } }

		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
			Touch t = new Touch();
			t.position = new Vector2(s_MousePosition.x, s_MousePosition.y);
			t.deltaPosition = s_MouseDelta;
			if (s_Down) t.phase = TouchPhase.Began;
			else if (s_Up) t.phase = TouchPhase.Ended;
			else if (s_MouseDelta != Vector2.zero) t.phase = TouchPhase.Moved;
			else t.phase = TouchPhase.Stationary;
			return t;
		}

		#endregion

		#region Keys
		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
		#endregion
	}
}
