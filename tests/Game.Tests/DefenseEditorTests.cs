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
        // The base's defense editor over a 5x3 grid: the base and editor controllers (with the command points
        // effect), the ground plane, the base camera looking straight down on the grid, and the event system.
        static Our.Grid Editor()
        {
            Data();
            Create<MilitaryBaseController>();
            var editor = Create<DefenseEditorController>();
            Set(editor, "_EmplacementPickupParticles", Prefab("pickup_particles"));
            CommandPointsEffect(editor);
            Our.Grid grid = Scene(5, 3);
            // The pointer rays are tested against the GroundPlane layer, so the ground must sit on
            // it.
            LayerMask.SetLayerName(8, "GroundPlane");
            // Large and thin so a ray at any test point, including off-grid ones, hits the ground.
            new GameObject("Ground") { layer = 8 }.AddComponent<BoxCollider>().size = new Vector3(1000, 0.1f, 1000);
            GameObject camera = Camera.main.gameObject;
            // Off while the controller is added and configured, so it first runs with its bounds
            // set.
            camera.SetActive(false);
            // Looking straight down keeps a world point and its screen point on one vertical ray.
            camera.transform.rotation = Quaternion.Euler(90, 0, 0);
            var controller = camera.AddComponent<MilitaryBaseCameraController>();
            // CameraMode is a private nested type, so it is built and listed through reflection.
            System.Type modeType = typeof(MilitaryBaseCameraController).GetNestedType("CameraMode", System.Reflection.BindingFlags.NonPublic);
            object mode = System.Activator.CreateInstance(modeType);
            // The bounds cover the 5x3 grid and the off-grid drop point (-2, 0, 6).
            Set(mode, "_WorldMovementBounds", new Bounds(new Vector3(-2f, 0f, 1f), new Vector3(100f, 0f, 100f)));
            // The list must be a List of CameraMode itself to fit the field.
            var modes = (System.Collections.IList)System.Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(modeType));
            modes.Add(mode);
            Set(controller, "_MilitaryBaseBounds", modes);
            Set(controller, "_DefenseBounds", mode);
            camera.SetActive(true);
            Create<EventSystem>();
            return grid;
        }

        static PointerEventData Pointer(Vector3 world)
        {
            // The world point goes through the main camera, so handlers that raycast from the
            // screen land back on it.
            return new PointerEventData(EventSystem.current) { position = Camera.main.WorldToScreenPoint(world) };
        }

        // A UI object holding the given children (name:Type) and components.
        static GameObject Node(string[] children, params System.Type[] components)
        {
            var go = new GameObject("node", typeof(RectTransform));
            // Children come before components, so any child lookup made when a component is added
            // finds them.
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
        // points left no longer pay for another, so the button is disabled and a press warns instead of spawning; a tap
        // with points enough places one on the tapped cell.
        [Fact]
        public void TrapDraggedFromItsButtonIsPlacedUntilPointsRunOut()
        {
            var mine = MineData();
            // Cost 6 against 10 command points allows one placement, then leaves 4.
            mine.GetEmplacementLevelData(1)._CommandPointsCost = 6;
            Our.Grid grid = Editor();
            var popup = ScreenTests.AddScreen<SimpleMessagePopup>(ScreenTests.BuildRoot(), new[] { "message_text:Text" });
            var button = Node(new[] { "CPText:Text", "UnitIcon:Image" }, typeof(Image), typeof(Button), typeof(NewRequiredComponentsWithID), typeof(DefenseEditorSpawnButtonTrap)).GetComponent<DefenseEditorSpawnButtonTrap>();
            // One frame lets the new button start before it gets its data.
            EngineLoop.RunFrames(1);
            button.SetButtonData(mine);
            Assert.Equal("6", ScreenTests.Child<Text>(button, "CPText").text);

            button.OnPointerDown(Pointer(Vector3.zero));
            button.OnDrag(Pointer(grid.Cells[3, 2].GetWorldPos()));
            // The frame between drag and release lets the carried trap follow the pointer.
            EngineLoop.RunFrames(1);
            button.OnPointerUp(Pointer(grid.Cells[3, 2].GetWorldPos()));
            EngineLoop.RunFrames(2);
            Assert.True(grid.Cells[3, 2].HasTrap());
            // 10 - 6 = 4 points left.
            Assert.Equal(4f, DefenseEditorController.Get().CurrentCommandPoints);
            Assert.False(button.GetComponent<Button>().interactable);

            // 4 points cannot pay 6, so the press opens the popup and no second trap spawns.
            button.OnPointerDown(Pointer(Vector3.zero));
            EngineLoop.RunFrames(1);
            Assert.True(popup.IsOpenedOrOpening);
            Assert.Single(TrapManager.Get().AllTraps);

            // With points again, a tap on the button's cell, with no drag, places the trap where it was pressed.
            DefenseEditorController.Get().IncreaseCommandPoints(6);
            // 4 + 6 = 10 points, enough for another mine.
            button.OnPointerDown(Pointer(grid.Cells[1, 2].GetWorldPos()));
            EngineLoop.RunFrames(1);
            button.OnPointerUp(Pointer(grid.Cells[1, 2].GetWorldPos()));
            EngineLoop.RunFrames(2);
            Assert.True(grid.Cells[1, 2].HasTrap());
        }

        // An emplacement prefab's arsenal button: the world anchor of the HUD button (its warnings and delete
        // button) and the editor button with its range preview.
        static GameObject ArsenalButton(GameObject prefab)
        {
            GameObject hud = Prefab("arsenal_button_hud", typeof(RectTransform));
            // The HUD component looks these children up by name, so they exist before it is added.
            foreach (string id in new[] { "wrong_placement_warning", "delete_button_visual", "no_energy_warning" })
            {
                new GameObject(id, typeof(RectTransform)).transform.SetParent(hud.transform);
            }
            hud.AddComponent<NewRequiredComponentsWithID>();
            hud.AddComponent<DummyUIComponent>();
            hud.AddComponent<ArsenalButtonHUDComponent>();
            var button = new GameObject("arsenal_button");
            // On the prefab, so every spawned copy carries the button under the name
            // "arsenal_button".
            button.transform.SetParent(prefab.transform);
            Set(button.AddComponent<HUDWorldSpaceAnchor>(), "_UIPrefab", hud);
            GameObject range = Prefab("range_visual");
            Set(range.AddComponent<GridRangeMeshBuilder>(), "_RangeMaterial", new Material(Shader.Find("Standard")));
            Set(button.AddComponent<HUDArsenalDefenseEditorButton>(), "_RangeVisualPrefab", range);
            return button;
        }

        static DefenseEditorEmplacementInfoScreen InfoScreen()
        {
            return ScreenTests.AddScreen<DefenseEditorEmplacementInfoScreen>(ScreenTests.BuildRoot(), new[] { "info_level:Text", "info_health:Text", "info_damage:Text", "info_energy:Text",
                "info_name:Text", "content_root", "left_anchor", "right_anchor", "close_screen_button:Button" }, typeof(NewRequiredComponentsWithID));
        }

        // C35, D24: a placed mine is picked up by dragging its button upwards, follows the pointer to another cell,
        // warns when dragged off the grid and is deleted when dropped there.
        [Fact]
        public void PlacedMineIsPickedUpMovedAndDroppedOffTheGridToDelete()
        {
            var mine = MineData();
            ArsenalButton(mine.SpawnPrefab);
            Our.Grid grid = Editor();
            InfoScreen();
            var trap = TrapManager.SpawnTrap(mine, grid.Cells[1, 1].GetWorldPos(), Quaternion.identity, 1);
            // Two frames let the anchor create its HUD from the prefab.
            EngineLoop.RunFrames(2);
            var hud = HUDWorldSpaceAnchor.GetHudComponent<ArsenalButtonHUDComponent>(trap.transform.Find("arsenal_button").gameObject);

            hud.OnPointerDown(Pointer(grid.Cells[1, 1].GetWorldPos()));
            hud.OnDrag(Pointer(grid.Cells[1, 2].GetWorldPos()));
            // 0 keeps the camera from panning while a piece is dragged.
            Assert.Equal(0, hud.AllowCameraDragProcessing());
            hud.OnDrag(Pointer(grid.Cells[3, 2].GetWorldPos()));
            EngineLoop.RunFrames(1);
            Assert.True(grid.Cells[3, 2].HasTrap());
            Assert.True(grid.Cells[1, 1].IsEmpty());

            // Off the grid but on the ground collider and inside the camera bounds.
            hud.OnDrag(Pointer(new Vector3(-2f, 0f, 6f)));
            Assert.True(hud.transform.Find("wrong_placement_warning").gameObject.activeSelf);
            hud.OnPointerUp(Pointer(new Vector3(-2f, 0f, 6f)));
            EngineLoop.RunFrames(2);
            // Unity's == reports a destroyed object as null.
            Assert.True(trap == null);
            Assert.Empty(TrapManager.Get().AllTraps);
        }

        // C37, D24: tapping a placed cannon opens the info popup with its level data and the power it has against
        // the power it needs, shows its range and the delete button; tapping again deletes it.
        [Fact]
        public void TappedCannonShowsItsInfoAndASecondTapDeletesIt()
        {
            var cannon = CannonData();
            ArsenalButton(cannon.SpawnPrefab);
            Our.Grid grid = Editor();
            Create<TurretManager>();
            Create<PowerGeneratorManager>();
            var info = InfoScreen();
            var turret = TurretManager.SpawnTurret(cannon, grid.Cells[1, 1].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(2);
            var hud = HUDWorldSpaceAnchor.GetHudComponent<ArsenalButtonHUDComponent>(turret.transform.Find("arsenal_button").gameObject);
            // With no generator placed, the cannon has no power.
            Assert.True(hud.transform.Find("no_energy_warning").gameObject.activeSelf);

            hud.OnPointerDown(Pointer(grid.Cells[1, 1].GetWorldPos()));
            hud.OnPointerUp(Pointer(grid.Cells[1, 1].GetWorldPos()));
            EngineLoop.RunFrames(1);
            Assert.True(info.IsOpenedOrOpening);
            Assert.Equal("20", ScreenTests.Child<Text>(info, "info_damage").text);
            // Power held over power needed.
            Assert.Equal("0 / 5", ScreenTests.Child<Text>(info, "info_energy").text);
            Assert.True(hud.transform.Find("delete_button_visual").gameObject.activeSelf);
            Assert.NotNull(Object.FindObjectOfType<GridRangeMeshBuilder>());

            // A second tap on the selected cannon deletes it rather than reselecting.
            hud.OnPointerDown(Pointer(grid.Cells[1, 1].GetWorldPos()));
            hud.OnPointerUp(Pointer(grid.Cells[1, 1].GetWorldPos()));
            EngineLoop.RunFrames(2);
            Assert.True(turret == null);
            Assert.False(info.IsOpenedOrOpening);
        }

        // A spawn button prefab of the given type with its children.
        static GameObject SpawnButton<T>(params string[] children) where T : DefenseEditorSpawnButtonBase
        {
            GameObject button = Node(children, typeof(Image), typeof(Button), typeof(NewRequiredComponentsWithID), typeof(T));
            Set(button.GetComponent<T>(), "_EnergyIndicatingIcons", new System.Collections.Generic.List<Sprite> { null });
            button.transform.SetParent(Prefab("buttons").transform.parent);
            return button;
        }

        // D22: the edit screen lists a spawn button for each emplacement the player has built, each showing its
        // command points, and its scroll button moves the list on.
        [Fact]
        public void EditScreenListsASpawnButtonPerEmplacement()
        {
            var handlers = new EmplacementDataHandlerBase[] { MineData(), CannonData(), GeneratorData() };
            Editor();
            foreach (EmplacementDataHandlerBase handler in handlers)
            {
                Set(handler, "_CurrentLevel", 1); // built in the workshop
            }
            var screen = ScreenTests.AddScreen<DefenseEditorEditScreen>(ScreenTests.BuildRoot(), new[] { "SpawnButtonsScrollRect:ScrollRect", "LeftScrollButton:Button", "RightScrollButton:Button" }, typeof(NewRequiredComponentsWithID));
            EngineLoop.RunFrames(1);
            Set(screen, "_TrapButtonPrefab", SpawnButton<DefenseEditorSpawnButtonTrap>("CPText:Text", "UnitIcon:Image"));
            Set(screen, "_TurretButtonPrefab", SpawnButton<DefenseEditorSpawnButtonTurret>("CPText:Text", "EnergyIndicator:Image", "UnitIcon:Image"));
            Set(screen, "_PowerGeneratorButtonPrefab", SpawnButton<DefenseEditorSpawnButtonPowerGenerator>("CPText:Text", "UnitIcon:Image"));

            screen.OpenScreen();
            EngineLoop.RunFrames(1);
            var buttons = screen.GetComponentsInChildren<DefenseEditorSpawnButtonBase>(true);
            Assert.Equal(3, buttons.Length);
            // Sorted because the order the buttons are built in is not part of the rule.
            Assert.Equal(new[] { "1", "2", "3" }, System.Linq.Enumerable.OrderBy(System.Linq.Enumerable.Select(buttons, b => ScreenTests.Child<Text>(b, "CPText").text), t => t));

            ScreenTests.Child<Button>(screen, "RightScrollButton").onClick.Invoke();
            // One step right over three buttons lands at 2/3, checked to three decimal places.
            Assert.Equal(2f / 3f, ScreenTests.Child<ScrollRect>(screen, "SpawnButtonsScrollRect").horizontalNormalizedPosition, 3);
        }

        // D23: the status bar shows the command points left as they change, and its power map checkbox shows the
        // cells the generators power.
        [Fact]
        public void StatusBarShowsPointsLeftAndTogglesThePowerMap()
        {
            var mine = MineData();
            var generator = GeneratorData();
            Our.Grid grid = Editor();
            Create<PowerGeneratorManager>();
            Set(grid.gameObject.AddComponent<GridVisualizationLayerEnergy>(), "_EnergyIndicators", new System.Collections.Generic.List<Sprite> { null });
            EngineLoop.RunFrames(1);
            var bar = ScreenTests.AddScreen<DefenseEditorStatusBarScreen>(ScreenTests.BuildRoot(), new[] { "command_points:Text", "power_map_checkbox:Toggle", "defense_editor_label:Text" }, typeof(NewRequiredComponentsWithID));
            EngineLoop.RunFrames(1);
            bar.OpenScreen();
            EngineLoop.RunFrames(1);
            // The editor starts with 10 command points.
            Assert.Equal("10", ScreenTests.Child<Text>(bar, "command_points").text);

            TrapManager.SpawnTrap(mine, grid.Cells[4, 0].GetWorldPos(), Quaternion.identity, 1);
            PowerGeneratorManager.SpawnPowerGenerator(generator, grid.Cells[0, 0].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(2);
            // Together the mine and generator take 4 of the 10.
            Assert.Equal("6", ScreenTests.Child<Text>(bar, "command_points").text);

            ScreenTests.Child<Toggle>(bar, "power_map_checkbox").isOn = true;
            // Shows the cells powered by the generator in corner cell [0, 0].
            Assert.Equal(4, Shown(grid, "energy_visualizations"));
        }
    }
}
