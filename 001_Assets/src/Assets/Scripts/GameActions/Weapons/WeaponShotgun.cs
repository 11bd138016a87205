/*
 * Replaces the gun's shot effects with a muzzle flash and a spread of trail effects, all drawn
 * level with the muzzle.
 */
using UnityEngine;

public class WeaponShotgun : WeaponGun
{
	[Tooltip("Number of trails effects per shot")]
	public int _TrailEffectsPerShot = 6;
	public float _SpreadRadius = 1.5f;

	protected override string TAG()
	{ 
		return "WeaponShotgun: ";
	}

	protected override void PlayShotEffects(Vector3 targetPosition)
	{
		PlayMuzzleEffectParticles();
		float targetDistance = Vector3.Distance(targetPosition, MuzzleShotObjectHolder.transform.position);
		for (int i = 0; i < _TrailEffectsPerShot; i++)
		{
			// Scatter grows with range: at 10 m with a radius of 1.5, a trail can end up to 15 m
			// from the target. Height is then flattened to the muzzle's.
			Vector3 spreadTargetPosition = targetPosition + Random.insideUnitSphere * _SpreadRadius * targetDistance;
			spreadTargetPosition.y = MuzzleShotObjectHolder.transform.position.y;
			EffectsManager.Get().SpawnTrailEffect(MuzzleShotObjectHolder.transform.position, spreadTargetPosition, _MuzzleEffectTrailProperties);
		}
	}
}
