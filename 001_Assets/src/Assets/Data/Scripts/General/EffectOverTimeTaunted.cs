/*
 * Particle-showing effect that records which soldier taunted the target and ends early once that
 * soldier is gone.
 */
using UnityEngine;

namespace Our
{
    // While active the target may only aim at the soldier that taunted it.
    public class EffectOverTimeTaunted : EffectOverTimeWithParticlesBase
    {
        public Soldier TauntedBy { get; private set; }

        protected EffectOverTimeTaunted(float duration, ISpecialAbilityTarget target, Soldier tauntedBy, GameObject particlesPrefab) : base(duration, target, particlesPrefab)
        {
            TauntedBy = tauntedBy;
        }

        public static EffectOverTimeTaunted Create(float duration, ISpecialAbilityTarget target, Soldier tauntedBy, GameObject particlesPrefab)
        {
            return new EffectOverTimeTaunted(duration, target, tauntedBy, particlesPrefab);
        }

        public override void Update()
        {
            base.Update();
            // Checked after the base update; a null or dead taunter finishes the effect, with the
            // effect itself passed as finisher.
            if (TauntedBy == null || !TauntedBy.IsAlive())
            {
                Finish(this);
            }
        }
    }
}
