using System.Reflection;
using Our;
using UnityEngine;
using Xunit;
using static Game.Tests.EmplacementTests;

namespace Game.Tests
{
    public class TurretTests : EngineTest
    {
        // A child of the turret prefab, as the fields naming its parts point at: a raised muzzle aiming up at 60°.
        static Transform Part(TurretBase turret, string field, Transform parent = null)
        {
            var part = new GameObject(field).transform;
            // Parent first; the local position and rotation set next override wherever the part
            // landed.
            part.SetParent(parent != null ? parent : turret.transform);
            part.localPosition = new Vector3(0f, 1f, 0f);
            part.localRotation = Quaternion.Euler(-60f, 0f, 0f);
            // The field may be typed GameObject or Transform, and the value set by reflection has
            // to match that type.
            bool gameObject = turret.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).FieldType == typeof(GameObject);
            Set(turret, field, gameObject ? (object)part.gameObject : part);
            return part;
        }

        // Steps the spawned turret through the animator states its triggers ask for, as the states notify it,
        // until it asks for a shot; then plays the shot state.
        static void ToShot(TurretBase turret)
        {
            var animator = turret.GetComponent<Animator>();
            Assert.True(EngineLoop.RunUntil(() => animator.GetBool("TriggerIdle"), 10));
            turret.SendMessage("OnScriptStateEnter", 1);
            Assert.True(EngineLoop.RunUntil(() => animator.GetBool("TriggerCombat"), 600));
            turret.SendMessage("OnScriptStateEnter", 2);
            Assert.True(EngineLoop.RunUntil(() => animator.GetBool("TriggerShoot"), 600));
            turret.SendMessage("OnScriptStateEnter", 3);
        }

        // A cannon's data; its muzzle at the barrel's end, clear of the cannon's own cell, fires its shell prefab.
        static TurretCannonDataHandler CannonData()
        {
            var data = TurretData<TurretCannonDataHandler>(typeof(TurretCannon));
            var prefab = data.SpawnPrefab.GetComponent<TurretCannon>();
            Transform muzzle = Part(prefab, "_MuzzleObject");
            muzzle.localPosition = new Vector3(0f, 1f, 0.6f);
            muzzle.localRotation = Quaternion.identity;
            Set(prefab, "_ShellPrefab", Prefab("shell", typeof(WeaponCannonShell)).GetComponent<WeaponCannonShell>());
            return data;
        }

        // D2: the cannon finds the first soldier in front along its row and fires a shell that hits it.
        [Fact]
        public void CannonShellHitsTheSoldierInFront()
        {
            var data = CannonData();
            var grid = Battle(data);
            // Further along the row than the soldier at 4, so a shot that stops at the first
            // soldier leaves it untouched.
            Soldier behind = BattleTests.Spawn(Team.Enemy, 0, 1);
            Soldier front = BattleTests.Spawn(Team.Enemy, 4, 1);
            Generator(grid);
            var cannon = TurretManager.SpawnTurret(data, grid.Cells[1, 1].GetWorldPos(), Quaternion.LookRotation(Vector3.left), 1);

            ToShot(cannon);
            cannon.Animator_Fire();
            Assert.True(EngineLoop.RunUntil(() => front.Health.Value < 100f, 120));
            Assert.Equal(100f, behind.Health.Value);
        }

        // A cannon does not take a soldier standing behind another emplacement in its row: it never shoots.
        [Fact]
        public void CannonRefusesTargetBehindAnEmplacement()
        {
            var data = CannonData();
            var grid = Battle(data);
            BattleTests.Spawn(Team.Enemy, 4, 1);
            Generator(grid);
            var cannon = TurretManager.SpawnTurret(data, grid.Cells[1, 1].GetWorldPos(), Quaternion.LookRotation(Vector3.left), 1);
            // A second emplacement at [3, 1] sits between the cannon at [1, 1] and the soldier at
            // [4, 1].
            TurretManager.SpawnTurret(data, grid.Cells[3, 1].GetWorldPos(), Quaternion.LookRotation(Vector3.left), 1);
            var animator = cannon.GetComponent<Animator>();
            Assert.True(EngineLoop.RunUntil(() => animator.GetBool("TriggerIdle"), 10));
            cannon.SendMessage("OnScriptStateEnter", 1);
            Assert.True(EngineLoop.RunUntil(() => animator.GetBool("TriggerCombat"), 600));
            cannon.SendMessage("OnScriptStateEnter", 2);

            EngineLoop.RunFrames(400);
            // No shoot trigger even after 400 frames in combat: the target is refused.
            Assert.False(animator.GetBool("TriggerShoot"));
        }

