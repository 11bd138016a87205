using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Our;
using Quanolix.Utility;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests of traps, turrets and generators: spawning, grid cells, command points, power, saved
    /// layouts and overlays.
    /// </summary>
    public class EmplacementTests : EngineTest
    {
        /// <summary>
        /// Covers static and private members, so fields and methods of any visibility can be
        /// reached.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        internal static void Set(object target, string field, object value)
        {
            System.Type type = target.GetType();
            FieldInfo info = null;
            // GetField does not return private fields declared on base classes, so each type up
            // the chain is tried in turn. A name found on none of them leaves info null, and
            // SetValue throws.
            while (info == null && type != null) { info = type.GetField(field, Any); type = type.BaseType; }
            info.SetValue(target, value);
        }

        // The shipped game data, made current and initialised by the save controller.
        internal static GameData Data()
        {
            Create<App>();
            Create<GameSaveController>();
            return GameData.Get();
        }

        // A prefab: an object under an inactive holder, so it stays out of the scene until instantiated.
        internal static GameObject Prefab(string name, params System.Type[] components)
        {
            var holder = new GameObject("prefabs");
            holder.SetActive(false);
            var go = new GameObject(name);
            go.transform.SetParent(holder.transform);
            foreach (System.Type component in components)
            {
                go.AddComponent(component);
            }
            return go;
        }

        // An emplacement's data and enemy soldiers in one battle: the rifleman battle of the battle tests with the
        // given handlers looked up by id, the shipped workshop, and the managers emplacements register with.
        internal static Our.Grid Battle(params GameDataHandlerBase[] handlers)
        {
            Our.Grid grid = BattleTests.Battle();
            // Swaps in the workshop from the shipped game data asset.
            Set(GameData.Get(), "_WorkshopBuildingDataHandler", Resources.Load<GameData>("GameData/game_data").WorkshopBuildingDataHandler);
            foreach (GameDataHandlerBase handler in handlers)
            {
                // Each handler replaces the GameData field named after its type with a leading
                // underscore.
                Set(GameData.Get(), "_" + handler.GetType().Name, handler);
            }
            // InitSelf runs after every field is swapped, so the data is initialised with the
            // replacements.
            typeof(GameData).GetMethod("InitSelf", Any).Invoke(GameData.Get(), null);
            Create<TrapManager>();
            Create<TurretManager>();
            Create<PowerGeneratorManager>();
            Create<EffectsManager>();
            return grid;
        }

        // A turret's shipped data (json sets values on its first level) and its prefab: the parts every turret holds,
        // an animator whose shot clip fires once, and the turret component of the given type, its fields still to be set.
        internal static T TurretData<T>(System.Type turret, string level = "") where T : TurretDataHandlerBase
        {
            var data = GameData.Get().GetDataHandler<T>(turret.Name);
            // The level string is a JSON member list that may start with a comma: ",\"a\":1"
            // becomes {"a":1}, and an empty string populates nothing.
            JsonConvert.PopulateObject("{" + level.TrimStart(',') + "}", data.GetEmplacementLevelData(1));
            GameObject prefab = Prefab(turret.Name, typeof(LevelBasedVisualBuilder), typeof(ActionCentral), typeof(AudioHandler), typeof(SharedAudioSource), typeof(Animator));
            var clip = new AnimationClip();
            // The shot clip carries a single Animator_Fire event, so each shot fires once.
            clip.AddEvent(new AnimationEvent { functionName = "Animator_Fire" });
            var controller = new RuntimeAnimatorController();
            controller.AddState("idle");
            controller.AddState("shoot", clip);
            prefab.GetComponent<Animator>().runtimeAnimatorController = controller;
            // The turret finds its data by this id, the data handler's own type id.
            Set(prefab.AddComponent(turret), "_TurretDataHandlerID", data.GameDataTypeID);
            Set(data, "_SpawnPrefab", prefab);
            return data;
        }

        // The shipped mine's data and its prefab: the trap with its level sprite.
        internal static TrapMineDataHandler MineData()
        {
            TrapMineDataHandler mine = GameData.Get().TrapMineDataHandler;
            GameObject prefab = Prefab("mine", typeof(TrapMine));
            var visual = new GameObject("SpriteVisualLevel");
            visual.transform.SetParent(prefab.transform);
            visual.AddComponent<SpriteVisualLevel>();
            visual.AddComponent<SpriteRenderer>();
            Set(mine, "_SpawnPrefab", prefab);
            return mine;
        }

        // The managers and scene objects of a combat scene, with its battle grid.
        internal static Our.Grid Scene(int sizeX, int sizeY)
        {
            Create<CombatSceneDelegates>();
            Create<TrapManager>();
            Create<SoldierManager>();
            Create<EffectsManager>();
            return GridTests.MakeGrid(sizeX, sizeY);
        }

        class TrapListener : TrapManager.IListener
        {
            public List<string> Events = new List<string>();
            public void OnTrapAdded(TrapBase trap) { Events.Add("added"); }
            public void OnTrapRemoved(TrapBase trap) { Events.Add("removed"); }
        }

        // C33, A7: a mine spawned from its data registers with the trap manager and takes its cell; shot at,
        // it explodes and leaves the grid and the registry.
        [Fact]
        public void MineSpawnsOnItsCellAndExplodesWhenShot()
        {
            var mineData = MineData();
            Data();
            var grid = Scene(5, 3);
            var listener = new TrapListener();
            TrapManager.Get().AddListener(listener);

            var mine = (TrapMine)TrapManager.SpawnTrap(mineData, grid.Cells[2, 1].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(2);
            Assert.True(grid.Cells[2, 1].HasTrap());
            Assert.Contains(mine, TrapManager.Get().AllTraps);
            // Each mine costs 3 command points.
            Assert.Equal(3, mine.CachedTrapProperties._CommandPointsCost);

            // The damage is far above what a mine withstands, so one hit destroys it.
            mine.TakeDamage(1000f);
            EngineLoop.RunFrames(2);
            // Unity's overloaded equality reports a destroyed object as null.
            Assert.True(mine == null);
            Assert.True(grid.Cells[2, 1].IsEmpty());
            Assert.Empty(TrapManager.Get().AllTraps);
            // Only the first two events are compared, in order: added, then removed.
            Assert.Equal(new[] { "added", "removed" }, listener.Events.GetRange(0, 2));
        }

        // C36: in the defense editor each emplacement placed takes its command points from the headquarters'
        // budget; one past the budget leaves none rather than going below zero.
        [Fact]
        public void DefenseEditorSpendsCommandPointsPerEmplacement()
        {
            var mineData = MineData();
            Data();
            Create<MilitaryBaseController>();
            Create<DefenseEditorController>();
            var grid = Scene(5, 3);
            EngineLoop.RunFrames(1);
            var editor = DefenseEditorController.Get();
            // The headquarters' budget is 10 points.
            Assert.Equal(10f, editor.CurrentCommandPoints);

            for (int x = 0; x < 3; x++)
            {
                TrapManager.SpawnTrap(mineData, grid.Cells[x, 0].GetWorldPos(), Quaternion.identity, 1);
            }
            EngineLoop.RunFrames(1);
            // Three mines at 3 points each leave 10 - 9 = 1.
            Assert.Equal(1f, editor.CurrentCommandPoints);

            TrapManager.SpawnTrap(mineData, grid.Cells[3, 0].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(1);
            // The fourth mine costs 3 with 1 left, and the points stop at 0 rather than -2.
            Assert.Equal(0f, editor.CurrentCommandPoints);
        }

        // A26: the layout on the grid is saved by data id and cell, cleared, and loaded back onto the same cell;
        // an emplacement saved inside the safe zone at the front is not spawned.
        [Fact]
        public void DefenseLayoutSavesAndLoadsBack()
        {
            var mineData = MineData();
            Data();
            var grid = Scene(8, 3);
            grid.gameObject.AddComponent<DefenseGrid>();
            TrapManager.SpawnTrap(mineData, grid.Cells[2, 1].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(1);

            string saved;
            Assert.True(DefenseGrid.SavePlayerDefenses(out saved));
            // Each emplacement is saved as its data id, cell x and cell y, each followed by a
            // space.
            Assert.Equal("TrapMine 2 1 ", saved);
            DefenseGrid.ClearGridEmplacements();
            EngineLoop.RunFrames(1);
            Assert.True(grid.Cells[2, 1].IsEmpty());

            Assert.True(DefenseGrid.LoadPlayerDefenses());
            EngineLoop.RunFrames(1);
            Assert.True(grid.Cells[2, 1].HasTrap());

            // The load still reports success, but cell (6, 0) lies in the safe zone, so nothing
            // spawns. The mine loaded just before is gone as well, so loading replaces the layout
            // rather than adding to it.
            Assert.True(DefenseGrid.LoadDefenses("TrapMine 6 0 "));
            EngineLoop.RunFrames(1);
            Assert.Empty(TrapManager.Get().AllTraps);
        }
        // The shipped cannon's data (it needs power 5) and its prefab (data id, level visuals, action central, audio).
        internal static TurretCannonDataHandler CannonData()
        {
            TurretCannonDataHandler cannon = GameData.Get().TurretCannonDataHandler;
            GameObject prefab = Prefab("cannon", typeof(LevelBasedVisualBuilder), typeof(ActionCentral), typeof(AudioHandler), typeof(Animator));
            Set(prefab.AddComponent<TurretCannon>(), "_TurretDataHandlerID", "TurretCannon");
            Set(cannon, "_SpawnPrefab", prefab);
            return cannon;
        }

        // The shipped generator's data (power 5 over a 3x3 range) and its prefab.
        internal static BasicGeneratorDataHandler GeneratorData()
        {
            BasicGeneratorDataHandler generator = GameData.Get().BasicGeneratorDataHandler;
            GameObject prefab = Prefab("generator", typeof(SpriteVisualLevelController));
            var visual = new GameObject("SpriteVisualLevel");
            visual.transform.SetParent(prefab.transform);
            visual.AddComponent<SpriteVisualLevel>();
            visual.AddComponent<SpriteRenderer>();
            Set(prefab.AddComponent<PowerGeneratorBase>(), "_PowerGeneratorDataID", "BasicGenerator");
            Set(generator, "_SpawnPrefab", prefab);
            return generator;
        }

        // The shipped generator at cell (0, 0) of a battle, powering a turret at (1, 1).
        internal static void Generator(Our.Grid grid)
        {
            PowerGeneratorManager.SpawnPowerGenerator(GeneratorData(), grid.Cells[0, 0].GetWorldPos(), Quaternion.identity, 1);
        }

        // D1, B19, B20: a turret spawned from its data registers and takes its cell and stays idle unpowered; a
        // generator in range powers it into idle; the generator removed in the editor leaves it in its no-power state.
        [Fact]
        public void TurretRegistersAndRunsOnGeneratorPower()
        {
            var cannonData = CannonData();
            var generatorData = GeneratorData();
            Data();
            Create<MilitaryBaseController>();
            Create<DefenseEditorController>();
            Create<TurretManager>();
            Create<PowerGeneratorManager>();
            var grid = Scene(5, 3);

            // Spawned slightly off the cell centre, the turret is expected to snap onto the
            // centre.
            var cannon = TurretManager.SpawnTurret(cannonData, grid.Cells[1, 1].GetWorldPos() + new Vector3(0.2f, 0f, 0.2f), Quaternion.identity, 1);
            EngineLoop.RunFrames(2);
            Assert.Contains(cannon, TurretManager.Get().AllTurrets);
            Assert.Equal(grid.Cells[1, 1].GetWorldPos(), cannon.transform.position);
            Assert.False(grid.Cells[1, 1].IsEmpty());
            Assert.Equal(80f, cannon.Health);
            // Without a generator the cannon has no power and runs no idle action.
            Assert.False(cannon.HasPower());
            Assert.Null(cannon.ActionCentral.GetActiveAction<TurretIdleAction>());

            // The generator at (2, 1) is one cell from the cannon at (1, 1), so the cannon lies
            // within its 3x3 range.
            var generator = PowerGeneratorManager.SpawnPowerGenerator(generatorData, grid.Cells[2, 1].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(2);
            Assert.Contains(generator, PowerGeneratorManager.Get().AllPowerGenerators);
            Assert.True(cannon.HasPower());
            Assert.True(cannon.IsPoweredBy(generator));
            Assert.NotNull(cannon.ActionCentral.GetActiveAction<TurretIdleAction>());
            Assert.True(cannon.GetComponent<Animator>().GetBool("TriggerIdle"));
            cannon.SendMessage("OnScriptStateEnter", 1); // the animator's idle state notifies the turret

            Object.Destroy(generator.gameObject);
            EngineLoop.RunFrames(2);
            Assert.Empty(PowerGeneratorManager.Get().AllPowerGenerators);
            Assert.False(cannon.HasPower());
            Assert.NotNull(cannon.ActionCentral.GetActiveAction<TurretNoPowerAction>());
            Assert.True(cannon.GetComponent<Animator>().GetBool("TriggerNoPower"));
        }

        // A8: a mud trap spawned from its data takes its cell as a trap and registers, the cell then holding it.
        [Fact]
        public void MudTrapOccupiesItsCell()
        {
            TrapMudDataHandler mud = Data().TrapMudDataHandler;
            Set(mud, "_SpawnPrefab", Prefab("mud", typeof(TrapMud)));
            var grid = Scene(4, 3);

            var trap = TrapManager.SpawnTrap(mud, grid.Cells[1, 2].GetWorldPos(), Quaternion.identity, 1);
            // Several frames let the trap start up and register before it is checked.
            EngineLoop.RunFrames(3);
            Assert.True(grid.Cells[1, 2].HasTrap());
            Assert.Contains(trap, TrapManager.Get().AllTraps);
            Assert.IsType<TrapMudDataHandler.TrapMudProperties>(trap.CachedTrapProperties);
        }

        // A17: the energy overlay marks every cell a generator powers (and follows it when placed); the special
        // ability layer outlines the ring of cells at the given range around its origin.
        [Fact]
        public void GridOverlaysShowEnergyCellsAndRangeOutline()
        {
            var generatorData = GeneratorData();
            Data();
            Create<PowerGeneratorManager>();
            var grid = Scene(5, 5);
            var energy = grid.gameObject.AddComponent<GridVisualizationLayerEnergy>();
            // One null sprite is enough, because Shown counts renderers by their enabled flag and
            // not by their sprite.
            Set(energy, "_EnergyIndicators", new List<Sprite> { null });
            var range = grid.gameObject.AddComponent<GridVisualizationLayerSpecialAbility>();
            EngineLoop.RunFrames(1);
            energy.StartEnergyVisualizations();
            // With no generator placed, no energy cell is shown.
            Assert.Equal(0, Shown(grid, "energy_visualizations"));

            PowerGeneratorManager.SpawnPowerGenerator(generatorData, grid.Cells[0, 0].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(2);
            // The 3x3 range around corner (0, 0) is cut by the grid edges to 2x2, which gives 4
            // cells.
            Assert.Equal(4, Shown(grid, "energy_visualizations"));

            range.VisualizeSpecialAbilityRange(grid.Cells[2, 2].GetWorldPos(), 1, 1, null);
            // A ring at range 1 around (2, 2) is the 3x3 block without its centre, which gives 8
            // cells.
            Assert.Equal(8, Shown(grid, "SpecialAbilityVisualization"));
        }

        // The command-points effect prefab as the combat scene holds it: a world anchor whose HUD (points text and
        // background) plays under the HUD screen, seen by the main camera.
        internal static void CommandPointsEffect(CombatSceneController scene)
        {
            // Camera.main finds the camera by the MainCamera tag.
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            new GameObject("hud_screen", typeof(RectTransform)).AddComponent<Our.UI.HUDScreen>();
            GameObject hud = Prefab("command_points_hud", typeof(RectTransform));
            new GameObject("CommandPointsText", typeof(RectTransform), typeof(Text)).transform.SetParent(hud.transform);
            new GameObject("CommandPointsBackground", typeof(RectTransform), typeof(Image)).transform.SetParent(hud.transform);
            hud.AddComponent<CommandPointsEffectHUDComponent>();
            GameObject effect = Prefab("command_points_effect");
            var anchor = effect.AddComponent<Our.UI.HUDWorldSpaceAnchor>();
            Set(anchor, "_UIPrefab", hud);
            Set(effect.AddComponent<Our.CommandPointsEffect>(), "_HUDWorldSpaceAnchor", anchor);
            Set(scene, "_CommandPointsEffectPrefab", effect);
        }

        // A5: a trap removed in the base editor leaves the registry; its command points come back once the points
        // effect has played.
        [Fact]
        public void RemovedTrapRefundsCommandPointsThroughTheEffect()
        {
            var mineData = MineData();
            Data();
            Create<MilitaryBaseController>();
            var editor = Create<DefenseEditorController>();
            CommandPointsEffect(editor);
            var grid = Scene(5, 3);
            var trap = TrapManager.SpawnTrap(mineData, grid.Cells[1, 1].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(2);
            // One mine at 3 points leaves 10 - 3 = 7.
            Assert.Equal(7f, editor.CurrentCommandPoints);

            trap.DestroyTrapImmediate();
            EngineLoop.RunFrames(1);
            Assert.Empty(TrapManager.Get().AllTraps);
            Assert.True(Our.CommandPointsEffect.IsAnyEffectInProgress);
            // RunUntil gives the effect at most 120 frames and reports whether it finished in
            // time.
            Assert.True(EngineLoop.RunUntil(() => !Our.CommandPointsEffect.IsAnyEffectInProgress, 120));
            // The mine's 3 points come back only once the effect has ended: 7 + 3 = 10.
            Assert.Equal(10f, editor.CurrentCommandPoints);
        }

        // C34: a generator connects to the turret it powers by a power line; shot down in battle it grants its
        // command points on top of those replenished meanwhile, and the turret still powered enough by the other generator stands.
        [Fact]
        public void DestroyedGeneratorGrantsPointsAndTurretKeepsOtherPower()
        {
            var cannonData = CannonData();
            var generatorData = GeneratorData();
            GameObject line = Prefab("power_line");
            line.AddComponent<MeshFilter>();
            line.AddComponent<PowerLine>();
            // The power line is set on the generator prefab before any generator spawns, so both
            // spawned generators carry it.
            Set(generatorData.SpawnPrefab.GetComponent<PowerGeneratorBase>(), "_PowerLinePrefab", line);
            Data();
            Create<TurretManager>();
            Create<PowerGeneratorManager>();
            var grid = Scene(5, 3);
            CommandPointsEffect(CombatSceneController.Get());
            var cannon = TurretManager.SpawnTurret(cannonData, grid.Cells[2, 1].GetWorldPos(), Quaternion.identity, 1);
            var left = PowerGeneratorManager.SpawnPowerGenerator(generatorData, grid.Cells[1, 1].GetWorldPos(), Quaternion.identity, 1);
            var right = PowerGeneratorManager.SpawnPowerGenerator(generatorData, grid.Cells[3, 1].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(2);
            Assert.True(PowerGeneratorManager.Get().IsConnected(cannon));
            var scene = CombatSceneController.Get();
            // The time of spending is recorded, so the points replenished since then can be added
            // to the expected value.
            float spentAt = Time.time;
            scene.DecreaseCommandPoints(5);

            left.TakeDamage(1000f);
            EngineLoop.RunUntil(() => !Our.CommandPointsEffect.IsAnyEffectInProgress, 120);
            // 5 points are spent and the downed generator grants 1, which leaves the maximum minus
            // 4. To that is added the replenish rate times the seconds since spentAt, compared
            // within 0.01.
            Assert.Equal(scene.MaximumCommandPoints - 4 + scene.CommandPointsReplenishRate * (Time.time - spentAt), scene.CurrentCommandPoints, 0.01);
            // Only the right generator still powers the cannon.
            Assert.Equal(new List<PowerGeneratorBase> { right }, PowerGeneratorManager.Get().FindPowerGenerators(cannon));
            Assert.True(cannon.IsAlive());
        }

        internal static int Shown(Our.Grid grid, string layer)
        {
            int shown = 0;
            // Includes renderers on inactive children, so hidden cells are searched too; only
            // enabled renderers are counted.
            foreach (SpriteRenderer sprite in grid.transform.Find(layer).GetComponentsInChildren<SpriteRenderer>(true))
            {
                shown += sprite.enabled ? 1 : 0;
            }
            return shown;
        }
    }
}
