/*
 * Tutorial action that succeeds when a soldier activates the ability for the chosen class:
 * explosive grenade for Rifleman, suppress for Machinegunner, scatter shot for Shotgunner. It
 * listens to a static activation event only while enabled.
 */
using UnityEngine;

namespace Our
{
	public class TutorialActionWaitForSpecialAbility : TutorialActionBase
	{
		const string TAG = "TutorialActionWaitForSpecialAbility: ";

		public enum SpecialAbilityType
		{
			Rifleman,
			Machinegunner,
			Shotgunner
		}


		[SerializeField]
		protected SpecialAbilityType _AbilityToWaitFor = SpecialAbilityType.Rifleman;


		protected override void OnEnable()
		{
			base.OnEnable();

			// The event is static, so it is removed again in OnDisable; otherwise a disabled
			// action would keep receiving calls.
			SoldierSpecialAbilityHandler._OnSpecialAbilityActivated += OnAbilityActivated;
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			SoldierSpecialAbilityHandler._OnSpecialAbilityActivated -= OnAbilityActivated;
		}

		private void OnAbilityActivated(SoldierSpecialAbilityHandler ability)
		{
			if (ability.SpecialAbility is SpecialAbilityExplosiveGrenade &&
				_AbilityToWaitFor == SpecialAbilityType.Rifleman)
			{
				SetState(ActionState.Succeeded);
			}

			if (ability.SpecialAbility is SpecialAbilitySuppress &&
				_AbilityToWaitFor == SpecialAbilityType.Machinegunner)
			{
				SetState(ActionState.Succeeded);
			}

			if (ability.SpecialAbility is SpecialAbilityScatterShot &&
				_AbilityToWaitFor == SpecialAbilityType.Shotgunner)
			{
				SetState(ActionState.Succeeded);
			}
		}
	}
}
