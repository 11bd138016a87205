/*
 * Subclasses WeaponThrowable and overrides its abstract impact handler; its own Throw overloads
 * and OnImpact do nothing when called.
 */
using UnityEngine;

namespace Our
{
	public class WeaponRocket : WeaponThrowable
	{
		/// <summary>
		/// Prefix placed in front of the base class's warning and error log lines for this object.
		/// </summary>
		protected override string TAG()
		{
			return "WeaponRocket: ";
		}
		
		public void Throw(Vector3 impactPosition, float explosionRadius, float primaryDamage, float secondaryDamageMultiplier, int secondaryExplosions)
		{
		}

		public void Throw(Vector3 impactPosition, float explosionRadius, float primaryDamage)
		{
		}

		protected override void OnImpact(Vector3 impactPosition)
		{
		}
	}
}
