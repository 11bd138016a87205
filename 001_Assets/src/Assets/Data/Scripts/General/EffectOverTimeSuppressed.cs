/*
 * Particle-showing effect whose type marks its target as suppressed; it keeps no state of its own.
 */
using UnityEngine;

namespace Our
{
    // While active the soldier does not shoot or heal.
    public class EffectOverTimeSuppressed : EffectOverTimeWithParticlesBase
    {
        protected EffectOverTimeSuppressed(float duration, ISpecialAbilityTarget target, GameObject particlesPrefab) : base(duration, target, particlesPrefab)
        {
        }

        /// <summary>
        /// The constructor is protected, so code outside subclasses builds the effect through this
        /// factory.
        /// </summary>
        public static EffectOverTimeSuppressed Create(float duration, ISpecialAbilityTarget target, GameObject particlesPrefab)
        {
            return new EffectOverTimeSuppressed(duration, target, particlesPrefab);
        }
    }
}
