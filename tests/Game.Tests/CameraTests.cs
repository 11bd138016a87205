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

        /// <summary>
        /// Presses at each x in turn (y 300, button state 1), stepping a frame after each, then
        /// releases at the last x. The leading step lets a frame pass before the press. Needs at
        /// least one x: an empty array throws at xs[xs.Length - 1].
        /// </summary>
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
            // The module sends camera drags to this object, so the recorder takes the place of a
            // camera controller.
            EventSystem.current.GetComponent<TouchInputModule>().CameraDragHandler = camera.gameObject;

            MouseDrag(300, 350, 400);
            // The press at 300 and the move to 350 give no drag event. The first and only drag
            // reported is at 400.
            Assert.Equal(new[] { "begin", "drag 400", "end" }, camera.Events);
            Assert.Equal(0, taps);

            Input.Click(new Vector2(300, 300));
            EngineLoop.Step();
            Assert.Equal(1, taps);
            // The click adds no camera events, so the count stays at the three from the drag.
            Assert.Equal(3, camera.Events.Count);
        }

        // A21: the remote device's camera drag module turns a mouse drag into camera drag events.
        [Fact]
        public void CameraDragInputModuleSendsDrag()
        {
            var module = new GameObject("EventSystem").AddComponent<CameraDragInputModule>();
            var camera = Create<DragRecorder>();
            // The handler field is private, so it is set through reflection.
            typeof(CameraDragInputModule).GetField("_CameraDragHandler", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(module, camera.gameObject);

            MouseDrag(300, 350, 400);
            Assert.Equal(new[] { "begin", "drag 400", "end" }, camera.Events);
        }

        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        // The event system with the multitouch and zoom modules, the ground (UI and plane), and an inactive camera
        // looking straight down, carrying controller T.
        static T CameraScene<T>() where T : CameraControllerBase
        {
            var events = new GameObject("EventSystem");
            events.AddComponent<MultitouchInputModule>();
            // _EventHandlers is declared on MultitouchEventModuleBase, so reflection looks it up
            // there and gives the zoom module an empty list.
            typeof(MultitouchEventModuleBase).GetField("_EventHandlers", Any).SetValue(events.AddComponent<MultitouchEventModuleZoom>(), new List<GameObject>());
            GestureTests.UIObject<GroundUICollider>(GestureTests.Canvas(), new Vector2(640, 360), new Vector2(1280, 720));
            // Layer 8 is given the name GroundPlane, and the ground plane's collider is put on it.
            LayerMask.SetLayerName(8, "GroundPlane");
            var ground = new GameObject("Ground") { layer = 8 };
            ground.AddComponent<BoxCollider>().size = new Vector3(1000, 0.1f, 1000);

            var go = new GameObject("Camera");
            // The camera starts inactive so tests can set the controller's private fields before
            // it activates.
            go.SetActive(false);
            go.transform.rotation = Quaternion.Euler(90, 0, 0);
            go.AddComponent<Camera>();
            return go.AddComponent<T>();
        }

        // A21: the combat camera zooms out by the wheel no further than its limit and is dragged no further than its bounds.
        [Fact]
        public void CombatCameraZoomsAndDragsWithinBounds()
        {
            var controller = CameraScene<CombatCameraController>();
            controller.transform.position = new Vector3(0, 10, 0);
            typeof(CombatCameraController).GetField("_WorldMovementBounds", Any).SetValue(controller, new Bounds(Vector3.zero, new Vector3(20, 0, 20)));
            controller.gameObject.SetActive(true);
            EngineLoop.Step();

            for (int i = 0; i < 5; i++)
            {
                Input.Scroll(new Vector2(0, 2f));
                EngineLoop.Step();
            }
            EngineLoop.Step();
            // Five scrolls up from y 10 end at y 15, the zoom-out limit.
            Assert.Equal(15f, controller.transform.position.y, 3);

            MouseDrag(0, 10, 1270);
            // The far-left drag stops at x -10, the edge of bounds 20 wide centred on 0.
            Assert.Equal(-10f, controller.transform.position.x, 3);
        }

        // D44: the base camera, looking down on a ground plane within 60x60 bounds, zooms by the wheel no closer than
        // its minimum and pans by a mouse drag no further than the bounds' edge. B63: the map clouds show zoomed out and hide zoomed in.
        [Fact]
        public void BaseCameraZoomsAndPansWithinBounds()
        {
            Create<Quanolix.Utility.App>();
            Create<GameSaveController>();
            Create<MilitaryBaseController>();
            var controller = CameraScene<MilitaryBaseCameraController>();
            controller.Camera.orthographic = true;
            // CameraMode is a private nested type. The mode and the List of it are built through
            // Activator and MakeGenericType, since neither can be named here.
            System.Type modeType = typeof(MilitaryBaseCameraController).GetNestedType("CameraMode", Any);
            object mode = System.Activator.CreateInstance(modeType);
            modeType.GetField("_WorldMovementBounds").SetValue(mode, new Bounds(Vector3.zero, new Vector3(60, 0, 60)));
            var modes = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(modeType));
            modes.Add(mode);
            typeof(MilitaryBaseCameraController).GetField("_MilitaryBaseBounds", Any).SetValue(controller, modes);
            // The same mode serves as both the base bounds and the defense bounds.
            typeof(MilitaryBaseCameraController).GetField("_DefenseBounds", Any).SetValue(controller, mode);
            controller.gameObject.SetActive(true);
            var cloud = Create<Our.UI.MilitaryBaseCloudAnimation>().GetComponent<UnityEngine.UI.Image>();
            EngineLoop.Step();
            Assert.Equal(12f, controller.Camera.orthographicSize);
            Assert.True(cloud.enabled);
            Assert.Equal(1f, cloud.color.a, 3);

            for (int i = 0; i < 5; i++)
            {
                Input.Scroll(new Vector2(0, -2f));
                EngineLoop.Step();
            }
            EngineLoop.Step();
            // Five scrolls down stop at size 6, not 2; this is the minimum the test expects.
            Assert.Equal(6f, controller.Camera.orthographicSize);
            Assert.False(cloud.enabled);

            MouseDrag(640, 650, 900);
            // The pan counts from 650, the first reported drag position: 900 - 650 = 250 px, and
            // -250 * 12 / 720 ≈ -4.167.
            Assert.Equal(-250f * 12 / 720, controller.transform.position.x, 3);
            MouseDrag(0, 10, 1270);
            // Dragging far right stops where the view's left edge meets the bounds' left edge at
            // -30. At orthographic size 6, half the view width is 6 * 1280 / 720 ≈ 10.667, giving
            // x ≈ -19.333.
            Assert.Equal(-30f + 6f * 1280 / 720, controller.transform.position.x, 3);
        }
    }
}
