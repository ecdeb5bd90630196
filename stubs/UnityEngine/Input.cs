// Stand-in for UnityEngine.Input: touches, mouse and keys are set by the player (or a test) for the next frame;
// a click on an object sends it OnMouseDown, then OnMouseUpAsButton and OnMouseUp, as Unity does for a tap.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, G = 103, R = 114 }

    public static class Input
    {
        static readonly List<Touch> nextTouches = new List<Touch>();
        static Touch[] touchesNow = new Touch[0];
        static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysNow = new HashSet<KeyCode>();
        static readonly Queue<(GameObject target, bool down)> clicks = new Queue<(GameObject, bool)>();
        static GameObject pressed;
        static bool mouseDown, mouseUp, mouseHeld;

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch[] touches { get { return touchesNow; } }
        public static int touchCount { get { return touchesNow.Length; } }
        public static Touch GetTouch(int index) { return touchesNow[index]; }
        public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key); }
        public static bool GetKey(KeyCode key) { return keysNow.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }

        /// <summary>Adds a touch to the next frame.</summary>
        public static void AddTouch(int finger, Vector2 position, TouchPhase phase)
        {
            nextTouches.Add(new Touch { fingerId = finger, position = position, phase = phase, tapCount = 1 });
        }
        /// <summary>Presses a key in the next frame.</summary>
        public static void PressKey(KeyCode key) { nextKeys.Add(key); }
        /// <summary>Moves the mouse (the first finger) to a screen point.</summary>
        public static void MoveMouse(Vector2 screen) { mousePosition = new Vector3(screen.x, screen.y, 0); }
        /// <summary>Taps an object: pressed in the next frame, released in the one after.</summary>
        public static void Click(GameObject target)
        {
            clicks.Enqueue((target, true));
            clicks.Enqueue((target, false));
        }
        /// <summary>Presses or releases the mouse on an object, for drags.</summary>
        public static void Press(GameObject target, bool down) { clicks.Enqueue((target, down)); }

        internal static void BeginFrame()
        {
            touchesNow = nextTouches.ToArray();
            nextTouches.Clear();
            keysNow = new HashSet<KeyCode>(nextKeys);
            nextKeys.Clear();
            mouseDown = mouseUp = false;
        }

        internal static void SendMouseMessages()
        {
            if (pressed != null && mouseHeld && (clicks.Count == 0 || clicks.Peek().Item2)) GameObject.Deliver(pressed, "OnMouseDrag", null);
            if (clicks.Count == 0) return;
            var (target, down) = clicks.Dequeue();
            if (target == null || !target.activeInHierarchy) return;
            if (down)
            {
                mousePosition = Camera.ScreenPointOf(target.transform.position);
                pressed = target; mouseDown = mouseHeld = true;
                GameObject.Deliver(target, "OnMouseDown", null);
            }
            else
            {
                mouseUp = true; mouseHeld = false;
                GameObject was = pressed;
                pressed = null;
                if (was == target) GameObject.Deliver(target, "OnMouseUpAsButton", null);
                GameObject.Deliver(target, "OnMouseUp", null);
            }
        }

        internal static void EndFrame() { }
        internal static void Reset()
        {
            nextTouches.Clear(); touchesNow = new Touch[0]; nextKeys.Clear(); keysNow.Clear(); clicks.Clear();
            pressed = null; mouseDown = mouseUp = mouseHeld = false; mousePosition = Vector3.zero;
        }
    }
}
