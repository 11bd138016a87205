using System.Reflection;
using Newtonsoft.Json;
using Our;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BattleTests : EngineTest
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        internal static void Set(object target, string field, object value)
        {
            for (var t = target as System.Type ?? target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Any | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target is System.Type ? null : target, value); return; }
            }
            throw new System.MissingFieldException(field);
        }

        internal static T Data<T>(GameData data, string field, string json = "{}") where T : ScriptableObject
        {
            var handler = ScriptableObject.CreateInstance<T>();
            JsonConvert.PopulateObject(json, handler);
            Set(data, field, handler);
            return handler;
        }

        // A small battle: a 6x4 grid of unit cells in a combat scene, the managers units register with, and game data
        // holding one rifleman level (100 health, 10 damage at 1..3 cells, armor 2, double damage while moving).
        internal static Our.Grid Battle()
        {
            var data = ScriptableObject.CreateInstance<GameData>();
            Set(typeof(GameDataBase), "_Instance", data);
            Set(Data<RiflemanBuildingDataHandler>(data, "_RiflemanBuildingDataHandler"), "_BuildingLevel", 1);
            Data<HospitalBuildingDataHandler>(data, "_HospitalDataHandler");
            Data<ArsenalBuildingDataHandler>(data, "_ArsenalBuildingDataHandler");
            var rifleman = Data<RiflemanDataHandler>(data, "_RiflemanDataHandler",
                "{ '_SoldierLevelData': [ { '_SoldierCapacity': 5, '_SoldierHealth': 100, '_SoldierDamage': 10, '_CommandPointsCost': 3 } ]," +
                "  '_SoldierBaseProperties': { '_Armor': 2, '_DamageTakenWhileMoving': 2.0, '_DamageOverDistance': { '_MinRange': 1, '_List': [1.0, 1.0, 0.5] } } }");
            typeof(SoldierDataHandlerBase).GetMethod("UpdateLevelBasedValues", Any).Invoke(rifleman, null);

            // The offline save wakes as the scene's would (presetting its instance made its Awake destroy it as a duplicate).
            if (Quanolix.Utility.App.Get() == null) Create<Quanolix.Utility.App>();
            Create<GameSaveController>();

            var scene = new GameObject("combat");
            scene.AddComponent<ActionCentral>();
            scene.AddComponent<CombatSceneController>();
            scene.AddComponent<CombatSceneDelegates>();
            scene.AddComponent<SoldierManager>();
            scene.AddComponent<CoverManager>();
            scene.AddComponent<ObjectiveManager>();
            scene.AddComponent<GameplayEventLogger>();
            scene.AddComponent<MissionController>();

            var go = new GameObject("grid");
            go.SetActive(false);
            var grid = go.AddComponent<Our.Grid>();
            grid.CellInfo = new Our.Grid.CellDefinition { CellWorldSizeX = 1f, CellWorldSizeZ = 1f };
            grid.GridSizeX = 6;
            grid.GridSizeY = 4;
            grid.ProgressiveGrid = false;
            grid.VisualizeGrid = true;
            go.SetActive(true);
            return grid;
        }

        // A rifleman the way its prefab holds it, spawned through the soldier manager at cell (x, y).
        internal static Soldier Spawn(Team team, int x, int y)
        {
            var prefab = new GameObject("rifleman");
            prefab.SetActive(false);
            prefab.AddComponent<Animator>();
            prefab.AddComponent<ActionCentral>();
            prefab.AddComponent<AudioHandler>();
            prefab.AddComponent<SoldierBody>();
            prefab.AddComponent<RiflemanBrain>();
            var soldier = prefab.AddComponent<Soldier>();
            new GameObject("hand").transform.SetParent(prefab.transform);
            soldier.WeaponHolderObjectName = "hand";
            soldier.WeaponPrefab = new GameObject("rifle");
            soldier.WeaponPrefab.AddComponent<WeaponGun>();
            soldier.WeaponPrefab.SetActive(false);
            Set(soldier, "_SoldierData", GameData.Get().RiflemanDataHandler);

            Soldier spawned = SoldierManager.Get().SpawnSoldier(prefab, new Vector3(-x, 0f, y), Quaternion.identity, team);
            spawned.gameObject.SetActive(true);
            EngineLoop.Step();
            return spawned;
        }

        // B13: damage is cut by the soldier's armor; at zero health the soldier dies
        // once, counts as killed and as one more injured soldier of its type.
        [Fact]
        public void SoldierDamageFollowsArmorAndDeathCountsOnce()
        {
            Battle();
            Soldier soldier = Spawn(Team.Enemy, 2, 1);
            Assert.Equal(100f, soldier.Health.Value);

            Assert.Equal(8f, soldier.TakeDamage(10f), 3);
            Assert.Equal(92f, soldier.Health.Value, 3);

            soldier.TakeDamage(200f);
            Assert.True(soldier.IsDead());
            soldier.TakeDamage(200f);
            Assert.Equal(1, CombatSceneController.Get()._SoldiersKilled);
            Assert.Equal(1, GameData.Get().RiflemanDataHandler.InjuredSoldiers);
        }

        // D6: weapon fire deals the attacker's damage over the grid distance, cut by the target's armor; out of range, none.
        [Fact]
        public void WeaponFireFollowsDistanceAndRange()
        {
            Battle();
            Soldier shooter = Spawn(Team.Friendly, 0, 1);
            Soldier near = Spawn(Team.Enemy, 3, 1);
            Soldier far = Spawn(Team.Enemy, 5, 1);

            near.ActionCentral.DoAction(DamageAction.WeaponFire(shooter, near, shooter.GetDamageOverDistance(near), DamageAction.EDoDamage.WhenActivated));
            Assert.Equal(96f, near.Health.Value, 3);

            DamageAction.WeaponFire(shooter, far).DoDamage();
            Assert.Equal(100f, far.Health.Value, 3);
        }

        // D7: an explosion hurts the soldiers in its grid radius, less the further off centre; none beyond it.
        [Fact]
        public void ExplosionFallsOffOverItsRadius()
        {
            Battle();
            Soldier centre = Spawn(Team.Enemy, 2, 1);
            Soldier next = Spawn(Team.Enemy, 3, 1);
            Soldier away = Spawn(Team.Enemy, 5, 1);

            foreach (DamageAction hit in DamageAction.Explosion(centre, centre.transform.position, 1, 50f, ExplosionFalloffType.Linear, true))
                hit.GetTarget().GetComponent<ActionCentral>().DoAction(hit);

            Assert.Equal(60f, centre.Health.Value, 3);
            Assert.Equal(80f, next.Health.Value, 3);
            Assert.Equal(100f, away.Health.Value, 3);
        }

        // D8: a deployed soldier takes the commander's priority target when its weapon reaches it over the grid, else none.
        [Fact]
        public void SoldierTakesPriorityTargetInItsRange()
        {
            Battle();
            Soldier shooter = Spawn(Team.Friendly, 0, 1);
            Soldier near = Spawn(Team.Enemy, 2, 1);
            Soldier far = Spawn(Team.Enemy, 5, 1);
            EngineLoop.Step();

            TargetSelector.PriorityTarget = far;
            Assert.Null(TargetSelector.FindTarget(shooter));

            TargetSelector.PriorityTarget = near;
            TargetSelector.TargetInfo target = TargetSelector.FindTarget(shooter);
            Assert.Same(near, target._Target);
            Assert.Equal(2, target._Distance);
            TargetSelector.PriorityTarget = null;
        }
    }
}
