using Our;
using UnityEngine;
using Xunit;
using static Game.Tests.BattleTests;

namespace Game.Tests
{
    public class WeaponTests : EngineTest
    {
        // A thrown weapon the way its prefab holds it (a rigid body and the weapon), launched from (x, 1, y) in grid terms.
        internal static T Throwable<T>(int x, int y) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.AddComponent<Rigidbody>();
            // Grid column x lies at world x = -x, so cell 4 is at x = -4.
            go.transform.position = new Vector3(-x, 1f, y);
            return go.AddComponent<T>();
        }

        // A rifleman (enemy unless told) at cell (x, y), holding its special ability as every soldier's prefab does.
        internal static Soldier Target(int x, int y, Team team = Team.Enemy)
        {
            return Spawn<RiflemanBrain>(team, x, y, GameData.Get().RiflemanDataHandler, ScriptableObject.CreateInstance<SpecialAbilityBurstFire>());
        }

        // A gun of the given kind in a soldier's hand, its muzzle socket named as the weapon looks it up.
        internal static T Gun<T>(GameObject hand) where T : WeaponGun
        {
            var weapon = new GameObject(typeof(T).Name);
            new GameObject("muzzle").transform.SetParent(weapon.transform);
            var gun = weapon.AddComponent<T>();
            gun._MuzzleShotObjectHolderName = "muzzle";
            gun._MuzzleShotEffectPrefab = new GameObject("muzzle_flash");
            gun._MuzzleShotEffectPrefab.AddComponent<ParticleSystem>();
            gun._MuzzleEffectTrailProperties = new EffectsManager.TrailEffectProperties { _Material = new Material((Shader)null) };
            gun.AttachToObject(hand);
            // One step lets the gun's start-up run before a test fires it.
            EngineLoop.Step();
            return gun;
        }

        // A18: a mortar shell flies its arc onto the target's cell and blows up there, hurting only what stands on it.
        [Fact]
        public void MortarShellExplodesOnTheTargetCell()
        {
            Battle();
            Soldier target = Spawn(Team.Enemy, 3, 1);
            Soldier next = Spawn(Team.Enemy, 4, 1);
            WeaponMortarShell shell = Throwable<WeaponMortarShell>(0, 1);

            // Health falls by four fifths of the damage given, so 30 leaves 100 - 24 = 76.
            shell.Throw(target, 30f, 1f);
            EngineLoop.RunFrames(5);
            // After five frames the shell has left x = 0 toward the target's side at x = -3.
            Assert.True(shell.transform.position.x < 0f);
            // The shell counts as null once it is destroyed, which is what happens when it blows
            // up.
            Assert.True(EngineLoop.RunUntil(() => shell == null, 300));
            Assert.Equal(76f, target.Health.Value, 3);
            Assert.Equal(100f, next.Health.Value, 3);
        }

        // A18, C25: a rifle shot flashes the muzzle and draws one trail to the target; a shotgun draws a trail per pellet.
        [Fact]
        public void GunShotsPlayMuzzleFlashAndTrails()
        {
            Battle();
            Soldier target = Spawn(Team.Enemy, 3, 1);
            EngineLoop.RunFrames(40);
            var hand = new GameObject("hand");
            Gun<WeaponGun>(hand).PlayShotEffects(target);
            Assert.Single(Object.FindObjectsOfType<TrailEffect>());
            Assert.Single(Object.FindObjectsOfType<ParticleEffect>());

            // This reuses the same hand, and the rifle's trail stays in the scene, so the counts
            // add up.
            var shotgun = Gun<WeaponShotgun>(hand);
            shotgun._TrailEffectsPerShot = 4;
            shotgun.PlayShotEffects(target);
            // One rifle trail plus four pellets gives 5.
            Assert.Equal(5, Object.FindObjectsOfType<TrailEffect>().Length);
        }

        // C25: a cannon shot fires its projectile, a mortar shell carrying the cannoneer's damage, toward the target.
        [Fact]
        public void CannonShotFiresItsShell()
        {
            Battle();
            Soldier target = Spawn(Team.Enemy, 3, 1);
            var cannon = Gun<WeaponCannon>(new GameObject("hand"));
            var shell = new GameObject("shell");
            shell.AddComponent<WeaponMortarShell>();
            Set(cannon, "_ProjectilePrefab", shell);

            cannon.PlayShotEffects(target);
            // The prefab also carries a mortar shell, so the fired copy is the one that is not the
            // prefab.
            WeaponMortarShell fired = System.Array.Find(Object.FindObjectsOfType<WeaponMortarShell>(), s => s.gameObject != shell);
            Assert.True(EngineLoop.RunUntil(() => fired == null, 300));
        }

        // C26: a cannon shell flies along its line, hurts the soldier it meets and knocks it flying a cell further on.
        [Fact]
        public void CannonShellKnocksTheSoldierItHitsIntoTheAir()
        {
            Our.Grid grid = Battle();
            Soldier shooter = Spawn(Team.Friendly, 0, 1);
            Soldier target = Target(3, 1);
            EngineLoop.RunFrames(5);
            var shell = new GameObject("shell").AddComponent<WeaponCannonShell>();
            // A travel range of 1 carries the target from cell 3 to cell 4.
            var flying = new FlyingActionConfiguration { _MaxTravelRange = 1 };
            Set(shell, "_TargetHitFlyingConfiguration", flying);
            // The shell starts at x = -1, between the shooter at x = 0 and the target at x = -3,
            // and faces -x toward the target.
            shell.transform.position = new Vector3(-1f, 0.5f, 1f);
            shell.transform.rotation = Quaternion.LookRotation(Vector3.left);

            shell.Fire(shooter, s => 30f, 5f);
            Assert.True(EngineLoop.RunUntil(() => shell == null, 120));
            Assert.Equal(76f, target.Health.Value, 3);
            // The target lands exactly on the next cell's x, so an exact comparison holds.
            Assert.True(EngineLoop.RunUntil(() => target.transform.position.x == -4f, 120));
            Assert.Same(grid.GetCell(4, 1), target.LockedGridCell);
        }

        // C27: a grenade's blast falls off over its grid radius; a short-ranged grenade deals its main damage on the cell and splash beside it.
        [Fact]
        public void GrenadesExplodeWithFalloffAndSplash()
        {
            Battle();
            Soldier centre = Spawn(Team.Enemy, 2, 1);
            Soldier next = Spawn(Team.Enemy, 3, 1);
            Soldier away = Spawn(Team.Enemy, 5, 1);
            WeaponGrenade grenade = Throwable<WeaponGrenade>(0, 1);
            // With radius 1 and linear falloff, the centre takes 50 (40 lost) and the cell beside
            // it takes half (20 lost). Cell 5 lies out of reach.
            grenade.Throw(centre.transform.position, 1, 50f, ExplosionFalloffType.Linear, true);
            Assert.True(EngineLoop.RunUntil(() => grenade == null, 300));
            Assert.Equal((60f, 80f, 100f), (centre.Health.Value, next.Health.Value, away.Health.Value));

            WeaponShortRangedGrenade shortRanged = Throwable<WeaponShortRangedGrenade>(0, 1);
            // Aimed at cell 3, the main 22 shows as 17.6 lost (80 -> 62.4) and the splash of 12
            // beside it as 9.6 lost (60 -> 50.4).
            shortRanged.Throw(next.transform.position, 22f, 12f);
            Assert.True(EngineLoop.RunUntil(() => shortRanged == null, 300));
            Assert.Equal((50.4f, 62.4f, 100f), (centre.Health.Value, next.Health.Value, away.Health.Value));
        }
    }
}
