/*
 * Deals the burst-fire data's damage to any damage receiver that has an ActionCentral, then plays
 * the gun's shot effects toward the action's transform target and plays the shot sound. It returns
 * true whether or not a hit was made, so each trigger counts as executed.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System;

namespace Our
{
	public class SpecialAbilityBurstFire : SpecialAbilityBase
	{
		private const string TAG = "SpecialAbilityBurstFire: ";

		public SpecialAbilityBurstFireData BurstFireData
		{
			get => SpecialAbilityDataBase as SpecialAbilityBurstFireData;
		}

		public override bool ExecuteSpecialAblity(SoldierSpecialAbilityHandler owner)
		{
			var targetSoldier = owner.CurrentSpecialAbilityAction.Target as IDamageReceiver;
			// The null-conditional gives null for a missing target, which skips the hit below.
			ActionCentral targetActionCentral = owner.CurrentSpecialAbilityAction.Target?.ActionCentral;
			if (targetSoldier != null && targetActionCentral != null)
			{
				float specialAbilityDmg = BurstFireData._Damage;
				targetActionCentral.DoAction(DamageAction.WeaponFire(owner.Soldier, targetSoldier, specialAbilityDmg, DamageAction.EDoDamage.WhenActivated));
				
				var weapon = owner.Soldier.weaponHolder.GetComponentInChildren<WeaponGun>();
				weapon.PlayShotEffects(owner.CurrentSpecialAbilityAction.AbilityTransformTarget);
				owner.Soldier.AudioHandler.PlayShot();
			}
			
			return true;
		}
	}
}
