/*
 * Fires once per animation trigger: it plays the gun's shot effects and sound, then SendDamage
 * applies distance-based damage, scaled by the multiplier, to an interactable soldier target. A
 * missing target is only logged, the effects still play and the method returns true. Only a
 * missing action returns false, which the handler treats as no execution.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System;

namespace Our
{
	public class SpecialAbilityBurstShot : SpecialAbilityBase
	{
		private const string TAG = "SpecialAbilityBurstShot: ";
		
		[Tooltip( "This is DamageMult. per shot, Damage itself comes from AI data. Number of shots is given by the animation." )]
		[SerializeField]
		protected float _DamageMultiplier = 1.5f;

		public override bool ExecuteSpecialAblity(SoldierSpecialAbilityHandler owner)
		{
			if (owner.CurrentSpecialAbilityAction == null)
			{
				Debug.LogError("SpecialAbilityBurstShot: Action is null.");
				// Returning false means the handler neither counts this trigger nor starts the
				// cooldown.
				return false;
			}
			
			if (owner.CurrentSpecialAbilityAction.Target == null)
				Debug.LogError("SpecialAbilityBurstShot needs a target!");
			
			var weapon = owner.Soldier.weaponHolder.GetComponentInChildren<WeaponGun>();
			weapon.PlayShotEffects(owner.CurrentSpecialAbilityAction.AbilityTransformTarget);
			owner.Soldier.AudioHandler.PlayShot();
			
			SendDamage(owner);
			
			return true;
		}
		
		/// <summary>
		/// Virtual, so subclasses can change how damage is delivered while keeping the shot effects
		/// in ExecuteSpecialAblity.
		/// </summary>
		protected virtual void SendDamage(SoldierSpecialAbilityHandler owner)
		{
			Soldier targetSoldier = owner.CurrentSpecialAbilityAction.Target as Soldier;
			if (targetSoldier != null && targetSoldier.IsInteractable())
			{
				float damage = 0.0f;
				
				damage = owner.Soldier.GetDamageOverDistance(targetSoldier);

				// The multiplier scales the distance damage: 20 damage at this distance with the
				// default 1.5 becomes 30.
				damage *= _DamageMultiplier;
				
				ActionCentral targetActionCentral = targetSoldier.GetComponent< ActionCentral >();
				if (targetActionCentral != null)
				{
					targetActionCentral.DoAction(DamageAction.WeaponFire(owner.Soldier, targetSoldier, damage, DamageAction.EDoDamage.WhenActivated));
				}
			}
		}
	}
}
