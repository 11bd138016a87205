using System.Collections.Generic;
using System.Reflection;
using Our;
using Quanolix.Utility;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EmplacementTests : EngineTest
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static void Set(object target, string field, object value)
        {
            System.Type type = target.GetType();
            FieldInfo info = null;
            while (info == null && type != null) { info = type.GetField(field, Any); type = type.BaseType; }
            info.SetValue(target, value);
        }

        // Game data holding the handlers the emplacements read, made current and initialised by the save controller.
        static GameData Data(params GameDataHandlerBase[] handlers)
        {
            var data = ScriptableObject.CreateInstance<GameData>();
            Set(data, "_WorkshopBuildingDataHandler", ScriptableObject.CreateInstance<WorkshopBuildingDataHandler>());
            var headquarters = ScriptableObject.CreateInstance<HeadquartersBuildingDataHandler>();
            headquarters._BuildingLevelData.Add(new HeadquartersBuildingDataHandler.BuildingLevelData { _CommandPoints = 10 });
            Set(data, "_HeadquartersBuildingDataHandler", headquarters);
            foreach (GameDataHandlerBase handler in handlers)
            {
                Set(data, "_" + handler.GetType().Name, handler);
            }
            typeof(GameDataBase).GetField("_Instance", Any).SetValue(null, data);
            typeof(GameData).GetMethod("InitSelf", Any).Invoke(data, null);
            Set(data, "_PlayerDataHandler", ScriptableObject.CreateInstance<PlayerDataHandler>()); // its defaults, left uninitialised
            Create<App>();
            Create<GameSaveController>();
            return data;
        }

        // A prefab: an object under an inactive holder, so it stays out of the scene until instantiated.
        static GameObject Prefab(string name)
        {
            var holder = new GameObject("prefabs");
            holder.SetActive(false);
            var go = new GameObject(name);
            go.transform.SetParent(holder.transform);
            return go;
        }

        static TrapMineDataHandler MineData(int commandPoints)
        {
            var mine = ScriptableObject.CreateInstance<TrapMineDataHandler>();
            var level = new TrapMineDataHandler.TrapMineLevelData { _Damage = 40, _ExplosionDelaySeconds = 0.2f };
            level._CommandPointsCost = commandPoints;
            Set(mine, "_TrapLevelData", new List<TrapMineDataHandler.TrapMineLevelData> { level });
            GameObject prefab = Prefab("mine");
            prefab.AddComponent<TrapMine>();
            var visual = new GameObject("SpriteVisualLevel");
            visual.transform.SetParent(prefab.transform);
            visual.AddComponent<SpriteVisualLevel>();
            visual.AddComponent<SpriteRenderer>();
            Set(mine, "_SpawnPrefab", prefab);
            Set(mine, "_LevelIcons", new LevelSprites());
            Set(mine, "_LevelBigImages", new LevelSprites());
            return mine;
        }

        // The managers and scene objects of a combat scene, with its battle grid.
        static Our.Grid Scene(int sizeX, int sizeY)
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
            var mineData = MineData(3);
            Data(mineData);
            var grid = Scene(5, 3);
            var listener = new TrapListener();
            TrapManager.Get().AddListener(listener);

            var mine = (TrapMine)TrapManager.SpawnTrap(mineData, grid.Cells[2, 1].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(2);
            Assert.True(grid.Cells[2, 1].HasTrap());
            Assert.Contains(mine, TrapManager.Get().AllTraps);
            Assert.Equal(3, mine.CachedTrapProperties._CommandPointsCost);

            mine.TakeDamage(1000f);
            EngineLoop.RunFrames(2);
            Assert.True(mine == null);
            Assert.True(grid.Cells[2, 1].IsEmpty());
            Assert.Empty(TrapManager.Get().AllTraps);
            Assert.Equal(new[] { "added", "removed" }, listener.Events.GetRange(0, 2));
        }

        // C36: in the defense editor each emplacement placed takes its command points from the headquarters'
        // budget; one past the budget leaves none rather than going below zero.
        [Fact]
        public void DefenseEditorSpendsCommandPointsPerEmplacement()
        {
            var mineData = MineData(4);
            Data(mineData);
            Create<MilitaryBaseController>();
            Create<DefenseEditorController>();
            var grid = Scene(5, 3);
            EngineLoop.RunFrames(1);
            var editor = DefenseEditorController.Get();
            Assert.Equal(10f, editor.CurrentCommandPoints);

            TrapManager.SpawnTrap(mineData, grid.Cells[0, 0].GetWorldPos(), Quaternion.identity, 1);
            TrapManager.SpawnTrap(mineData, grid.Cells[1, 0].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(1);
            Assert.Equal(2f, editor.CurrentCommandPoints);

            TrapManager.SpawnTrap(mineData, grid.Cells[2, 0].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(1);
            Assert.Equal(0f, editor.CurrentCommandPoints);
        }

        // A26: the layout on the grid is saved by data id and cell, cleared, and loaded back onto the same cell;
        // an emplacement saved inside the safe zone at the front is not spawned.
        [Fact]
        public void DefenseLayoutSavesAndLoadsBack()
        {
            var mineData = MineData(1);
            Data(mineData);
            var grid = Scene(8, 3);
            grid.gameObject.AddComponent<DefenseGrid>();
            TrapManager.SpawnTrap(mineData, grid.Cells[2, 1].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(1);

            string saved;
            Assert.True(DefenseGrid.SavePlayerDefenses(out saved));
            Assert.Equal("TrapMine 2 1 ", saved);
            DefenseGrid.ClearGridEmplacements();
            EngineLoop.RunFrames(1);
            Assert.True(grid.Cells[2, 1].IsEmpty());

            Assert.True(DefenseGrid.LoadPlayerDefenses());
            EngineLoop.RunFrames(1);
            Assert.True(grid.Cells[2, 1].HasTrap());

            Assert.True(DefenseGrid.LoadDefenses("TrapMine 6 0 "));
            EngineLoop.RunFrames(1);
            Assert.Empty(TrapManager.Get().AllTraps);
        }
    }
}
