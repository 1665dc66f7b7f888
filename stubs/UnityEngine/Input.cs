// Stand-in for UnityEngine.Input (engine): reads what the host sets through SetAxis/SetButton/SetPointer/SetSecondTouch; Down/Up flags last until EndFrame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		static bool mouseHeld, mouseDown;
		static Touch? touch, second;
		static Vector3 framePosition, secondFrame;

		public static Vector3 mousePosition { get; private set; }

		/// <summary>
		/// An axis that was never set gives 0 here, unlike Unity, which throws for an axis not set
		/// up in the Input Manager; the value is returned as set, with no smoothing.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

		/// <summary>
		/// Only button 0 is tracked, so the right and middle buttons always read as not pressed,
		/// unlike Unity.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

		/// <summary>
		/// The pointer set through SetPointer always counts as a touch here, so a mouse press also
		/// shows up in touchCount and touches, which Unity does not do for a desktop mouse.
		/// </summary>
		public static int touchCount => touches.Length;
		public static Touch[] touches => new[] { touch, second }.Where(t => t.HasValue).Select(t => t.Value).ToArray();

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= touchCount) throw new ArgumentException("Index out of bounds.");
			return touches[index];
		}

		// Host hooks.
		public static void SetAxis(string name, float value) => axes[name] = value;

		public static void SetButton(string name, bool pressed)
		{
			if (pressed && held.Add(name)) down.Add(name);
			else if (!pressed && held.Remove(name)) up.Add(name);
		}

		// The mouse and the first touch together: Began presses, Moved drags, Ended/Canceled lifts.
		public static void SetPointer(Vector3 screenPosition, TouchPhase phase)
		{
			mousePosition = screenPosition;
			if (phase == TouchPhase.Began)
			{
				mouseHeld = mouseDown = true;
				framePosition = screenPosition;
			}
			else if (!mouseHeld)
				return;
			else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
			{
				mouseHeld = false;
			}
			else if (mouseDown || touch?.phase == TouchPhase.Moved)
				phase = touch.Value.phase;   // began or already moved this frame: keep that phase
			else
				phase = screenPosition.x == framePosition.x && screenPosition.y == framePosition.y ? TouchPhase.Stationary : TouchPhase.Moved;

			touch = new Touch
			{
				fingerId = 0,
				position = new Vector2(screenPosition.x, screenPosition.y),
				deltaPosition = new Vector2(screenPosition.x - framePosition.x, screenPosition.y - framePosition.y),
				phase = phase
			};
		}

		// The second finger, as for a pinch: no mouse; Began puts it down, Moved drags, Ended lifts.
		public static void SetSecondTouch(Vector3 screenPosition, TouchPhase phase)
		{
			if (phase == TouchPhase.Began) secondFrame = screenPosition;
			else if (!second.HasValue) return;
			else if (second.Value.phase == TouchPhase.Began) phase = TouchPhase.Began;
			second = new Touch
			{
				fingerId = 1,
				position = new Vector2(screenPosition.x, screenPosition.y),
				deltaPosition = new Vector2(screenPosition.x - secondFrame.x, screenPosition.y - secondFrame.y),
				phase = phase
			};
		}

		// Called by Engine.Frame at the end of each frame.
		public static void EndFrame()
		{
			down.Clear();
			up.Clear();
			mouseDown = false;
			framePosition = mousePosition;
			if (second.HasValue)
			{
				var f = second.Value;
				secondFrame = f.position;
				second = f.phase == TouchPhase.Ended ? (Touch?)null : new Touch { fingerId = 1, position = f.position, phase = TouchPhase.Stationary };
			}
			if (!touch.HasValue) return;
			var t = touch.Value;
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				touch = null;
			else
				touch = new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary };
		}

		public static void ResetAll()
		{
			axes.Clear();
			held.Clear();
			down.Clear();
			up.Clear();
			mouseHeld = mouseDown = false;
			touch = second = null;
			mousePosition = framePosition = default;
		}
	}
}
