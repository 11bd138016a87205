/*
 * Throwable that, when it lands, applies a coffee shock effect over time to the target it was
 * thrown at, but only if that target is a living damage receiver with an ActionCentral. Throw
 * stores the target and duration, then starts the base throw toward the impact point.
 */
using UnityEngine;

namespace Our
{
    public class WeaponCoffee : WeaponThrowable
    {
        private const string TAG = "WeaponCoffee: ";

        //
        //	FIELDS
        /////////////////////////////////////////

        [SerializeField]
        private GameObject _CoffeeEffectParticlesPrefab;

        private float _Duration;
        private ISpecialAbilityTarget _Target;
        private IDamageReceiver _TargetDamageReceiver;


        //
        //	THROW
        /////////////////////////////////////////

        public void Throw(ISpecialAbilityTarget target, Vector3 targetImpactPosition, float duration)
        {
            _Duration = duration;
            _Target = target;
            // This is null when the target is not a damage receiver, which makes OnImpact skip the
            // effect.
            _TargetDamageReceiver = target as IDamageReceiver;
            Throw(targetImpactPosition);
        }


        //
        //	IMPACT
        /////////////////////////////////////////

        protected override void OnImpact(Vector3 impactPosition)
        {
            if (_TargetDamageReceiver != null && _TargetDamageReceiver.IsAlive() && _Target.ActionCentral != null)
            {
                _Target.ActionCentral.DoAction(EffectOverTimeCoffeeShock.Create(_Duration, _Target, _CoffeeEffectParticlesPrefab));

                // The base impact runs only inside this check, so a dead or invalid target gets
                // neither the effect nor the base impact handling.
                base.OnImpact(impactPosition, 1.0f);
            }
        }
    }
}
