using UnityEngine;

namespace Our
{
    // While active the soldier neither moves, shoots nor heals.
    public class EffectOverTimeStunned : EffectOverTimeWithParticlesBase
    {
        protected EffectOverTimeStunned(float duration, ISpecialAbilityTarget target, GameObject particlesPrefab) : base(duration, target, particlesPrefab)
        {
        }
    }
}