        // D3: the machine gun turns to its target, then each shot damages it and slows it down.
        [Fact]
        public void MachinegunTurnsAndDamagesAndSlowsItsTarget()
        {
            var data = TurretData<TurretMachinegunDataHandler>(typeof(TurretMachinegun));
            var prefab = data.SpawnPrefab.GetComponent<TurretMachinegun>();
            Part(prefab, "_MuzzleObject", Part(prefab, "_RotationRoot"));
            Set(prefab, "_TrailEffect", new EffectsManager.TrailEffectProperties { _Material = new Material((Shader)null) });
            var grid = Battle(data);
            Soldier soldier = BattleTests.Spawn(Team.Enemy, 4, 2);
            var gun = TurretManager.SpawnTurret(data, grid.Cells[1, 1].GetWorldPos(), Quaternion.identity, 1);

            ToShot(gun);
            gun.Animator_Fire();
            Assert.Equal(84f, soldier.Health.Value, 3);
            Assert.NotNull(soldier.ActionCentral.GetActiveAction<SoldierOverrideMovementSpeedAction>());
        }

        // D4: the mortar lobs its loaded shell at the target's cell; it bursts there, and the turret reloads once.
        [Fact]
        public void MortarShellBurstsOnTheTargetsCellAndReloads()
        {
            var data = TurretData<TurretMortarDataHandler>(typeof(TurretMortar));
            var prefab = data.SpawnPrefab.GetComponent<TurretMortar>();
            Part(prefab, "_ShellSpawnPoint", Part(prefab, "_RotationRoot"));
            Set(prefab, "_ShellPrefab", Prefab("shell", typeof(WeaponMortarShell)).GetComponent<WeaponMortarShell>());
            var grid = Battle(data);
            Soldier soldier = BattleTests.Spawn(Team.Enemy, 4, 1);
            var mortar = (TurretMortar)TurretManager.SpawnTurret(data, grid.Cells[1, 1].GetWorldPos(), Quaternion.identity, 1);

            ToShot(mortar);
            mortar.Animator_Fire();
            Assert.True(EngineLoop.RunUntil(() => soldier.Health.Value < 100f, 600));
            mortar.Animator_Reload();
            mortar.Animator_Reload(); // refused: already loaded
            // Includes inactive children, so a loaded shell that is hidden still counts; exactly
            // one means the second reload added nothing.
            Assert.Single(mortar.GetComponentsInChildren<WeaponMortarShell>(true));
        }

        // D5, B21: the zapper's shell shocks its target, then jumps to the soldier next to it at half the damage.
        [Fact]
        public void ZapperChainJumpsToTheNextSoldier()
        {
            var data = TurretData<TurretZapperDataHandler>(typeof(TurretZapper));
            var prefab = data.SpawnPrefab.GetComponent<TurretZapper>();
            Part(prefab, "_RotationRoot");
            Part(prefab, "_MuzzleObject");
            GameObject shell = Prefab("zapper_shell", typeof(TurretZapperShell));
            GameObject beam = Prefab("beam", typeof(MeshRenderer), typeof(TurretZapperShellVisual));
            beam.GetComponent<MeshRenderer>().material = new Material((Shader)null);
            Set(shell.GetComponent<TurretZapperShell>(), "_AttackVisualPrefab", beam);
            Set(prefab, "_ZapperShellPrefab", shell);
            var grid = Battle(data);
            var camera = new GameObject("camera", typeof(Camera));
            // Inactive, so the controller added next does not wake; it is only registered by hand
            // as the instance.
            camera.SetActive(false);
            BattleTests.Set(typeof(CombatCameraController), "_Instance", camera.AddComponent<CombatCameraController>());
            Soldier target = BattleTests.Spawn(Team.Enemy, 4, 1);
            Soldier next = BattleTests.Spawn(Team.Enemy, 5, 1);
            Generator(grid);
            var zapper = TurretManager.SpawnTurret(data, grid.Cells[1, 1].GetWorldPos(), Quaternion.identity, 1);

            ToShot(zapper);
            zapper.Animator_Fire();
            Assert.True(EngineLoop.RunUntil(() => target.Health.Value < 100f, 60));
            Assert.True(EngineLoop.RunUntil(() => next.Health.Value < 100f, 60));
            // The damage to the next soldier is half the damage to the target, within 3 decimal
            // places.
            Assert.Equal((100f - target.Health.Value) / 2f, 100f - next.Health.Value, 3);
        }

