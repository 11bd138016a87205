/*
 * Throws a grenade at a point on a fixed 18-degree arc and, when the flight ends, applies a timed
 * static shock effect to one receiver before playing the shared impact sound and particles.
 */
using UnityEngine;

namespace Our
{
	public class WeaponStaticShockGrenade : WeaponThrowable
	{
		private const string TAG = "WeaponStaticShockGrenade: ";

		[SerializeField]
		protected float _GrenadeAngle = 0.1f;

		protected ISpecialAbilityTarget _Receiver;
		protected SpecialAbilityStaticShockData _StaticShockData;

		public void Throw(Vector3 targetImpactPosition, ISpecialAbilityTarget receiver, SpecialAbilityStaticShockData abilityData)
		{
			_Receiver = receiver;
			_StaticShockData = abilityData;
			// Receiver and data are stored first because OnImpact reads them when the flight ends.
			// PI * 0.1 radians is 18 degrees, and with no torque the body turns to face its
			// velocity.
			base.Throw(targetImpactPosition, Mathf.PI * _GrenadeAngle, false, Vector3.zero, false);
		}

		protected override void OnImpact(Vector3 impactPosition)
		{
			EffectOverTimeStaticShock effect = EffectOverTimeStaticShock.Create(_StaticShockData._Duration, _Receiver, _ImpactParticlesPrefab);
			_Receiver.ActionCentral.DoAction(effect);
			
			base.OnImpact(impactPosition, 1);
		}
	}
}
