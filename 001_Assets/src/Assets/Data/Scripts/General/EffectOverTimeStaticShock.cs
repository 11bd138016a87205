using UnityEngine;

namespace Our
{
    // A stun that also takes turrets and power supplies out of action.
    public class EffectOverTimeStaticShock : EffectOverTimeStunned
    {
        protected EffectOverTimeStaticShock(float duration, ISpecialAbilityTarget target, GameObject particlesPrefab) : base(duration, target, particlesPrefab)
        {
        }

        public static EffectOverTimeStaticShock Create(float duration, ISpecialAbilityTarget target, GameObject particlesPrefab)
        {
            return new EffectOverTimeStaticShock(duration, target, particlesPrefab);
        }
    }
}
