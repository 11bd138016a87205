/*
 * Special ability that brings a targeted cover back to full health by sending it a weapon-fire
 * damage action with negative damage.
 */
using UnityEngine;

namespace Our
{
    public class SpecialAbilityRepair : SpecialAbilityBase
    {
        //
        //	FIELDS
        /////////////////////////////////////////

        [SerializeField]
        protected GameObject _ExplosionParticles = null;

        //
        //	EXECUTION
        /////////////////////////////////////////

        public override bool ExecuteSpecialAblity(SoldierSpecialAbilityHandler owner)
        {
            if (owner.CurrentSpecialAbilityAction.Target == null)
            {
                Debug.LogError("SpecialAbilityRepair needs a target!");
            }

            Cover targetCover = owner.CurrentSpecialAbilityAction.Target as Cover;
            if (targetCover != null)
            {
                // This is the missing health: MaxHealth 100 and Health 35 give 65, which is
                // negated below so that the damage action heals.
                float damage = targetCover.MaxHealth - targetCover.Health;

                ActionCentral targetActionCentral = targetCover.GetComponent<ActionCentral>();
                if (targetActionCentral != null)
                {
                    // The heal uses the ordinary damage path with a negative amount, so a cover
                    // already at full health receives zero.
                    DamageAction action = DamageAction.WeaponFire(owner.Soldier, targetCover, -damage, DamageAction.EDoDamage.WhenActivated);

                    targetActionCentral.DoAction(action);
                }
            }

            return true;
        }
    }
}
