using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.BattleTests;

namespace Game.Tests
{
    public class CommanderAbilityTests : EngineTest
    {
        // The arsenal's three commander abilities of the shipped data, each bought to level 1 in the save: a barrage of 50 damage
        // (half as splash), repairs of 50 and a sabotage of 5 s, each for 3 CP on its one cell.
        static void CommanderData()
        {
            ArsenalBuildingDataHandler arsenal = GameData.Get().ArsenalBuildingDataHandler;
            foreach (CommanderAbilityDataBase ability in arsenal._CommanderAbilitiesData.GetAbilityDataList())
                GameSaveController.Get().SetInt("Arsenal/Abilities/" + ability.GameDataID + "/Level", 1);
            // The private setup runs again after the save writes, so the abilities it builds read
            // the level 1 just stored rather than what they had before.
            typeof(ArsenalBuildingDataHandler).GetMethod("Initialize_CommanderAbilities", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(arsenal, null);
            Create<ActionScheduler>();
        }

        static GameObject Ability<T>() where T : CommanderSpecialAbilityBase
        {
            var prefab = new GameObject(typeof(T).Name);
            // Kept inactive so the ability's Awake and Start never run on the template itself;
            // copies made from it start inactive too.
            prefab.SetActive(false);
            prefab.AddComponent<T>();
            return prefab;
        }

        /// <summary>
        /// Takes x, y pairs: (1, 1, 2, 1) gives the cells (1,1) and (2,1). An odd count throws on
        /// the missing y.
        /// </summary>
        static System.Collections.Generic.List<GridCell> Cells(Our.Grid grid, params int[] xy)
        {
            var cells = new System.Collections.Generic.List<GridCell>();
            for (int i = 0; i < xy.Length; i += 2) cells.Add(grid.GetCell(xy[i], xy[i + 1]));
            return cells;
        }

        // C16: the barrage bombs the area column by column from the far side, after its delay: the soldier under the bomb
        // takes its full damage (less armor), the one next to it the splash; the next column spares the row just bombed.
        [Fact]
        public void ExplosiveBarrageBombsTheAreaColumnByColumn()
        {
            Our.Grid grid = Battle();
            CommanderData();
            Soldier first = Spawn(Team.Enemy, 2, 1);
            Soldier next = Spawn(Team.Enemy, 3, 1);
            Soldier away = Spawn(Team.Enemy, 5, 1);
            GameObject prefab = Ability<CommanderAbilityExplosiveBarrage>();
            // No random delay between single bombs, so each lands on schedule and the 60-frame
            // checkpoints below hold.
            Set(prefab.GetComponent<CommanderAbilityExplosiveBarrage>(), "_SingleAttackRandomDelay", new FloatRange(0f, 0f));

            Object.Instantiate(prefab).GetComponent<CommanderSpecialAbilityBase>().Execute(Cells(grid, 1, 1, 2, 1));
            EngineLoop.RunFrames(60);
            // The barrage's delay is not yet over after 60 frames.
            Assert.Equal(100f, first.Health.Value, 3);
            EngineLoop.RunFrames(60);
            // 40 of the 50 reach the bombed soldier and 20 of the 25 splash reach the one beside
            // it; the one at (5,1) is outside the area.
            Assert.Equal(60f, first.Health.Value, 3);
            Assert.Equal(80f, next.Health.Value, 3);
            Assert.Equal(100f, away.Health.Value, 3);
        }

        // C16: a barrage still running when its scene goes (the mission left) no longer counts as running, so it can't keep
        // the next mission from being lost.
        [Fact]
        public void AbilityGoneWithItsSceneStopsCountingAsRunning()
        {
            Our.Grid grid = Battle();
            CommanderData();
            GameObject barrage = Object.Instantiate(Ability<CommanderAbilityExplosiveBarrage>());
            barrage.GetComponent<CommanderSpecialAbilityBase>().Execute(Cells(grid, 1, 1));
            Assert.True(CommanderSpecialAbilityBase.IsAnyAbilityRunning);

            // Destroy only takes effect at the end of the frame, hence the step before checking.
            Object.Destroy(barrage);
            EngineLoop.Step();
            Assert.False(CommanderSpecialAbilityBase.IsAnyAbilityRunning);
        }

        // C17: field repairs, placed on a cell, mend every cover in its range; a cover beyond it stays as it was.
        [Fact]
        public void FieldRepairsMendTheCoversInRange()
        {
            Our.Grid grid = Battle();
            CommanderData();
            Cover near = PlaceCover(2, 1);
            Cover far = PlaceCover(3, 1);
            near.TakeDamage(30f);
            far.TakeDamage(30f);

            var repairs = Object.Instantiate(Ability<CommanderAbilityFieldRepairs>()).GetComponent<CommanderSpecialAbilityBase>();
            // Cast without cells, the repairs act around their own position, so it is set before
            // Execute.
            repairs.transform.position = grid.GetCell(2, 1).GetWorldPos();
            repairs.Execute();
            EngineLoop.RunFrames(3);
            // The cover was at 20 after 30 damage; the repair of 50 stops at its maximum of 50.
            Assert.Equal(50f, near.Health, 3);
            Assert.Equal(20f, far.Health, 3);
        }

        // C18: sabotage shocks the turret in its area: the turret falls out of action for the ability's time, then recovers.
        [Fact]
        public void SabotageDisablesTheTurretForItsDuration()
        {
            var data = EmplacementTests.TurretData<TurretCannonDataHandler>(typeof(TurretCannon));
            Our.Grid grid = EmplacementTests.Battle(data);
            CommanderData();
            EmplacementTests.Generator(grid);
            var turret = TurretManager.SpawnTurret(data, grid.Cells[1, 1].GetWorldPos(), Quaternion.identity, 1);
            Assert.True(EngineLoop.RunUntil(() => turret.GetComponent<Animator>().GetBool("TriggerIdle"), 10));
            turret.SendMessage("OnScriptStateEnter", 1); // the animator's idle state notifies the turret

            Object.Instantiate(Ability<CommanderAbilitySabotage>()).GetComponent<CommanderSpecialAbilityBase>().Execute(Cells(grid, 1, 1, 2, 1));
            EngineLoop.RunFrames(3);
            Assert.NotNull(turret.ActionCentral.GetActiveAction<EffectOverTimeStaticShock>());
            Assert.True(turret.GetComponent<Animator>().GetBool("TriggerNoPower"));
            // A little past the shock's 5 s, so the effect has ended.
            EngineLoop.RunFrames(310);
            Assert.Null(turret.ActionCentral.GetActiveAction<EffectOverTimeStaticShock>());
        }

        // The HUD's commander-ability button as its prefab holds it, set to the ability prefab as the gameplay screen does;
        // the grid carries its ability overlay, the main camera looks down on the ground plane.
        static GameplayScreenCommanderAbilityButtonUIComponent Button(GameObject ability)
        {
            // The ground sits on layer 8, named GroundPlane, and the camera at height 10 looks
            // straight down. This lets a screen point over a cell be traced back to that cell.
            Our.Grid.GetActiveGrid().gameObject.AddComponent<GridVisualizationLayerCommanderAbility>();
            LayerMask.SetLayerName(8, "GroundPlane");
            new GameObject("ground") { layer = 8 }.AddComponent<BoxCollider>().size = new Vector3(100f, 0.1f, 100f);
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            camera.transform.position = new Vector3(-2.5f, 10f, 1.5f);
            camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            var controller = new GameObject("combat camera", typeof(Camera));
            // Inactive, so its own startup never runs; it only has to exist as the controller's
            // instance.
            controller.SetActive(false);
            Set(typeof(CombatCameraController), "_Instance", controller.AddComponent<CombatCameraController>());

            // The children carry the names the button looks up through the id registry.
            var go = new GameObject("commander_ability_button", typeof(RectTransform), typeof(Image), typeof(NewRequiredComponentsWithID));
            new GameObject("color_active_components", typeof(RectTransform), typeof(Image)).transform.SetParent(go.transform, false);
            var background = new GameObject("background", typeof(RectTransform), typeof(Image));
            background.transform.SetParent(go.transform, false);
            var cost = new GameObject("cp_cost", typeof(RectTransform), typeof(Text));
            cost.transform.SetParent(go.transform, false);
            var button = go.AddComponent<GameplayScreenCommanderAbilityButtonUIComponent>();
            Set(button, "_BackgroundIcon", background.GetComponent<Image>());
            Set(button, "_CPCostText", cost.GetComponent<Text>());
            button.SetSpecialAbilityPrefab(ability);
            EngineLoop.RunFrames(2);
            return button;
        }

        // Presses the button, drags onto the cell and lets go there.
        static void DragOnto(GameplayScreenCommanderAbilityButtonUIComponent button, GridCell cell)
        {
            // The press starts off the grid; only the drag brings the pointer over the cell.
            var data = new PointerEventData(null) { position = new Vector2(10f, 10f) };
            button.OnPointerDown(data);
            data.position = Camera.main.WorldToScreenPoint(cell.GetWorldPos());
            button.OnDrag(data);
            EngineLoop.Step();
            button.OnPointerUp(data);
        }

        // D16: the field-repairs button shows its cost; dragged onto the grid it repairs the cover there and costs its CP;
        // cooling down, a second drag is refused.
        [Fact]
        public void AbilityDraggedOntoTheGridIsCastForItsCost()
        {
            Our.Grid grid = Battle();
            CommanderData();
            Cover cover = PlaceCover(2, 1);
            cover.TakeDamage(30f);
            var button = Button(Ability<CommanderAbilityFieldRepairs>());
            Assert.Equal("3", button.transform.Find("cp_cost").GetComponent<Text>().text);

            DragOnto(button, grid.GetCell(2, 1));
            EngineLoop.RunFrames(3);
            Assert.Equal(50f, cover.Health, 3);
            // 10 points less the ability's 3.
            Assert.Equal(7f, CombatSceneController.Get().CurrentCommandPoints, 1);

            DragOnto(button, grid.GetCell(2, 1));
            EngineLoop.RunFrames(3);
            // The cooldown refuses the cast, so nothing more is spent.
            Assert.Equal(7f, CombatSceneController.Get().CurrentCommandPoints, 1);
        }

        // D16: with fewer command points than the ability costs the button can't be pressed: nothing is cast, nothing spent.
        [Fact]
        public void AbilityWithTooFewPointsIsRefused()
        {
            Our.Grid grid = Battle();
            CommanderData();
            Cover cover = PlaceCover(2, 1);
            cover.TakeDamage(30f);
            var button = Button(Ability<CommanderAbilityFieldRepairs>());
            // This leaves 2 points, one fewer than the cost of 3.
            CombatSceneController.Get().DecreaseCommandPoints(8);

            DragOnto(button, grid.GetCell(2, 1));
            EngineLoop.RunFrames(3);
            Assert.Equal(20f, cover.Health, 3);
            Assert.Equal(2f, CombatSceneController.Get().CurrentCommandPoints, 1);
        }

        // D15, A25: while the engineer's repair is the selected ability, the damaged friendly cover in its range shows the
        // targetable icon over it; tapping the icon repairs the cover, and with the selection over the icon hides.
        [Fact]
        public void TargetableCoverShowsItsIconAndTakesTheAbility()
        {
            Battle();
            Cover cover = PlaceCover(3, 1);
            Spawn(Team.Friendly, 4, 1);
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            new GameObject("hud_screen", typeof(RectTransform)).AddComponent<HUDScreen>();
            GameObject hud = EmplacementTests.Prefab("ability_target_hud", typeof(RectTransform), typeof(SoldierButtonHUDComponent));
            var frame = new GameObject("frame", typeof(RectTransform));
            frame.transform.SetParent(hud.transform, false);
            new GameObject("icon", typeof(RectTransform), typeof(Image), typeof(SpecialAbilityTargetHUDComponent)).transform.SetParent(frame.transform, false);
            var anchor = new GameObject("ability_target_anchor");
            // Inactive while its components are added, so their startup runs only once the HUD
            // prefab is set.
            anchor.SetActive(false);
            anchor.transform.SetParent(cover.transform, false);
            Set(anchor.AddComponent<HUDWorldSpaceAnchor>(), "_UIPrefab", hud);
            anchor.AddComponent<HUDCoverSpecialAbilityTarget>();
            anchor.SetActive(true);
            Soldier engineer = AbilityTests.Engineer(AbilityTests.Ability<SpecialAbilityRepair>(Team.Friendly, true));
            var gui = ScriptableObject.CreateInstance<GUIObjectData>();
            // Any distinct sprite will do; the check below compares identity, not content.
            gui._SpecialAbilityTargetIcon = Sprite.Create(null, new Rect(0f, 0f, 1f, 1f), Vector2.zero);
            Set(engineer, "_GUIData", gui);
            SoldierSpecialAbilityHandler repair = engineer.GetComponent<SoldierSpecialAbilityHandler>();
            GameObject shown = anchor.GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance;
            // The cover is undamaged and nothing is selected yet, so no icon shows.
            Assert.False(shown.transform.Find("frame").gameObject.activeSelf);

            // Only damaged cover is a target, so the damage comes before the selection.
            cover.TakeDamage(30f);
            repair.ActivateTargetSelection();
            EngineLoop.RunFrames(2);
            Assert.True(shown.transform.Find("frame").gameObject.activeSelf);
            Assert.Same(gui._SpecialAbilityTargetIcon, shown.GetComponentInChildren<Image>(true).sprite);

            shown.GetComponent<SoldierButtonHUDComponent>().OnPointerUp(new PointerEventData(null));
            Assert.True(EngineLoop.RunUntil(() => cover.Health == 50f, 60));
            Assert.False(shown.transform.Find("frame").gameObject.activeSelf);
        }
    }
}
