// Stand-in for Unity's Input, fed by the host or a test through the public "feed" methods below. What is fed between
// frames shows in the next frame EngineLoop runs; Down/Up states and touch Began/Ended last exactly that one frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        // A key or button: held now, and the frames in which it went down / up.
        class KeyState
        {
            public bool Held;
            public int DownFrame = -1;
            public int UpFrame = -1;
        }

        class TouchEntry
        {
            public Touch Touch;
            public int Frame;      // the frame in which Touch is reported as fed
        }

        static readonly Dictionary<KeyCode, KeyState> s_Keys = new Dictionary<KeyCode, KeyState>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly List<TouchEntry> s_Touches = new List<TouchEntry>();
        static Vector2 s_ScrollDelta;
        static int s_ScrollFrame = -1;

        // Input fed now belongs to the next frame EngineLoop.Step runs.
        static int NextFrame { get { return Time.frameCount + 1; } }

        public static Vector3 mousePosition { get; private set; }
        public static bool mousePresent { get; set; } = true;
        public static bool touchSupported { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;

        public static Vector2 mouseScrollDelta { get { return s_ScrollFrame == Time.frameCount ? s_ScrollDelta : Vector2.zero; } }

        // ---- keys and mouse buttons ----
        static KeyState State(KeyCode key)
        {
            if (!s_Keys.TryGetValue(key, out KeyState s)) s_Keys[key] = s = new KeyState();
            return s;
        }

        public static bool GetKey(KeyCode key) { return s_Keys.TryGetValue(key, out KeyState s) && (s.Held || s.DownFrame == Time.frameCount); }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.TryGetValue(key, out KeyState s) && s.DownFrame == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { return s_Keys.TryGetValue(key, out KeyState s) && s.UpFrame == Time.frameCount; }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static bool anyKey { get { return s_Keys.Keys.Any(GetKey); } }
        public static bool anyKeyDown { get { return s_Keys.Keys.Any(GetKeyDown); } }

        /// <summary>Fed axis values; "Mouse ScrollWheel" follows mouseScrollDelta.y unless fed.</summary>
        public static float GetAxis(string axisName)
        {
            if (s_Axes.TryGetValue(axisName, out float v)) return v;
            if (axisName == "Mouse ScrollWheel") return mouseScrollDelta.y;
            return 0f;
        }

        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        // ---- touches ----
        static IEnumerable<Touch> CurrentTouches()
        {
            int frame = Time.frameCount;
            foreach (TouchEntry e in s_Touches)
            {
                if (e.Frame > frame) continue;
                if (e.Frame == frame)
                {
                    yield return e.Touch;
                    continue;
                }
                // Later frames: a finished touch is gone, a live one rests where it was.
                if (e.Touch.phase == TouchPhase.Ended || e.Touch.phase == TouchPhase.Canceled) continue;
                Touch t = e.Touch;
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                yield return t;
            }
        }

        public static int touchCount { get { return CurrentTouches().Count(); } }
        public static Touch[] touches { get { return CurrentTouches().ToArray(); } }

        public static Touch GetTouch(int index)
        {
            Touch[] all = touches;
            if (index < 0 || index >= all.Length) throw new System.ArgumentException("Index out of bounds.");
            return all[index];
        }

        // ---- feeding (host / test API) ----

        /// <summary>Moves the mouse (pixels from the bottom-left of the screen).</summary>
        public static void SetMousePosition(Vector2 position) { mousePosition = new Vector3(position.x, position.y, 0f); }

        /// <summary>Moves the mouse and sets which buttons are held (bit 0 = left, 1 = right, 2 = middle); presses and releases are derived.</summary>
        public static void SetMouse(Vector2 position, int heldButtons)
        {
            SetMousePosition(position);
            for (int b = 0; b < 7; b++)
            {
                if ((heldButtons & (1 << b)) != 0) PressKey(KeyCode.Mouse0 + b);
                else ReleaseKey(KeyCode.Mouse0 + b);
            }
        }

        /// <summary>Presses and releases the button within one frame: Down and Up both hold in the next frame.</summary>
        public static void Click(Vector2 position, int button = 0)
        {
            SetMousePosition(position);
            PressKey(KeyCode.Mouse0 + button);
            ReleaseKey(KeyCode.Mouse0 + button);
        }

        public static void PressKey(KeyCode key)
        {
            KeyState s = State(key);
            if (s.Held) return;
            s.Held = true;
            s.DownFrame = NextFrame;
        }

        public static void ReleaseKey(KeyCode key)
        {
            KeyState s = State(key);
            if (!s.Held) return;
            s.Held = false;
            s.UpFrame = NextFrame;
        }

        /// <summary>Presses and releases a key within one frame.</summary>
        public static void TapKey(KeyCode key)
        {
            PressKey(key);
            ReleaseKey(key);
        }

        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        /// <summary>Scrolls the wheel for the next frame only.</summary>
        public static void Scroll(Vector2 delta)
        {
            s_ScrollDelta = delta;
            s_ScrollFrame = NextFrame;
        }

        /// <summary>The touches of the next frame, as given. In later frames Began/Moved become Stationary and Ended/Canceled disappear, unless fed again.</summary>
        public static void SetTouches(params Touch[] newTouches)
        {
            s_Touches.Clear();
            foreach (Touch t in newTouches) s_Touches.Add(new TouchEntry { Touch = t, Frame = NextFrame });
        }

        /// <summary>Starts, moves or ends one finger, keeping the others; phase, delta and time are filled in.</summary>
        public static void TouchDown(int fingerId, Vector2 position) { FeedTouch(fingerId, position, TouchPhase.Began); }
        public static void TouchMove(int fingerId, Vector2 position) { FeedTouch(fingerId, position, TouchPhase.Moved); }
        public static void TouchUp(int fingerId) { FeedTouch(fingerId, null, TouchPhase.Ended); }

        static void FeedTouch(int fingerId, Vector2? position, TouchPhase phase)
        {
            TouchEntry e = s_Touches.FirstOrDefault(x => x.Touch.fingerId == fingerId && x.Touch.phase != TouchPhase.Ended && x.Touch.phase != TouchPhase.Canceled);
            s_Touches.RemoveAll(x => x.Frame < NextFrame && (x.Touch.phase == TouchPhase.Ended || x.Touch.phase == TouchPhase.Canceled));
            Vector2 old = e != null ? e.Touch.position : position ?? Vector2.zero;
            Vector2 now = position ?? old;
            var t = new Touch
            {
                fingerId = fingerId,
                position = now,
                rawPosition = now,
                deltaPosition = phase == TouchPhase.Began ? Vector2.zero : now - old,
                deltaTime = e != null ? Time.deltaTime : 0f,
                tapCount = 1,
                phase = phase,
                pressure = phase == TouchPhase.Ended ? 0f : 1f,
                maximumPossiblePressure = 1f,
            };
            if (e == null) s_Touches.Add(new TouchEntry { Touch = t, Frame = NextFrame });
            else
            {
                e.Touch = t;
                e.Frame = NextFrame;
            }
        }

        /// <summary>Forgets everything fed (call between tests: EngineLoop.Reset restarts the frame count).</summary>
        public static void ResetAll()
        {
            s_Keys.Clear();
            s_Axes.Clear();
            s_Touches.Clear();
            s_ScrollFrame = -1;
            mousePosition = Vector3.zero;
            touchSupported = false;
        }

        public static void ResetInputAxes()
        {
            s_Axes.Clear();
            foreach (KeyState s in s_Keys.Values) s.Held = false;
        }
    }
}
