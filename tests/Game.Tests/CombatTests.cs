using System.Reflection;
using Our;
using UnityEngine;
using Xunit;
using static Game.Tests.BattleTests;

namespace Game.Tests
{
    public class CombatTests : EngineTest
    {
        // C39: an effect spawns at the target's shooting point, plays out and is destroyed and unregistered;
        // a missing prefab spawns nothing.
        [Fact]
        public void EffectsSpawnAtTargetAndEndWhenPlayed()
        {
            var effects = Create<EffectsManager>();

            var soldier = Create<EffectTarget>("soldier");
            var chest = new GameObject("chest").transform;
            chest.SetParent(soldier.transform);
            chest.localPosition = new Vector3(0f, 1.5f, 0f);
            typeof(EffectTarget).GetField("_EffectTarget", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(soldier, chest);
            soldier.transform.position = new Vector3(4f, 0f, 2f);

            var prefab = new GameObject("muzzle");
            prefab.AddComponent<ParticleSystem>().duration = 0.5f;

            ParticleEffect effect = effects.SpawnParticleEffect(prefab, soldier, EffectType.Shooting);
            // The effect spawns at the chest: the soldier's (4, 0, 2) plus the chest's local (0,
            // 1.5, 0).
            Assert.Equal(new Vector3(4f, 1.5f, 2f), effect.transform.position);
            Assert.True(effect.IsPlaying);

            Assert.Null(effects.SpawnParticleEffect(null, soldier, EffectType.Shooting));

            EngineLoop.RunFrames(60);
            // Unity's overloaded == reports a destroyed object as null, so this checks that the
            // effect was destroyed.
            Assert.True(effect == null);
            // The effect was already unregistered when it ended, so unregistering it again returns
            // false.
            Assert.False(effects.UnregisterParticleEffect(effect));
        }

        // C38: damage over time is kept as a damage state on the receiver and dealt tick by tick until its ticks run out.
        [Fact]
        public void DamageOverTimeIsDealtTickByTick()
        {
            Battle();
            Cover cover = PlaceCover(3, 1);
            Soldier shooter = Spawn(Team.Enemy, 5, 1);
            cover.ActionCentral.DoAction(DamageAction.WeaponFire(shooter, cover, 20f, 2f, 4, DamageAction.EDoDamage.WhenActivated));

            EngineLoop.RunFrames(2);
            // After two frames some ticks have landed but not all of them.
            Assert.True(cover.Health < 50f && cover.Health > 30f);
            EngineLoop.RunFrames(180);
            // The ticks have run out, with the cover's health at 30.
            Assert.Equal(30f, cover.Health, 3);
        }
    }
}
