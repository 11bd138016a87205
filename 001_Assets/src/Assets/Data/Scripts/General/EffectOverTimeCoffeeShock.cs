using UnityEngine;

namespace Our
{
    // While active the soldier takes less damage (the medic's coffee-shock data says how much).
    public class EffectOverTimeCoffeeShock : EffectOverTimeWithParticlesBase
    {
        protected EffectOverTimeCoffeeShock(float duration, ISpecialAbilityTarget target, GameObject particlesPrefab) : base(duration, target, particlesPrefab)
        {
        }

        public static EffectOverTimeCoffeeShock Create(float duration, ISpecialAbilityTarget target, GameObject particlesPrefab)
        {
            return new EffectOverTimeCoffeeShock(duration, target, particlesPrefab);
        }
    }
}
