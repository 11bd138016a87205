using System.Linq;
using Our;
using UnityEngine;
using Xunit;
using static Game.Tests.BattleTests;

namespace Game.Tests
{
    public class AbilityTests : EngineTest
    {
        /// <summary>
        /// Builds the ability asset with its target flags set by field name. It aims at covers or
        /// at soldiers, never both, because _TargetSoldier is always the opposite of _TargetCover.
        /// </summary>
        internal static T Ability<T>(Team team, bool cover) where T : SpecialAbilityBase
        {
            var ability = ScriptableObject.CreateInstance<T>();
            Set(ability, "_TargetTeam", team);
            Set(ability, "_TargetCover", cover);
            Set(ability, "_TargetSoldier", !cover);
            return ability;
        }

        internal static Soldier Engineer(SpecialAbilityBase ability)
        {
            Soldier engineer = Spawn<RiflemanBrain>(Team.Friendly, 0, 1, GameData.Get().RiflemanDataHandler, ability);
            // The new soldier runs five frames before any test uses it.
            EngineLoop.RunFrames(5);
            return engineer;
        }

        // A soldier (friendly unless told) at cell (x, 1) holding the ability, given the ability's level data as its soldier type's data handler holds it.
        static SoldierSpecialAbilityHandler User(SpecialAbilityBase ability, SoldierDataHandlerBase.SpecialAbilityDataBase data, int x = 0, Team team = Team.Friendly)
        {
            // This writes into the data object passed in. For the shipped taunt data, the range
            // stays 3 for the rest of that test.
            data._Range = 3;
            Soldier user = Spawn<RiflemanBrain>(team, x, 1, GameData.Get().RiflemanDataHandler, ability);
            var handler = user.GetComponent<SoldierSpecialAbilityHandler>();
            // The data goes by reflection onto the ability object the handler holds, after
            // spawning, so the handler sees the level data given here.
            typeof(SpecialAbilityBase).GetProperty("SpecialAbilityDataBase").SetValue(handler.SpecialAbility, data);
            EngineLoop.RunFrames(5);
            return handler;
        }

        // A battle with a cover 30 below full health at cell (x, 1), a friendly soldier behind it, and the engineer holding the repair ability.
        static SoldierSpecialAbilityHandler Repair(int x, out Cover cover)
        {
            Battle();
            cover = PlaceCover(x, 1);
            Spawn(Team.Friendly, x + 1, 1);
            SoldierSpecialAbilityHandler repair = Engineer(Ability<SpecialAbilityRepair>(Team.Friendly, true)).GetComponent<SoldierSpecialAbilityHandler>();
            // The damage is dealt last, after the engineer's frames. From full health of 50 it
            // leaves 20, the value the tests start from.
            cover.TakeDamage(30f);
            return repair;
        }

        // D13, C30: the engineer repairs a friendly cover in range: it pays the ability's CP, goes into its ability state and
        // plays the ability animation, whose event makes the cover whole, and the ability then cools down.
        [Fact]
        public void EngineerRepairsFriendlyCoverForCommandPoints()
        {
            SoldierSpecialAbilityHandler repair = Repair(3, out Cover cover);

            repair.UseSpecialAbility(cover);
            // Command points start at 10, as the refused case shows, so 8 means the ability cost
            // 2. The cost is taken on use, before the animation.
            Assert.Equal(8f, CombatSceneController.Get().CurrentCommandPoints, 1);
            Assert.True(EngineLoop.RunUntil(() => repair.Soldier.Body.IsDoingSpecialAbility(), 10));
            // Health is still 20 once the ability state is entered, so the repair comes only with
            // the animation event.
            Assert.Equal(20f, cover.Health, 3);
            Assert.True(EngineLoop.RunUntil(() => cover.Health == 50f, 60));
            Assert.True(repair.CurrentCooldown > 4f);
            Assert.False(repair.IsReady());
        }

        // D13: a cover beyond the ability's range can't be targeted; using the ability on it costs nothing and does nothing.
        [Fact]
        public void AbilityOutOfRangeIsRefused()
        {
            // This cover is one cell further than in the passing test: cell 4, counted from the
            // engineer at cell 0.
            SoldierSpecialAbilityHandler repair = Repair(4, out Cover cover);

            Assert.False(repair.CanTarget(cover));
            repair.UseSpecialAbility(cover);
            EngineLoop.RunFrames(60);
            Assert.Equal(20f, cover.Health, 3);
            Assert.Equal(10f, CombatSceneController.Get().CurrentCommandPoints, 3);
            Assert.True(repair.IsReady());
        }

