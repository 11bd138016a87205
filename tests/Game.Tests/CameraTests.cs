using System.Collections.Generic;
using System.Reflection;
using Our;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class CameraTests : EngineTest
    {
        // Stands where a camera controller takes the camera drag events: records the pointer positions.
        class DragRecorder : MonoBehaviour, IBeginCameraDragHandler, ICameraDragHandler, IEndCameraDragHandler
        {
            public readonly List<string> Events = new List<string>();
            public void OnBeginCameraDrag(PointerEventData data) { Events.Add("begin"); }
            public void OnCameraDrag(PointerEventData data) { Events.Add("drag " + data.position.x); }
            public void OnEndCameraDrag(PointerEventData data) { Events.Add("end"); }
        }

        static void MouseDrag(params float[] xs)
        {
            EngineLoop.Step();
            foreach (float x in xs)
            {
                Input.SetMouse(new Vector2(x, 300), 1);
                EngineLoop.Step();
            }
            Input.SetMouse(new Vector2(xs[xs.Length - 1], 300), 0);
            EngineLoop.Step();
        }

        // A21/D44: a mouse drag on the empty ground drags the camera and is no tap; a tap stays a tap.
        [Fact]
        public void DragOnGroundDragsCameraAndIsNoTap()
        {
            Transform canvas = GestureTests.InputScene();
            var ground = GestureTests.UIObject<GroundUICollider>(canvas, new Vector2(640, 360), new Vector2(1280, 720));
            int taps = 0;
            ground._OnGroundColliderClicked += () => taps++;
            var camera = Create<DragRecorder>();
            EventSystem.current.GetComponent<TouchInputModule>().CameraDragHandler = camera.gameObject;

            MouseDrag(300, 350, 400);
            Assert.Equal(new[] { "begin", "drag 400", "end" }, camera.Events);
            Assert.Equal(0, taps);

            Input.Click(new Vector2(300, 300));
            EngineLoop.Step();
            Assert.Equal(1, taps);
            Assert.Equal(3, camera.Events.Count);
        }

        // A21: the remote device's camera drag module turns a mouse drag into camera drag events.
        [Fact]
        public void CameraDragInputModuleSendsDrag()
        {
            var module = new GameObject("EventSystem").AddComponent<CameraDragInputModule>();
            var camera = Create<DragRecorder>();
            typeof(CameraDragInputModule).GetField("_CameraDragHandler", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(module, camera.gameObject);

            MouseDrag(300, 350, 400);
            Assert.Equal(new[] { "begin", "drag 400", "end" }, camera.Events);
        }
    }
}
