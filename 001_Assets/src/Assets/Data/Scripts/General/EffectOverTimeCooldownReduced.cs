/*
 * Particle-showing effect that carries the factor applied to its target's ability cooldown for its
 * duration.
 */
using UnityEngine;

namespace Our
{
    // While active the soldier's special ability cools down in CooldownMultiplier of its usual time.
    public class EffectOverTimeCooldownReduced : EffectOverTimeWithParticlesBase
    {
        public float CooldownMultiplier { get; private set; }

        protected EffectOverTimeCooldownReduced(float duration, ISpecialAbilityTarget target, float cooldownMultiplier, GameObject particlesPrefab) : base(duration, target, particlesPrefab)
        {
            CooldownMultiplier = cooldownMultiplier;
        }

        /// <summary>
        /// reduceTo becomes CooldownMultiplier; for example, 0.5 would make the cooldown half its
        /// usual time.
        /// </summary>
        public static EffectOverTimeCooldownReduced Create(float duration, ISpecialAbilityTarget target, float reduceTo, GameObject particlesPrefab)
        {
            return new EffectOverTimeCooldownReduced(duration, target, reduceTo, particlesPrefab);
        }
    }
}
