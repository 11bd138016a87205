using System.Reflection;
using Newtonsoft.Json;
using Our;
using Quanolix.Utility;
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

        // A small battle: a 6x4 grid of unit cells in a combat scene, the managers units register with, and the shipped game data
        // with the rifleman, medic and 1x1 cover built at level 1 (rifleman: 100 health, 10 damage at 1..3 cells, armor 2,
        // double damage while moving).
        internal static Our.Grid Battle()
        {
            var data = (GameData)GameDataBase.Get();
            foreach (BuildingDataHandlerBase building in new BuildingDataHandlerBase[] { data.RiflemanBuildingDataHandler, data.MedicBuildingDataHandler, data.Cover1x1BuildingDataHandler })
                PlayerPrefs.SetString(building.BuildingLevelSaveKey, "1");
            // The offline save wakes as the scene's would and initialises the game data from the save.
            if (Quanolix.Utility.App.Get() == null) Create<Quanolix.Utility.App>();
            Create<GameSaveController>();

            // What the boot kept with DontDestroyOnLoad: the app, its cloud front, the ads and the cloud game controller.
            var boot = new GameObject("boot", typeof(ThreadingHelper));
            boot.AddComponent<App>();
            boot.AddComponent<Cloud>();
            boot.AddComponent<AdsManager>();
            boot.AddComponent<CloudGameController>();

            var scene = new GameObject("combat");
            scene.AddComponent<ActionCentral>();
            scene.AddComponent<CombatSceneController>();
            scene.AddComponent<CombatSceneDelegates>();
            scene.AddComponent<SoldierManager>();
            scene.AddComponent<CoverManager>();
            scene.AddComponent<ObjectiveManager>();
            scene.AddComponent<GameplayEventLogger>();
            scene.AddComponent<MissionController>();
            scene.AddComponent<EffectsManager>();
            new GameObject("debug").AddComponent<DebugManager>();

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

        // The soldier's animator controller as its asset holds it: a state per AnimBehaviour, left by the triggers the
        // behaviours set (stun, flying, death and mission end from any state); the fire and ability clips send their events.
        internal static RuntimeAnimatorController SoldierController()
        {
            var c = new RuntimeAnimatorController();
            var fire = new AnimationClip { length = 0.3f };
            fire.AddEvent(new AnimationEvent { functionName = "AnimEventShoot", time = 0.1f });
            var cover = ScriptableObject.CreateInstance<AnimBehaviourIdle>();
            Set(cover, "_CoverIdle", true);
            c.AddState("Idle", null, "", 0, ScriptableObject.CreateInstance<AnimBehaviourIdle>());
            c.AddState("Cover", null, "", 0, cover);
            c.AddState("Move", new AnimationClip { wrapMode = WrapMode.Loop }, "", 0, ScriptableObject.CreateInstance<AnimBehaviourMove>());
            c.AddState("Jump", new AnimationClip { length = 0.5f }, "", 0, ScriptableObject.CreateInstance<AnimBehaviourJump>());
            c.AddState("Shoot", null, "", 0, ScriptableObject.CreateInstance<AnimBehaviourShoot>());
            c.AddState("Fire", fire, "", 0, ScriptableObject.CreateInstance<AnimBehaviourFire>());
            c.AddState("Heal", null, "", 0, ScriptableObject.CreateInstance<AnimBehaviourHeal>());
            var ability = new AnimationClip { length = 0.5f };
            ability.AddEvent(new AnimationEvent { functionName = "AnimEventSpecialAbility", time = 0.2f });
            c.AddState("Ability", ability, "", 0, ScriptableObject.CreateInstance<AnimBehaviourAbility>());
            c.AddState("Stun", null, "", 0, ScriptableObject.CreateInstance<AnimBehaviourStun>());
            c.AddState("FlyingIdle", null, "", 0, ScriptableObject.CreateInstance<AnimBehaviourFlyingIdle>());
            c.AddState("DeathNormal", null, "", 0, ScriptableObject.CreateInstance<AnimBehaviourDeath>());
            c.AddState("DeathCover", null, "", 0, ScriptableObject.CreateInstance<AnimBehaviourDeath>());
            c.AddState("Win", null, "", 0, ScriptableObject.CreateInstance<AnimBehaviourBase>());
            c.AddState("Lose", null, "", 0, ScriptableObject.CreateInstance<AnimBehaviourBase>());
            foreach (string t in new[] { "Idle>Move:TriggerMove", "Idle>Shoot:TriggerShoot", "Idle>Heal:TriggerHealing", "Idle>Cover:TriggerCover",
                "Idle>Ability:TriggerAbility", "Cover>Idle:TriggerIdle", "Cover>Move:TriggerMove", "Cover>Shoot:TriggerShoot",
                "Cover>Heal:TriggerHealing", "Cover>Ability:TriggerAbility", "Move>Idle:TriggerIdle", "Move>Cover:TriggerCover",
                "Move>Jump:TriggerJump", "Jump>Move:", "Shoot>Fire:TriggerFire", "Shoot>Idle:TriggerIdle", "Shoot>Move:TriggerMove",
                "Shoot>Ability:TriggerAbility", "Fire>Idle:", "Fire>Idle:TriggerFireStop", "Heal>Idle:TriggerFinishHealing",
                "Ability>Idle:", "Ability>Idle:TriggerFireStop", "Shoot>Ability:TriggerSuppress", "Shoot>Ability:TriggerTaunt", "Stun>Idle:TriggerIdle", "Stun>Cover:TriggerCover", "FlyingIdle>Idle:TriggerIdle",
                ">Stun:TriggerStun", ">FlyingIdle:TriggerFlyingIdle", ">DeathNormal:TriggerDeathNormal", ">DeathCover:TriggerDeathCover",
                ">Win:TriggerWin", ">Lose:TriggerLose" })
            {
                string[] p = t.Split('>', ':');
                c.AddTransition(p[0] == "" ? null : p[0], p[1], p[2] == "" ? null : p[2]);
            }
            c.AddParameter("IdleAnim", AnimatorControllerParameterType.Int);
            c.AddParameter("DamageAnim", AnimatorControllerParameterType.Int);
            c.AddParameter("FloatMoveBlend", AnimatorControllerParameterType.Float);
            c.AddParameter("FloatMudBlend", AnimatorControllerParameterType.Float);
            return c;
        }

        // A rifleman (or another soldier) the way its prefab holds it, spawned through the soldier manager at cell (x, y).
        internal static Soldier Spawn(Team team, int x, int y)
        {
            return Spawn<RiflemanBrain>(team, x, y, GameData.Get().RiflemanDataHandler);
        }

        internal static Soldier Spawn<TBrain>(Team team, int x, int y, SoldierDataHandlerBase data, SpecialAbilityBase ability = null) where TBrain : SoldierBrain
        {
            Soldier spawned = SoldierManager.Get().SpawnSoldier(Prefab<TBrain>(data, ability), new Vector3(-x, 0f, y), Quaternion.identity, team);
            spawned.gameObject.SetActive(true);
            EngineLoop.Step();
            return spawned;
        }

        internal static GameObject Prefab<TBrain>(SoldierDataHandlerBase data, SpecialAbilityBase ability = null) where TBrain : SoldierBrain
        {
            var prefab = new GameObject(data.GameDataTypeID);
            prefab.SetActive(false);
            prefab.AddComponent<Animator>().runtimeAnimatorController = SoldierController();
            prefab.AddComponent<ActionCentral>();
            prefab.AddComponent<AudioHandler>();
            prefab.AddComponent<SoldierBody>();
            prefab.AddComponent<TBrain>();
            var soldier = prefab.AddComponent<Soldier>();
            new GameObject("hand").transform.SetParent(prefab.transform);
            soldier.WeaponHolderObjectName = "hand";
            soldier.WeaponPrefab = new GameObject("rifle");
            var gun = soldier.WeaponPrefab.AddComponent<WeaponGun>();
            new GameObject("muzzle").transform.SetParent(soldier.WeaponPrefab.transform);
            gun._MuzzleShotObjectHolderName = "muzzle";
            gun._MuzzleShotEffectPrefab = new GameObject("muzzle_flash");
            gun._MuzzleShotEffectPrefab.AddComponent<ParticleSystem>();
            gun._MuzzleEffectTrailProperties = new EffectsManager.TrailEffectProperties { _Material = new Material((Shader)null) };
            soldier.WeaponPrefab.SetActive(false);
            Set(soldier, "_SoldierData", data);
            if (ability != null) Set(prefab.AddComponent<SoldierSpecialAbilityHandler>(), "_SpecialAbility", ability);
            return prefab;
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

        // A 1x1 cover the way its prefab holds it, with a cover point for each team, spawned and placed on cell (x, y).
        internal static Cover PlaceCover(int x, int y)
        {
            var prefab = new GameObject("cover");
            prefab.SetActive(false);
            prefab.AddComponent<DamageHandlerComponent>();
            var cover = prefab.AddComponent<Cover>();
            Set(cover, "_CoverDataID", "Cover1x1");
            cover.GridSizeX = cover.GridSizeY = 1;
            foreach (float side in new[] { 1f, -1f })
            {
                var point = new GameObject("point").AddComponent<CoverPoint>();
                point.transform.SetParent(prefab.transform);
                point.transform.localPosition = new Vector3(side, 0f, 0f);
                point.transform.rotation = Quaternion.LookRotation(new Vector3(0f, 0f, -side));
            }
            Cover spawned = CoverManager.Get().SpawnCover(prefab, new Vector3(-x, 0f, y), Quaternion.identity);
            spawned.gameObject.SetActive(true);
            GridUtils.PlaceCover(spawned, spawned.transform.position);
            EngineLoop.Step();
            return spawned;
        }

        internal static bool InState(Soldier soldier, string state)
        {
            return soldier.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
        }

        // B16, C22, D9: ordered to a cell one frame after it spawned (the order is carried out in the frame it leaves its spawn
        // state), the soldier walks the grid path there (animator in Move), then stands idle on it.
        [Fact]
        public void SoldierWalksTheGridPathToItsCell()
        {
            Our.Grid grid = Battle();
            Soldier soldier = Spawn(Team.Friendly, 0, 1);
            soldier.Body.Brain.Impulses.MoveTo(grid.GetCell(3, 2));
            EngineLoop.RunFrames(10);
            Assert.True(InState(soldier, "Move"));

            Assert.True(EngineLoop.RunUntil(() => InState(soldier, "Idle"), 600));
            Assert.Equal(new Vector3(-3f, 0f, 2f), soldier.transform.position);
            Assert.Same(grid.GetCell(3, 2), soldier.CurrentGridCell);
        }

        // B14, C20, D11: with a target in range the rifleman aims, and its fire animation's event shoots it once.
        [Fact]
        public void RiflemanShootsItsTargetOnTheFireEvent()
        {
            Battle();
            Soldier shooter = Spawn(Team.Friendly, 0, 1);
            Soldier target = Spawn(Team.Enemy, 2, 1);
            TargetSelector.PriorityTarget = target;

            Assert.True(EngineLoop.RunUntil(() => InState(shooter, "Fire"), 600));
            Assert.True(EngineLoop.RunUntil(() => InState(shooter, "Idle"), 60));
            TargetSelector.PriorityTarget = null;
            Assert.Equal(92f, target.Health.Value, 3);
        }

        // A13, D12: a stun takes the animator to Stun and holds the soldier's fire; released, it returns to Idle.
        [Fact]
        public void StunHoldsTheSoldierUntilReleased()
        {
            Battle();
            Soldier soldier = Spawn(Team.Friendly, 0, 1);
            Soldier target = Spawn(Team.Enemy, 2, 1);
            TargetSelector.PriorityTarget = target;
            soldier.Body.Brain.Impulses.Stun(true, target);
            EngineLoop.RunFrames(300);
            Assert.True(InState(soldier, "Stun"));
            Assert.Equal(100f, target.Health.Value, 3);

            soldier.Body.Brain.Impulses.Stun(false, target);
            Assert.True(EngineLoop.RunUntil(() => InState(soldier, "Idle"), 10));
            TargetSelector.PriorityTarget = null;
        }

        // C41: a dead soldier plays its death animation; when it ends, the body is removed after the wait time.
        [Fact]
        public void DeadSoldierIsRemovedAfterItsDeathAnimation()
        {
            Battle();
            Soldier soldier = Spawn(Team.Enemy, 2, 1);
            soldier.TakeDamage(500f);
            EngineLoop.RunFrames(5);
            Assert.True(InState(soldier, "DeathNormal"));

            Assert.True(EngineLoop.RunUntil(() => soldier == null, 60 * 7));
        }

        // A10, B15, C21: a medic finds the wounded ally in its range and heals it every tick until it is whole.
        [Fact]
        public void MedicHealsTheWoundedAllyInRange()
        {
            Battle();
            Soldier medic = Spawn<MedicBrain>(Team.Friendly, 0, 1, GameData.Get().MedicDataHandler);
            Soldier wounded = Spawn(Team.Friendly, 1, 1);
            wounded.TakeDamage(25f);
            Assert.Equal(80f, wounded.Health.Value, 3);

            Assert.True(EngineLoop.RunUntil(() => InState(medic, "Heal"), 600));
            Assert.True(EngineLoop.RunUntil(() => wounded.Health.Value >= 100f, 600));
            Assert.True(EngineLoop.RunUntil(() => InState(medic, "Idle"), 600));
        }

        // A11: a knock-back pushes the soldier cell by cell toward its own side and stops before an occupied cell.
        [Fact]
        public void KnockBackStopsBeforeAnOccupiedCell()
        {
            Our.Grid grid = Battle();
            Soldier soldier = Spawn(Team.Enemy, 4, 1);
            Spawn(Team.Enemy, 1, 1);
            EngineLoop.RunFrames(5);

            soldier.ActionCentral.DoAction(SoldierKnockbackAction.Create(soldier, 3));
            EngineLoop.RunFrames(120);
            Assert.Same(grid.GetCell(2, 1), soldier.LockedGridCell);
            Assert.Equal(-2f, soldier.transform.position.x, 3);
        }

        // D10: speed modifiers of different kinds multiply; each ends after its own time, then the soldier is back to full speed.
        [Fact]
        public void TimedSpeedModifiersStack()
        {
            Battle();
            Soldier soldier = Spawn(Team.Enemy, 4, 1);
            var trap = new GameObject("trap").AddComponent<AudioHandler>();
            soldier.ActionCentral.DoAction(SoldierOverrideMovementSpeedAction.Create(soldier, soldier.ActionCentral, 1f, 0.5f, SoldierOverrideMovementSpeedAction.MovementOverrideType.Default));
            soldier.ActionCentral.DoAction(SoldierOverrideMovementSpeedAction.Create(trap, soldier.ActionCentral, 2f, 0.6f, SoldierOverrideMovementSpeedAction.MovementOverrideType.Mud));
            EngineLoop.RunFrames(30);
            Assert.Equal(0.3f, soldier.SpeedModificator, 3);
            EngineLoop.RunFrames(45);
            Assert.Equal(0.6f, soldier.SpeedModificator, 3);
            EngineLoop.RunFrames(75);
            Assert.Equal(1f, soldier.SpeedModificator, 3);
        }

        // B18, C11: ordered into cover, the soldier takes the closest free cover point of its team (jumping the cover on the way)
        // and settles into the cover idle.
        [Fact]
        public void SoldierTakesTheFreeCoverPointOfItsTeam()
        {
            Battle();
            Cover cover = PlaceCover(3, 1);
            Soldier soldier = Spawn(Team.Friendly, 0, 1);
            EngineLoop.RunFrames(5);
            CoverPoint point = CoverManager.Get().FindCover(soldier);
            Assert.Equal(Team.Friendly, point.Team);

            soldier.Body.Brain.Impulses.MoveToCover();
            Assert.True(EngineLoop.RunUntil(() => InState(soldier, "Cover"), 600));
            Assert.Same(soldier, point.Occupier);
            Assert.Same(cover, soldier.GetCurrentCover());
            Assert.False(point.Occupy(Spawn(Team.Friendly, 5, 2)));
        }

        // C10: a cover loses health to damage, is repaired up to its maximum, and at zero health it is destroyed and unregistered.
        [Fact]
        public void CoverIsRepairedAndDestroyed()
        {
            Battle();
            Cover cover = PlaceCover(3, 1);
            cover.TakeDamage(30f);
            cover.AddHealth(10f);
            Assert.Equal(30f, cover.Health, 3);
            cover.AddHealth(100f);
            Assert.Equal(50f, cover.Health, 3);

            cover.TakeDamage(60f);
            EngineLoop.Step();
            Assert.True(cover == null);
            Assert.Empty(CoverManager.Get().AllCovers);
        }

        // B17, C23, C19: an enemy spawns at its team's spawn point off the grid, its brain's state machine walks it in to the free
        // enemy cover point ahead of the friendly front, and it is then found by range queries.
        [Fact]
        public void EnemySpawnsAndAdvancesToCover()
        {
            Battle();
            Cover cover = PlaceCover(3, 1);
            Soldier friendly = Spawn(Team.Friendly, 0, 1);
            var point = new GameObject("enemy spawn") { tag = "Respawn" };
            point.AddComponent<SpawnPoint>().team = Team.Enemy;
            point.transform.position = new Vector3(-8f, 0f, 1f);
            new GameObject("spawns").AddComponent<SpawnPointManager>();
            EngineLoop.Step();

            Soldier enemy = SoldierManager.Get().SpawnSoldier(Prefab<RiflemanBrain>(GameData.Get().RiflemanDataHandler), Team.Enemy);
            enemy.gameObject.SetActive(true);
            Assert.Equal(-8f, enemy.transform.position.x, 3);
            Assert.True(EngineLoop.RunUntil(() => InState(enemy, "Cover"), 600));
            Assert.Same(cover, enemy.GetCurrentCover());
            Assert.Equal(Team.Enemy, enemy.CurrentCoverPoint.Team);

            Assert.Equal(new[] { enemy }, SoldierManager.Get().GetSoldiersInGridRange(Team.Enemy, friendly.transform.position, 3, 1));
            Assert.Equal(new[] { friendly }, SoldierManager.Get().GetSoldiersInRange(friendly.transform.position, 1.5f));
        }
    }
}
