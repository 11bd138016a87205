/*
 * Implements an ability that launches its target through a flying action, configured from this
 * asset's serialized settings and the soldier's ability data. StartSpecialAbility fills the
 * configuration and prepares the flight for the current target. Each ExecuteSpecialAblity then
 * either launches the target and spawns muzzle particles, or, if the target is missing or is a
 * dead soldier, finishes the flight and ends the action. The return value tells the handler
 * whether to count the trigger and start the cooldown.
 */
using UnityEngine;
using Quanolix.Utility;

namespace Our
{
	public class SpecialAbilityAirBlast : SpecialAbilityBase
	{
		[SerializeField]
		private GameObject _AirBlastParticlesPrefab;
		[SerializeField]
		private GameObject _GroundHitParticlesPrefab;
		[SerializeField]
		private bool _StoppedBySoldier = false;
		[SerializeField]
		private bool _StoppedByCover = false;
		[SerializeField]
		private bool _StoppedByTurret = false;
		[SerializeField]
		private bool _StoppedByPowerGenerator = false;
		[SerializeField]
		private ThrowConfiguration _FlyingConfiguration = new ThrowConfiguration();
		
		/// <summary>
		/// Reused across activations and overwritten in full by PrepareFlyingActionConfiguration at
		/// each start.
		/// </summary>
		private FlyingActionConfiguration _FlyingActionConfiguration = new FlyingActionConfiguration();
		
		private const string TAG = "SpecialAbilityAirBlast: ";
		
		public SpecialAbilityAirBlastData AirBlastData
		{
			get => SpecialAbilityDataBase as SpecialAbilityAirBlastData;
		}

		public override void StartSpecialAbility(SoldierSpecialAbilityHandler owner)
		{
			base.StartSpecialAbility(owner);
			// The configuration must be filled before PrepareFlyingAction uses it.
			PrepareFlyingActionConfiguration();
			_FlyingActionConfiguration.PrepareFlyingAction(owner.Soldier, owner.CurrentSpecialAbilityAction.Target);
		}
		
		public override bool ExecuteSpecialAblity(SoldierSpecialAbilityHandler owner)
		{
			// Only soldiers are checked for being alive; other targets give null here and count as
			// valid.
			IDamageReceiver damageReceiver = owner.CurrentSpecialAbilityAction.Target as Soldier;
			bool applyAbility = owner.CurrentSpecialAbilityAction.Target != null && (damageReceiver == null || damageReceiver.IsAlive());
			if (applyAbility)
			{
				_FlyingActionConfiguration.ExecuteFlyingAction(owner.CurrentSpecialAbilityAction.Target);
				SpawnAirBlastParticles(owner);
			}
			else if (owner.CurrentSpecialAbilityAction.Target != null)
			{
				_FlyingActionConfiguration.FinishFlyingAction(owner.CurrentSpecialAbilityAction.Target);
			}
			
			// A failed execution ends the action itself, and the handler's Update then stops the
			// ability.
			if (!applyAbility)
				owner.CurrentSpecialAbilityAction.Finish(this);
			
			return applyAbility;
		}
		
		private void SpawnAirBlastParticles(SoldierSpecialAbilityHandler owner)
		{
			// Particles appear only when a prefab is set and the soldier holds a gun with a muzzle
			// holder.
			if (_AirBlastParticlesPrefab != null)
			{
				WeaponGun weaponGun = owner.Soldier.WeaponComponent as WeaponGun;
				if (weaponGun != null && weaponGun.MuzzleShotObjectHolder != null)
				{
					EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_AirBlastParticlesPrefab, weaponGun.MuzzleShotObjectHolder);
				}
			}
		}

		private void PrepareFlyingActionConfiguration()
		{
			_FlyingActionConfiguration._FlyingConfiguration = _FlyingConfiguration;
			_FlyingActionConfiguration._GroundHitParticlesPrefab = _GroundHitParticlesPrefab;
			// The travel range comes from the soldier's ability data rather than from this asset.
			_FlyingActionConfiguration._MaxTravelRange = AirBlastData._MaxTravelRange;
			_FlyingActionConfiguration._StoppedBySoldier = _StoppedBySoldier;
			_FlyingActionConfiguration._StoppedByCover = _StoppedByCover;
			_FlyingActionConfiguration._StoppedByTurret = _StoppedByTurret;
			_FlyingActionConfiguration._StoppedByPowerGenerator = _StoppedByPowerGenerator;
		}
	}
}