        // C31: cooldown reduction puts a timed effect on the ally that speeds up its cooldowns, and it wears off.
        [Fact]
        public void CooldownReductionBuffsAnAllyForItsDuration()
        {
            Battle();
            Soldier ally = Spawn(Team.Friendly, 2, 1);
            var ability = Ability<SpecialAbilityCooldownReduction>(Team.Friendly, false);
            // The 2 s duration must end within the 150 frames run below.
            Set(ability, "_Duration", 2f);
            Engineer(ability).GetComponent<SoldierSpecialAbilityHandler>().UseSpecialAbility(ally);

            Assert.True(EngineLoop.RunUntil(() => ally.ActionCentral.GetActiveAction<EffectOverTimeCooldownReduced>() != null, 60));
            Assert.Equal(0.5f, ally.ActionCentral.GetActiveAction<EffectOverTimeCooldownReduced>().CooldownMultiplier);
            EngineLoop.RunFrames(150);
            Assert.Null(ally.ActionCentral.GetActiveAction<EffectOverTimeCooldownReduced>());
        }

        // C28: the cannoneer's grenade blasts its target and splashes the one beside it; the engineer's static shock stuns its target
        // (holding it from moving and firing) for the ability's time.
        [Fact]
        public void GrenadeAndStaticShockAbilitiesHitTheirTargets()
        {
            Battle();
            Soldier target = Spawn(Team.Enemy, 2, 1);
            Soldier beside = Spawn(Team.Enemy, 3, 1);
            var grenade = Ability<SpecialAbilityExplosiveGrenade>(Team.Enemy, false);
            Set(grenade, "_GrenadePrefab", WeaponTests.Throwable<WeaponShortRangedGrenade>(0, 0));
            User(grenade, new SpecialAbilityExplosiveGrenadeData { _Damage = 22f, _SplashDamage = 0.5f }).UseSpecialAbility(target);
            Assert.True(EngineLoop.RunUntil(() => target.Health.Value < 100f, 300));
            // The target loses 17.6 of its 100 from the 22 set here. The soldier beside it loses
            // 8.8, half of that, matching _SplashDamage 0.5.
            Assert.Equal((82.4f, 91.2f), (target.Health.Value, beside.Health.Value));

            var shock = Ability<SpecialAbilityStaticShock>(Team.Enemy, false);
            shock._StaticShockGrenadePrefab = WeaponTests.Throwable<WeaponStaticShockGrenade>(0, 0).gameObject;
            // The second user takes cell 1 because the grenade's user already holds cell 0.
            User(shock, new SpecialAbilityStaticShockData { _Duration = 2f }, 1).UseSpecialAbility(beside);
            Assert.True(EngineLoop.RunUntil(() => beside.ActionCentral.GetActiveAction<EffectOverTimeStaticShock>() != null, 300));
            Assert.True(EngineLoop.RunUntil(() => beside.ActionCentral.GetActiveAction<EffectOverTimeStaticShock>() == null, 180));
        }

        // C28: the medic's coffee puts the coffee-shock buff on a living ally; coffee landing on an ally who died meanwhile does nothing.
        [Fact]
        public void CoffeeShockBuffsOnlyALivingAlly()
        {
            Battle();
            Soldier ally = Spawn(Team.Friendly, 2, 1);
            Soldier fallen = Spawn(Team.Friendly, 2, 2);
            var coffee = Ability<SpecialAbilityCofeeShock>(Team.Friendly, false);
            Set(coffee, "_CoffeeItemPrefab", WeaponTests.Throwable<WeaponCoffee>(0, 0));
            User(coffee, new SpecialAbilityCoffeeShockData { _Duration = 2f }).UseSpecialAbility(ally);
            Assert.True(EngineLoop.RunUntil(() => ally.ActionCentral.GetActiveAction<EffectOverTimeCoffeeShock>() != null, 300));

            WeaponCoffee thrown = WeaponTests.Throwable<WeaponCoffee>(0, 2);
            // The coffee is thrown first and its target killed after, so the death happens while
            // the coffee is in flight.
            thrown.Throw(fallen, fallen.transform.position, 2f);
            fallen.TakeDamage(500f);
            // A destroyed Unity object compares equal to null, so this waits for the thrown coffee
            // to be spent.
            Assert.True(EngineLoop.RunUntil(() => thrown == null, 300));
            Assert.Null(fallen.ActionCentral.GetActiveAction<EffectOverTimeCoffeeShock>());
        }

