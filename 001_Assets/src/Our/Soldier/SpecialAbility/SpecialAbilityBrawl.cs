/*
 * Applies a damage action to a soldier target that is still interactable, through the target's
 * ActionCentral. It returns true even when nothing was applied, so the handler counts each trigger
 * and starts the cooldown.
 */
using UnityEngine;
using Quanolix.Utility;

namespace Our
{
	public class SpecialAbilityBrawl : SpecialAbilityBase
	{
		public override bool ExecuteSpecialAblity(SoldierSpecialAbilityHandler owner)
		{
			// A missing target is only logged; the cast below then gives null and nothing is
			// applied.
			if (owner.CurrentSpecialAbilityAction.Target == null)
				Debug.LogError("SpecialAbilityBrawl needs a target!");
			
			Soldier targetSoldier = owner.CurrentSpecialAbilityAction.Target as Soldier;
			if (targetSoldier != null && targetSoldier.IsInteractable())
			{
				float brawlDamage = 0.0f;
				ActionCentral targetActionCentral = targetSoldier.GetComponent< ActionCentral >();
				if (targetActionCentral != null)
				{
					targetActionCentral.DoAction(DamageAction.WeaponFire(owner.Soldier, targetSoldier, brawlDamage, DamageAction.EDoDamage.WhenActivated));
				}
			}
			
			return true;
		}
	}
}
