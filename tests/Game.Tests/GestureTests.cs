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
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<GraphicRaycaster>();
            return canvas.transform;
        }

        // A hit box centred at `center` on the canvas, carrying component T.
        internal static T UIObject<T>(Transform canvas, Vector2 center, Vector2 size) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.SetParent(canvas, false);
            go.AddComponent<Image>().rectTransform.sizeDelta = size;
            go.transform.position = center;
            return go.AddComponent<T>();
        }

        public override void Dispose()
        {
            Input.touchSupported = false;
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

            Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 100), phase = TouchPhase.Began, pressure = 5f, maximumPossiblePressure = 6.6f });
            EngineLoop.RunFrames(10);
            Input.TouchUp(0);
            EngineLoop.Step();
            Assert.Equal((1, 0), (pressureClicks, clicks));

            Input.TouchDown(0, new Vector2(100, 100));
            EngineLoop.RunFrames(10);
            Input.TouchUp(0);
            EngineLoop.Step();
            Assert.Equal((1, 1), (pressureClicks, clicks));
        }
    }
}