        // A9: the barricade stuns the soldiers in its range while active, lets them go after its active time, and
        // stuns again once recharged.
        [Fact]
        public void BarricadeStunsSoldiersInRangeThenRecharges()
        {
            var data = TurretData<TurretBarricadeDataHandler>(typeof(TurretBarricade));
            var grid = Battle(data);
            Soldier near = BattleTests.Spawn(Team.Enemy, 2, 1);
            Soldier far = BattleTests.Spawn(Team.Enemy, 5, 1);
            var barricade = TurretManager.SpawnTurret(data, grid.Cells[1, 1].GetWorldPos(), Quaternion.identity, 1);
            var animator = barricade.GetComponent<Animator>();
            Assert.True(EngineLoop.RunUntil(() => animator.GetBool("TriggerIdle"), 10));
            barricade.SendMessage("OnScriptStateEnter", 1);

            var brain = near.GetComponent<SoldierBrain>();
            // the soldier's animator states take its stun and idle actions up
            near.ActionCentral.AddListener((central, action) => { if (action is SoldierStunAction || action is SoldierIdleAction) action.Activate(near); });
            Assert.True(EngineLoop.RunUntil(() => brain.IsStunned, 60));
            // The soldier at 5 is outside the barricade's range.
            Assert.False(far.GetComponent<SoldierBrain>().IsStunned);
            Assert.True(animator.GetBool("TriggerCombat"));
            // Entering combat starts the active time; the stun lifts once it runs out.
            barricade.SendMessage("OnScriptStateEnter", 2);

            Assert.True(EngineLoop.RunUntil(() => !brain.IsStunned, 120));
            Assert.True(EngineLoop.RunUntil(() => animator.GetBool("TriggerIdle"), 10));
            // Back to idle after the recharge, where it stuns again.
            barricade.SendMessage("OnScriptStateEnter", 1);
            Assert.True(EngineLoop.RunUntil(() => brain.IsStunned, 120));
        }

        // The shipped acid pool's data (burning 10 a second for 3 seconds) and its prefab.
        static TrapAcidLobberDataHandler AcidPoolData()
        {
            TrapAcidLobberDataHandler pool = GameData.Get().TrapAcidLobberDataHandler;
            Set(pool, "_SpawnPrefab", Prefab("acid_pool", typeof(TrapAcidLobber)));
            return pool;
        }

        // C32: the acid lobber lobs its shell at the target's cell, where it leaves an acid pool that burns the
        // soldier; the turret reloads.
        [Fact]
        public void AcidLobberLeavesAnAcidPoolOnTheTargetsCell()
        {
            var pool = AcidPoolData();
            var data = TurretData<TurretAcidLobberDataHandler>(typeof(TurretAcidLobber));
            var prefab = data.SpawnPrefab.GetComponent<TurretAcidLobber>();
            Part(prefab, "_ShellSpawnPoint", Part(prefab, "_RotationRoot"));
            Set(prefab, "_ShellPrefab", Prefab("acid_shell", typeof(WeaponAcidLobberShell)).GetComponent<WeaponAcidLobberShell>());
            Set(prefab, "_AcidLobberTrapPrefab", pool.SpawnPrefab);
            var grid = Battle(data, pool);
            Soldier soldier = BattleTests.Spawn(Team.Enemy, 4, 1);
            var lobber = (TurretAcidLobber)TurretManager.SpawnTurret(data, grid.Cells[1, 1].GetWorldPos(), Quaternion.identity, 1);

            ToShot(lobber);
            lobber.Animator_Fire();
            // [4, 1] is the soldier's cell.
            Assert.True(EngineLoop.RunUntil(() => grid.Cells[4, 1].HasTrap(), 600));
            Assert.True(EngineLoop.RunUntil(() => soldier.Health.Value < 100f, 120));
            lobber.Animator_Reload();
            // Includes inactive children, so the reloaded shell is found even while hidden.
            Assert.NotNull(lobber.GetComponentInChildren<WeaponAcidLobberShell>(true));
        }

        // A6: an acid pool burns the soldier on its cell every tick (once as it steps in, however long the battle has run);
        // a second pool on the cell replaces the first, and the pool dries up after its duration.
        [Fact]
        public void AcidPoolBurnsAndReplacesTheOldestAndDriesUp()
        {
            var pool = AcidPoolData();
            var grid = Battle(pool);
            // 90 frames of battle before the pool appears, so the burn on stepping in is checked
            // against a battle that has already been running.
            EngineLoop.RunFrames(90);
            Soldier soldier = BattleTests.Spawn(Team.Enemy, 3, 1);
            var first = TrapManager.SpawnTrap(pool, grid.Cells[3, 1].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(2);
            float burnt = soldier.Health.Value;
            Assert.Equal(92f, burnt, 3);
            // The next tick burns again.
            Assert.True(EngineLoop.RunUntil(() => soldier.Health.Value < burnt, 120));

            var second = TrapManager.SpawnTrap(pool, grid.Cells[3, 1].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(2);
            // Unity's == reports a destroyed object as null, which the C# reference by itself
            // would not.
            Assert.True(first == null);
            // Only the second pool is left.
            Assert.Equal(new TrapBase[] { second }, TrapManager.Get().AllTraps);
            // The pool dries up, so no trap is left.
            Assert.True(EngineLoop.RunUntil(() => TrapManager.Get().AllTraps.Count == 0, 400));
        }
    }
}
