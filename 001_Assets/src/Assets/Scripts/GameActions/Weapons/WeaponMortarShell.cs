/*
 * Fires a simulated mortar shell at a grid-snapped target. While the shell flies, a detached
 * marker shows the landing point. On impact it deals either a short-ranged explosion with splash
 * or point damage. The Throw overloads resolve a component to its shooting target, snap that to
 * the active grid's closest cell, and default splash to 0 and cover reduction to 1. They then
 * store the damage and hand off to the simulated throw. The marker is hidden in Awake and
 * destroyed with the shell.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	public class WeaponMortarShell : WeaponThrowableSimulated
	{
		private const	string	TAG					= "WeaponMortarShell: ";

		[SerializeField]
		private	Transform	_TargetIndicator;
		
		[SerializeField]
		private	Vector3		_TargetIndicatorPositionOffset	= Vector3.zero;

		private float _Damage	= 0;
		private float _SplashDamage = 0;

		Animator _Animator;

		public void Throw(Component target, float damage, float speedModifier)
		{
			Throw(target, damage, speedModifier, 1f);
		}

		public void Throw(Component target, float damage, float speedModifier, float coverReductionEffectiveness)
		{
			Vector3 targetLocation		= EffectTarget.GetEffectTargetPosition(target, EffectType.Shooting);
			// The shell lands on the closest cell's world position; if no cell is found, the raw
			// target point is kept.
			GridCell targetCell = CombatSceneController.Get().ActiveGrid.GetClosestCell(targetLocation);
			if (targetCell != null)
				targetLocation = targetCell.GetWorldPos();

			Throw(targetLocation, damage, speedModifier, coverReductionEffectiveness);
		}

		public void Throw(Vector3 targetPosition, float damage, float speedModifier)
		{
			Throw(targetPosition, damage, speedModifier, 1f);
		}

		public void Throw(Vector3 targetPosition, float damage, float speedModifier, float coverReductionEffectiveness)
		{
			Throw(targetPosition, damage, 0f, speedModifier, coverReductionEffectiveness);
		}

		public void Throw(Vector3 targetPosition, float damage, float splashDamage, float speedModifier, float coverReductionEffectiveness)
		{
			_Damage = damage;
			_SplashDamage = splashDamage;

			if (_Animator != null)
			{
				_Animator.SetTrigger("TriggerFire");
			}

			if (_TargetIndicator != null)
			{
				_TargetIndicator.gameObject.SetActive(true);
				// Unparented so the marker stays at the target rather than travelling with the
				// shell.
				_TargetIndicator.parent   = null;
				_TargetIndicator.position = targetPosition + _TargetIndicatorPositionOffset;
				_TargetIndicator.rotation = Quaternion.identity;
				_TargetIndicator.localScale = Vector3.one;
			}
			ThrowWeapon(targetPosition, speedModifier, true, true, coverReductionEffectiveness);
		}

		protected override void OnImpact(Vector3 impactPosition)
        {
			base.OnImpact(impactPosition, 1);
			
			List<DamageAction> damageActions;
			// Splash damage above 0 selects the short-ranged explosion; otherwise an explosion
			// with point-damage falloff deals _Damage.
			if (_SplashDamage > 0)
			{
				damageActions = DamageAction.ShortRangedExplosion(this, impactPosition, _Damage, _SplashDamage);
			} else
			{
				damageActions = DamageAction.Explosion(this, impactPosition, 0, _Damage, ExplosionFalloffType.PointDamage, false);
			}


			for (int t = 0; t < damageActions.Count; t++)
			{
				DamageAction action = damageActions[t];

				ActionCentral centralTarget = action.GetTarget().GetComponent<ActionCentral>();

				if (centralTarget != null)
				{
					centralTarget.DoAction(action);
				}
			}
        }

		protected void Awake()
		{
			_Animator = GetComponent<Animator>();

			if (_TargetIndicator != null)
			{
				_TargetIndicator.gameObject.SetActive(false);									
			}
		}


		protected void OnDestroy()
		{
			if (_TargetIndicator != null)
			{
				Destroy(_TargetIndicator.gameObject);
			}
		}
	}
}