        // C29: suppressive fire hits every enemy in the gunner's range: each is suppressed and bleeds damage for the ability's time.
        [Fact]
        public void SuppressHitsEveryEnemyInRange()
        {
            Battle();
            Soldier first = Spawn(Team.Enemy, 2, 1);
            // Cells (2,1) and (1,2) lie within the range of 3 set by User; (4,1) does not.
            Soldier second = Spawn(Team.Enemy, 1, 2);
            Soldier away = Spawn(Team.Enemy, 4, 1);
            var suppress = Ability<SpecialAbilitySuppress>(Team.Enemy, false);
            Set(suppress, "_Duration", 1f);
            Set(suppress, "_DamageMultiplier", 10f);
            SoldierSpecialAbilityHandler gunner = User(suppress, new SoldierDataHandlerBase.SpecialAbilityDataBase());
            WeaponTests.Gun<WeaponMachinegun>(gunner.Soldier.weaponHolder);

            gunner.UseSpecialAbility(first);
            Assert.True(EngineLoop.RunUntil(() => first.ActionCentral.GetActiveAction<EffectOverTimeSuppressed>() != null, 120));
            Assert.NotNull(second.ActionCentral.GetActiveAction<EffectOverTimeSuppressed>());
            Assert.Null(away.ActionCentral.GetActiveAction<EffectOverTimeSuppressed>());
            EngineLoop.RunFrames(120);
            Assert.Null(first.ActionCentral.GetActiveAction<EffectOverTimeSuppressed>());
            Assert.Equal((20f, 20f, 100f), (first.Health.Value, second.Health.Value, away.Health.Value));
        }

        // C31: the gunner taunts an enemy, which may then aim at the gunner alone; the taunt spreads to as many enemy turrets near it
        // as the shipped level data's maximum of secondary taunts (2), and no further.
        [Fact]
        public void TauntBindsTheEnemyAndSpreadsToTurrets()
        {
            PlayerPrefs.SetString(GameData.Get().MachineGunnerBuildingDataHandler.BuildingLevelSaveKey, "1");
            var turretData = EmplacementTests.TurretData<TurretMachinegunDataHandler>(typeof(TurretMachinegun));
            Our.Grid grid = EmplacementTests.Battle(turretData);
            Soldier enemy = Spawn(Team.Enemy, 3, 1);
            Spawn(Team.Friendly, 1, 2);
            // There are three turrets near the enemy, one more than the shipped cap of two
            // secondary taunts.
            var turrets = new[] { grid.Cells[4, 2], grid.Cells[5, 1], grid.Cells[4, 3] }.Select(c => TurretManager.SpawnTurret(turretData, c.GetWorldPos(), Quaternion.identity, 1)).ToArray();
            var taunt = Ability<SpecialAbilityTaunt>(Team.Enemy, false);
            // This uses shipped level data, so the cap on secondary taunts comes from the game's
            // data, not from the test.
            SoldierSpecialAbilityHandler gunner = User(taunt, GameData.Get().MachineGunnerDataHandler.GetSoldierLevelData(1)._TauntAbilityData);

            gunner.UseSpecialAbility(enemy);
            Assert.True(EngineLoop.RunUntil(() => enemy.ActionCentral.GetActiveAction<EffectOverTimeTaunted>() != null, 120));
            Assert.Same(gunner.Soldier, enemy.ActionCentral.GetActiveAction<EffectOverTimeTaunted>().TauntedBy);
            var targets = new System.Collections.Generic.List<Soldier>();
            SoldierManager.Get().GetValidTargets(enemy, ref targets);
            // A friendly soldier was also spawned at (1,2), so a list holding only the gunner
            // shows that the taunt narrows the choice.
            Assert.Equal(new[] { gunner.Soldier }, targets);
            var taunted = new System.Collections.Generic.HashSet<TurretBase>();
            // The condition is always false, so all 240 frames run. Every turret taunted at any
            // moment is collected, even one whose taunt has ended, so a spread past two would
            // still be counted.
            EngineLoop.RunUntil(() => { taunted.UnionWith(turrets.Where(t => t.ActionCentral.GetActiveAction<EffectOverTimeTaunted>() != null)); return false; }, 240);
            Assert.Equal(2, taunted.Count);
        }

