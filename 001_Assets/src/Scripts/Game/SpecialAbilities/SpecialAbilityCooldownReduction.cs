/*
 * Special ability that applies a timed cooldown-reduction effect to a targeted soldier by queuing
 * an effect on the soldier's ActionCentral, with the configured duration, reduction value and
 * particle prefab.
 */
using UnityEngine;

namespace Our
{
    public class SpecialAbilityCooldownReduction : SpecialAbilityBase
    {
        //
        //	FIELDS
        /////////////////////////////////////////

        [SerializeField]
        protected GameObject _ParticlesPrefab = null;

        [SerializeField]
        protected float _Duration = 30.0f;

        [SerializeField]
        protected float _ReduceTo = 0.50f;


        //
        //	EXECUTION
        /////////////////////////////////////////

        public override bool ExecuteSpecialAblity(SoldierSpecialAbilityHandler owner)
        {
            if (owner.CurrentSpecialAbilityAction.Target == null)
            {
                // Logging does not stop execution: the cast below yields null, no effect is
                // queued, and true is still returned.
                Debug.LogError("SpecialAbilityCooldownReduction needs a target!");
            }

            Soldier targetSoldier = owner.CurrentSpecialAbilityAction.Target as Soldier;
            if (targetSoldier != null)
            {
                targetSoldier.Body.ActionCentral.DoAction(EffectOverTimeCooldownReduced.Create(_Duration, targetSoldier, _ReduceTo, _ParticlesPrefab));
            }

            return true;
        }
    }
}
