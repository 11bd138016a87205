/*
 * Drives a thrown weapon with a ThrowSimulation, stepping it each Update and reporting its
 * velocity to the base class. ThrowWeapon builds the simulation from the object's current forward
 * pitch and a gravity scaled by the speed modifier. It then passes the simulation's remaining time
 * to the base ThrowWeapon, so impact is scheduled for the end of the simulated flight.
 */
using UnityEngine;

namespace Our
{
	public abstract class WeaponThrowableSimulated : WeaponThrowableBase
	{
		private const string TAG = "WeaponThrowableSimulated: ";

		ThrowSimulation _ThrowSimulation;
		ThrowConfiguration _ThrowConfiguration = new ThrowConfiguration();

		protected override Vector3 GetVelocity()
		{
			return _ThrowSimulation.Velocity;
		}

		protected void ThrowWeapon(Component target, float speedModifier, bool showTrail, bool expectDifferentHeights, float coverReductionEffectiveness)
		{
			ThrowWeapon(EffectTarget.GetEffectTargetPosition(target, EffectType.Shooting), speedModifier, showTrail, expectDifferentHeights, coverReductionEffectiveness);
		}

		protected void ThrowWeapon(Component target, float speedModifier, bool showTrail, bool expectDifferentHeights)
		{
			ThrowWeapon(EffectTarget.GetEffectTargetPosition(target, EffectType.Shooting), speedModifier, showTrail, expectDifferentHeights);
		}

		protected void ThrowWeapon(Vector3 targetPosition, float speedModifier, bool showTrail, bool expectDifferentHeights)
		{
			ThrowWeapon(targetPosition, speedModifier, showTrail, expectDifferentHeights, 1.0f);
		}

		protected void ThrowWeapon(Vector3 targetPosition, float speedModifier, bool showTrail, bool expectDifferentHeights, float coverReductionEffectiveness)
		{
			// Enables the component so Update and LateUpdate run during flight.
			enabled = true;

			_ThrowConfiguration._Mode = ThrowConfiguration.Mode.SetAngle;
            // Launch angle is forward's elevation above the horizontal: forward pointing 30
            // degrees up is 60 degrees from up, giving 30.
            _ThrowConfiguration._Angle = 90f - Vector3.Angle(transform.forward, Vector3.up);
			
            _ThrowConfiguration._UsePhysicsGravity = false;
			// A speedModifier of 2 doubles the gravity the simulation uses.
			_ThrowConfiguration._Gravity = Physics.gravity.magnitude * speedModifier;
			
            _ThrowConfiguration._PreferLowerAngle = false;
            _ThrowSimulation = new ThrowSimulation(_ThrowConfiguration, transform, targetPosition, expectDifferentHeights);

			ThrowWeapon(_ThrowSimulation.RemainingTime, showTrail, targetPosition, coverReductionEffectiveness);
		}

		protected void Update()
        {
            if (_ThrowSimulation != null)
            {
                _ThrowSimulation.Update();
            }
        }

		/// <summary>
		/// Skips the base trail and facing update until a simulation exists, since GetVelocity
		/// reads it.
		/// </summary>
		protected void LateUpdate()
		{
			if (_ThrowSimulation != null)
			{
				base.LateUpdate();
			}
		}
	}
}
