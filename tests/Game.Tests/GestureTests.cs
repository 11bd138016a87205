using System.Collections.Generic;
using System.Reflection;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class GestureTests : EngineTest
    {
        // An event system with the game's input module, and an overlay canvas that UI objects are hit on.
        internal static Transform InputScene()
        {
            new GameObject("EventSystem").AddComponent<TouchInputModule>();
            return Canvas();
        }

        internal static Transform Canvas()
        {
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<GraphicRaycaster>();
            return canvas.transform;
        }

        // A hit box centred at `center` on the canvas, carrying component T.
        internal static T UIObject<T>(Transform canvas, Vector2 center, Vector2 size) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            // Parented without keeping world position. The position is then set in world space,
            // which on an overlay canvas is screen pixels, so touches at `center` land on it.
            go.transform.SetParent(canvas, false);
            // The Image is what the GraphicRaycaster hits, and sizeDelta gives the hit box its
            // size.
            go.AddComponent<Image>().rectTransform.sizeDelta = size;
            go.transform.position = center;
            return go.AddComponent<T>();
        }

        // Stands where the camera takes the zoom events: records them.
        class ZoomRecorder : MonoBehaviour, IZoomEventsHandler
        {
            public readonly List<string> Events = new List<string>();
            public void OnZoomBegin(ZoomEventData data) { Events.Add("begin"); }
            public void OnZoomUpdate(ZoomEventData data) { Events.Add("zoom " + data._Zoom.ToString("0.0")); }
            public void OnZoomEnd(ZoomEventData data) { Events.Add("end"); }
        }

        /// <summary>
        /// The chosen touch source is cached in this static field. Clearing it makes the next read
        /// pick again.
        /// </summary>
        private static readonly FieldInfo CurrentTouchSource = typeof(TouchSource).GetField("_CurrentTouchSource", BindingFlags.Static | BindingFlags.NonPublic);

        // The event system with the multitouch module and its zoom module, the touch source picked afresh for this device.
        private static ZoomRecorder ZoomScene(bool touchDevice)
        {
            // touchSupported is set before the cache is cleared, so the fresh pick sees this
            // device.
            Input.touchSupported = touchDevice;
            CurrentTouchSource.SetValue(null, null);
            // The App is read back for AproximatedScreenSize when the pinch result is checked.
            new GameObject("App").AddComponent<Quanolix.Utility.App>();
            var recorder = Create<ZoomRecorder>();
            var go = new GameObject("EventSystem");
            // Kept inactive while the modules are added. Awake and OnEnable wait for
            // SetActive(true), and by then the recorder is in their handler list.
            go.SetActive(false);
            go.AddComponent<MultitouchInputModule>();
            go.AddComponent<MultitouchEventModuleZoom>();
            typeof(MultitouchEventModuleBase).GetField("_EventHandlers", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(go.GetComponent<MultitouchEventModuleZoom>(), new List<GameObject> { recorder.gameObject });
            go.SetActive(true);
            // One step lets the modules start and the event system become current.
            EngineLoop.Step();
            return recorder;
        }

        // B58/C69/D46: on a touch device one finger stays a single touch; two fingers pinching apart zoom, lifting one ends it.
        [Fact]
        public void TwoFingerPinchZooms()
        {
            ZoomRecorder camera = ZoomScene(true);
            Assert.IsType<NativeTouchSource>(TouchSource.CurrentTouchSource);
            var module = EventSystem.current.GetComponent<MultitouchInputModule>();

            Input.TouchDown(0, new Vector2(500, 300));
            EngineLoop.Step();
            // One finger alone stays in single-touch mode.
            Assert.Equal(MultitouchInputModule.Mode.Singletouch, module.CurrentMode);

            // Finger 1 goes down a frame before either finger moves. The pair is seen as two
            // touches before their spread grows from 200 to 400 pixels.
            Input.TouchDown(1, new Vector2(700, 300));
            EngineLoop.Step();
            Input.TouchMove(0, new Vector2(400, 300));
            Input.TouchMove(1, new Vector2(800, 300));
            EngineLoop.Step();
            Assert.Equal(MultitouchInputModule.Mode.Multitouch, module.CurrentMode);
            Input.TouchUp(1);
            // Two frames let the lift reach the zoom module and end the zoom.
            EngineLoop.RunFrames(2);

            // This spread is expected to give a zoom of minus the App's approximated screen size,
            // formatted to one decimal as the recorder does.
            float expected = -1f * Quanolix.Utility.App.Get().AproximatedScreenSize;
            // Only the first three events are fixed. More updates may come before "end", which is
            // checked as the last event.
            Assert.Equal(new[] { "begin", "zoom 0.0", "zoom " + expected.ToString("0.0") }, camera.Events.GetRange(0, 3));
            Assert.Equal("end", camera.Events[camera.Events.Count - 1]);
            Assert.Equal(MultitouchInputModule.Mode.AfterMultitouch, module.CurrentMode);
        }

        // C69/D46: without touch the mouse is the touch source and the wheel zooms.
        [Fact]
        public void MouseWheelZooms()
        {
            ZoomRecorder camera = ZoomScene(false);
            Assert.IsType<MouseTouchSource>(TouchSource.CurrentTouchSource);

            // Two wheel moves of 0.5 in consecutive frames are expected as one "zoom 1.0" between
            // begin and end. The third step, with no scroll, ends the zoom.
            Input.Scroll(new Vector2(0, 0.5f));
            EngineLoop.Step();
            Input.Scroll(new Vector2(0, 0.5f));
            EngineLoop.Step();
            EngineLoop.Step();

            Assert.Equal(new[] { "begin", "zoom 1.0", "end" }, camera.Events);
        }

        public override void Dispose()
        {
            // Both are static. They are put back here so the next test starts on a non-touch
            // device with no source picked.
            Input.touchSupported = false;
            CurrentTouchSource.SetValue(null, null);
            base.Dispose();
        }

        // D47: a hard touch held on a pressure button turns its release into a pressure click, not a click.
        [Fact]
        public void HardTouchOnPressureButtonGivesPressureClick()
        {
            Input.touchSupported = true;
            var button = UIObject<PressureButton>(InputScene(), new Vector2(100, 100), new Vector2(80, 80));
            int pressureClicks = 0, clicks = 0;
            button._OnPressureClick.AddListener(() => pressureClicks++);
            button.onClick.AddListener(() => clicks++);

            // A pressure of 5 against a possible 6.6 makes this touch hard. The plain TouchDown
            // below sets no pressure.
            Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 100), phase = TouchPhase.Began, pressure = 5f, maximumPossiblePressure = 6.6f });
            EngineLoop.RunFrames(10);
            Input.TouchUp(0);
            EngineLoop.Step();
            Assert.Equal((1, 0), (pressureClicks, clicks));

            Input.TouchDown(0, new Vector2(100, 100));
            EngineLoop.RunFrames(10);
            Input.TouchUp(0);
            EngineLoop.Step();
            // Counts add up: the plain touch adds one click and no pressure click.
            Assert.Equal((1, 1), (pressureClicks, clicks));
        }

        // Stands where a view takes the two-finger gestures: records the rotation and scroll it is sent.
        class GestureRecorder : MonoBehaviour, IRotateUpdateEventHandler, IScrollUpdateEventHandler
        {
            public readonly List<string> Events = new List<string>();
            public void OnRotateUpdate(RotateEventData data) { Events.Add("rotate " + data._DeltaBeginAngle.ToString("0")); }
            public void OnScrollUpdate(ScrollEventData data) { Events.Add("scroll " + data._Scroll); }
        }

        // A22: one finger held while the other swings round it is sent to the handler as both a rotation and a scroll.
        [Fact]
        public void TwoFingerGesturesAreDispatchedAsEvents()
        {
            var events = Create<EventSystem>();
            var recorder = Create<GestureRecorder>();
            var detector = Create<DoubletouchGesturesDetector>();
            // The selector is set by hand. With this one, both gestures from the same update are
            // expected to reach the handler.
            detector.GestureSelector = detector.gameObject.AddComponent<AllGesturesPerFrameSelector>();
            // The handler is a private field, set by reflection to the recorder's object.
            typeof(DoubletouchGesturesDetector).GetField("_GestureHandler", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(detector, recorder.gameObject);

            var data = new DoubletouchEventData(events);
            data.Touches[0] = new DoubletouchEventData.TouchData(0, new Vector2(500, 300));
            data.Touches[1] = new DoubletouchEventData.TouchData(1, new Vector2(700, 300));
            // Touches are initialised before the begin call and updated after the move, in the
            // order the detector receives them.
            data.InitializeTouches();
            detector.OnDoubletouchBegin(data);
            data.Touches[1].SetNewPosition(new Vector2(500, 500));
            data.UpdateTouches();
            detector.OnDoubletouchUpdate(data);
            detector.OnDoubletouchEnd(data);

            // Finger 1's offset from finger 0 turns from (200,0) to (0,200), which is 90 degrees.
            // Their midpoint goes from (600,300) to (500,400), and the expected scroll (100,-100)
            // is that shift reversed.
            Assert.Equal(new[] { "rotate 90", "scroll " + new Vector2(100, -100) }, recorder.Events);
        }
    }
}
