/*
 * Throws a grenade on the default spinning 60-degree arc. On impact, each returned damage action
 * whose target has an ActionCentral is applied, then the shared impact sound and particles play.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	public class WeaponShortRangedGrenade : WeaponThrowable
	{
		private const	string	TAG					= "WeaponShortRangedGrenade: ";

		private	float		_MainDamage		= 0f;
		private	float		_SplashDamage	= 0f;

		public void Throw(Vector3 targetImpactPosition, float mainDamage, float splashDamage)
		{
			// Stored before the throw because OnImpact reads them when the flight ends.
			_MainDamage = mainDamage;
			_SplashDamage = splashDamage;

			base.Throw(targetImpactPosition);
		}

		protected override void OnImpact(Vector3 impactPosition)
        {
			List<DamageAction> damageActions = DamageAction.ShortRangedExplosion(this, impactPosition, _MainDamage, _SplashDamage);

			for (int index = 0; index < damageActions.Count; index ++)
			{
				DamageAction	damageAction	= damageActions[index];
				MonoBehaviour	target			= damageAction.GetTarget();

				if (target != null)
				{
					ActionCentral	targetActionCentral	= target.GetComponent<ActionCentral>();
					
					if (targetActionCentral != null)
					{
						targetActionCentral.DoAction(damageAction);
					}
				}
			}

			base.OnImpact(impactPosition, 1);
        }
	}
}
