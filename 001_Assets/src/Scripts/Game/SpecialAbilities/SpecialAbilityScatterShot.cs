/*
 * Burst-shot variant whose damage falls on every target-team soldier sheltering in the same cover
 * as the target, not on the target alone. A soldier target is resolved to its current cover, and a
 * cover target is used directly.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
    public class SpecialAbilityScatterShot : SpecialAbilityBurstShot
    {
        protected override void SendDamage(SoldierSpecialAbilityHandler owner)
        {
            Soldier soldier = owner.CurrentSpecialAbilityAction.Target as Soldier;
            Cover cover = owner.CurrentSpecialAbilityAction.Target as Cover;

            if (soldier != null)
            {
                cover = soldier.GetCurrentCover();
            }

            if (cover != null)
            {
                List<Soldier> soldiers = cover.GetSoldiers(TargetTeam);

                // Nobody of the target team is in the cover, so no damage is sent.
                if (soldiers.Count == 0) return;

                float totalDamage = 0;
                foreach (Soldier soldierInCover in soldiers)
                {
                    ActionCentral defender = soldierInCover.GetComponent<ActionCentral>();
                    if (defender != null)
                    {
                        // The value is reassigned for each soldier rather than summed, so every
                        // hit uses that soldier's own distance-based damage.
                        totalDamage = owner.Soldier.GetDamageOverDistance(soldierInCover);

                        totalDamage *= _DamageMultiplier;
                        
                        defender.DoAction(DamageAction.WeaponFire(owner.Soldier, soldierInCover, totalDamage, DamageAction.EDoDamage.WhenActivated));
                    }
                }
            }
        }
    }
}