        // D14: the shotgunner's air blast knocks its target flying to the free cell behind it; the rifleman's burst fire deals its set damage.
        [Fact]
        public void AirBlastAndBurstFireHitTheirTargets()
        {
            Our.Grid grid = Battle();
            Soldier target = WeaponTests.Target(2, 1);
            var blast = Ability<SpecialAbilityAirBlast>(Team.Enemy, false);
            User(blast, new SpecialAbilityAirBlastData { _MaxTravelRange = 2 }).UseSpecialAbility(target);
            Assert.True(EngineLoop.RunUntil(() => InState(target, "FlyingIdle"), 120));
            // Cell n sits at world x = -n (cell 5 is at -5 in the edge test). So -4 is cell 4, two
            // cells on from cell 2, as far as _MaxTravelRange allows.
            Assert.True(EngineLoop.RunUntil(() => target.transform.position.x == -4f, 300));
            Assert.Same(grid.GetCell(4, 1), target.LockedGridCell);

            var burst = Ability<SpecialAbilityBurstFire>(Team.Enemy, false);
            // The burst's user takes cell 1 because the blast's user holds cell 0.
            User(burst, new SpecialAbilityBurstFireData { _Damage = 30f }, 1).UseSpecialAbility(target);
            Assert.True(EngineLoop.RunUntil(() => target.Health.Value < 100f, 300));
            // A set damage of 30 leaves 76, a loss of 24. That is the same four-fifths ratio the
            // grenade test shows, where 22 gives 17.6.
            Assert.Equal(76f, target.Health.Value, 3);
        }

        // C29, D14: a scatter shot at a cover hits the soldier sheltering behind it with the burst shot's extra damage.
        [Fact]
        public void ScatterShotHitsTheSoldierInCover()
        {
            Battle();
            Cover cover = PlaceCover(3, 1);
            Soldier sheltered = WeaponTests.Target(0, 1, Team.Friendly);
            EngineLoop.RunFrames(5);
            sheltered.Body.Brain.Impulses.MoveToCover();
            // The soldier must be in its cover state before the shot, or the hit would not pass
            // through the cover.
            Assert.True(EngineLoop.RunUntil(() => InState(sheltered, "Cover"), 600));

            // The target team is Friendly because both the cover and its soldier are friendly. The
            // user is an enemy at cell 5, on the cover's far side.
            User(Ability<SpecialAbilityScatterShot>(Team.Friendly, true), new SoldierDataHandlerBase.SpecialAbilityDataBase(), 5, Team.Enemy).UseSpecialAbility(cover);
            Assert.True(EngineLoop.RunUntil(() => sheltered.Health.Value < 100f, 120));
            Assert.Equal(88f, sheltered.Health.Value, 3);
        }

        // D14: an air blast at a target with the grid's edge right behind it finds no cell to throw it to; the target stays on its cell.
        [Fact]
        public void AirBlastAgainstTheGridEdgeLeavesTheTargetInPlace()
        {
            Our.Grid grid = Battle();
            Soldier target = WeaponTests.Target(5, 1);
            var blast = User(Ability<SpecialAbilityAirBlast>(Team.Enemy, false), new SpecialAbilityAirBlastData { _MaxTravelRange = 2, _Cooldown = 5f }, 3);
            blast.UseSpecialAbility(target);
            EngineLoop.RunFrames(120);
            // A cooldown still over 2 of its 5 shows the blast was used and its cooldown started,
            // though no cell was found to throw to.
            Assert.True(blast.CurrentCooldown > 2f);
            // -5 is the x of cell 5, the target's own cell.
            Assert.Equal(-5f, target.transform.position.x, 3);
            Assert.Same(grid.GetCell(5, 1), target.CurrentGridCell);
            Assert.False(InState(target, "FlyingIdle"));
        }
    }
}
