using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.EmplacementTests;

namespace Game.Tests
{
    public class DefenseEditorTests : EngineTest
    {
        // The base's defense editor over a 5x3 grid: the base and editor controllers, the ground plane and the main
        // camera looking straight down on the grid, and the event system.
        static Our.Grid Editor(params GameDataHandlerBase[] handlers)
        {
            Data(handlers);
            Create<MilitaryBaseController>();
            Create<DefenseEditorController>();
            Our.Grid grid = Scene(5, 3);
            LayerMask.SetLayerName(8, "GroundPlane");
            new GameObject("Ground") { layer = 8 }.AddComponent<BoxCollider>().size = new Vector3(1000, 0.1f, 1000);
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.position = new Vector3(-2f, 10f, 1f);
            camera.transform.rotation = Quaternion.Euler(90, 0, 0);
            camera.AddComponent<Camera>();
            Create<EventSystem>();
            return grid;
        }

        static PointerEventData Pointer(Vector3 world)
        {
            return new PointerEventData(EventSystem.current) { position = Camera.main.WorldToScreenPoint(world) };
        }

        // A UI object holding the given children (name:Type) and components.
        static GameObject Node(string[] children, params System.Type[] components)
        {
            var go = new GameObject("node", typeof(RectTransform));
            foreach (string id in children)
            {
                string[] parts = id.Split(':');
                var child = new GameObject(parts[0], typeof(RectTransform), System.Type.GetType("UnityEngine.UI." + parts[1] + ", UnityEngine"));
                child.transform.SetParent(go.transform, false);
            }
            foreach (System.Type component in components)
            {
                go.AddComponent(component);
            }
            return go;
        }

        // D21: a trap dragged from its spawn button onto a cell stands there and takes its command points; the
        // points left no longer pay for another, so the button is disabled and a press warns instead of spawning.
        [Fact]
        public void TrapDraggedFromItsButtonIsPlacedUntilPointsRunOut()
        {
            var mine = MineData(6);
            Our.Grid grid = Editor(mine);
            var popup = ScreenTests.AddScreen<SimpleMessagePopup>(ScreenTests.BuildRoot(), new[] { "message_text:Text" });
            var button = Node(new[] { "CPText:Text", "UnitIcon:Image" }, typeof(Image), typeof(Button), typeof(NewRequiredComponentsWithID), typeof(DefenseEditorSpawnButtonTrap)).GetComponent<DefenseEditorSpawnButtonTrap>();
            EngineLoop.RunFrames(1);
            button.SetButtonData(mine);
            Assert.Equal("6", ScreenTests.Child<Text>(button, "CPText").text);

            button.OnPointerDown(Pointer(Vector3.zero));
            button.OnDrag(Pointer(grid.Cells[3, 2].GetWorldPos()));
            EngineLoop.RunFrames(1);
            button.OnPointerUp(Pointer(grid.Cells[3, 2].GetWorldPos()));
            EngineLoop.RunFrames(2);
            Assert.True(grid.Cells[3, 2].HasTrap());
            Assert.Equal(4f, DefenseEditorController.Get().CurrentCommandPoints);
            Assert.False(button.GetComponent<Button>().interactable);

            button.OnPointerDown(Pointer(Vector3.zero));
            EngineLoop.RunFrames(1);
            Assert.True(popup.IsOpenedOrOpening);
            Assert.Single(TrapManager.Get().AllTraps);
        }
    }
}
