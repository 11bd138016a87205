using Our;
using UnityEngine;
using Xunit;
using static Game.Tests.BattleTests;

namespace Game.Tests
{
    public class AbilityTests : EngineTest
    {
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
            EngineLoop.RunFrames(5);
            return engineer;
        }

        // D13, C30: the engineer repairs a friendly cover in range: it pays the ability's CP, plays the ability animation,
        // whose event makes the cover whole, and the ability then cools down.
        [Fact]
        public void EngineerRepairsFriendlyCoverForCommandPoints()
        {
            Battle();
            Cover cover = PlaceCover(3, 1);
            Spawn(Team.Friendly, 4, 1);
            SoldierSpecialAbilityHandler repair = Engineer(Ability<SpecialAbilityRepair>(Team.Friendly, true)).GetComponent<SoldierSpecialAbilityHandler>();
            cover.TakeDamage(30f);

            repair.UseSpecialAbility(cover);
            Assert.Equal(18f, CombatSceneController.Get().CurrentCommandPoints, 1);
            Assert.True(EngineLoop.RunUntil(() => cover.Health == 50f, 60));
            Assert.True(repair.CurrentCooldown > 4f);
            Assert.False(repair.IsReady());
        }

        // D13: a cover beyond the ability's range can't be targeted; using the ability on it costs nothing and does nothing.
        [Fact]
        public void AbilityOutOfRangeIsRefused()
        {
            Battle();
            Cover cover = PlaceCover(4, 1);
            Spawn(Team.Friendly, 5, 1);
            SoldierSpecialAbilityHandler repair = Engineer(Ability<SpecialAbilityRepair>(Team.Friendly, true)).GetComponent<SoldierSpecialAbilityHandler>();
            cover.TakeDamage(30f);

            Assert.False(repair.CanTarget(cover));
            repair.UseSpecialAbility(cover);
            EngineLoop.RunFrames(60);
            Assert.Equal(20f, cover.Health, 3);
            Assert.Equal(20f, CombatSceneController.Get().CurrentCommandPoints, 3);
            Assert.True(repair.IsReady());
        }

        // C31: cooldown reduction puts a timed effect on the ally that speeds up its cooldowns, and it wears off.
        [Fact]
        public void CooldownReductionBuffsAnAllyForItsDuration()
        {
            Battle();
            Soldier ally = Spawn(Team.Friendly, 2, 1);
            var ability = Ability<SpecialAbilityCooldownReduction>(Team.Friendly, false);
            Set(ability, "_Duration", 2f);
            Engineer(ability).GetComponent<SoldierSpecialAbilityHandler>().UseSpecialAbility(ally);

            Assert.True(EngineLoop.RunUntil(() => ally.ActionCentral.GetActiveAction<EffectOverTimeCooldownReduced>() != null, 60));
            Assert.Equal(0.5f, ally.ActionCentral.GetActiveAction<EffectOverTimeCooldownReduced>().CooldownMultiplier);
            EngineLoop.RunFrames(150);
            Assert.Null(ally.ActionCentral.GetActiveAction<EffectOverTimeCooldownReduced>());
        }
    }
}
