/*
 * Holds the timing, trail and impact effects shared by thrown weapons whose motion a subclass
 * drives. ThrowWeapon sets up the trail and starts a coroutine that calls OnApproach at 85% of the
 * given time and the subclass's OnImpact at the end, then destroys the object. LateUpdate reads
 * GetVelocity to place trail particles, optionally face the travel direction, and darken the trail
 * tint after approach. The two-argument OnImpact fires _OnImpact before the sound and particles.
 */
using UnityEngine;
using System.Collections;

namespace Our
{
	public abstract class WeaponThrowableBase : Weapon
	{
		private const string TAG = "WeaponThrowableBase: ";
		
		[SerializeField]
		public GameObject _ImpactParticlesPrefab;

		[SerializeField]
		public GameObject _TrailParticlesPrefab;

		[SerializeField]
		public string _ImpactSoundID = string.Empty;

		[SerializeField]
		public float _TrailDistance = 0.3f;

		[SerializeField]
		public bool _FaceDirection = false;

		[SerializeField]
		protected bool _UseTintColor = true;

		[HideInInspector]
		public float _CoverReductionEffectiveness = 1.0f;

		private ParticleEffect _TrailParticles;
		private TrailRenderer _TrailRenderer;

		private bool _FadeOutTrail = false;

		public delegate void	OnImpactDelegate(WeaponThrowableBase throwable, Vector3 impactPosition);
		/// <summary>
		/// Listeners run at the start of the two-argument OnImpact, so a subclass that skips that
		/// call never fires them.
		/// </summary>
		public OnImpactDelegate _OnImpact = (throwable, impactPosition) => {};		//Empty delegate so we can skip null checks

		/// <summary>
		/// Read every LateUpdate. Its length scales the trail offset: a speed of 10 with a distance
		/// of 0.3 puts particles 3 units behind.
		/// </summary>
		protected abstract Vector3 GetVelocity();
		protected abstract void OnImpact(Vector3 impactPosition);

		protected void ThrowWeapon(float timeToImpact, bool showTrail, Component target)
		{
			ThrowWeapon(timeToImpact, showTrail, EffectTarget.GetEffectTargetPosition(target, EffectType.Shooting));
		}

		protected void ThrowWeapon(float timeToImpact, bool showTrail, Component target, float coverReductionEffectiveness)
		{
			ThrowWeapon(timeToImpact, showTrail, EffectTarget.GetEffectTargetPosition(target, EffectType.Shooting), coverReductionEffectiveness);
		}

		protected void ThrowWeapon(float timeToImpact, bool showTrail, Vector3 impactPosition)
		{
			ThrowWeapon(timeToImpact, showTrail, impactPosition, 1.0f);
		}

		protected void ThrowWeapon(float timeToImpact, bool showTrail, Vector3 impactPosition, float coverReductionEffectiveness)
		{
			// Also finds a TrailRenderer on child objects.
			_TrailRenderer         = GetComponentInChildren<TrailRenderer>();
			if (!showTrail) {
				if (_TrailRenderer != null)
				{
					_TrailRenderer.enabled = false;
					_TrailRenderer = null;
				}
			} 
			else if(_TrailParticlesPrefab != null)
			{
				_TrailParticles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_TrailParticlesPrefab, gameObject);
			}

			_CoverReductionEffectiveness = coverReductionEffectiveness;

			StartCoroutine(ThrowProgressMessages(timeToImpact, impactPosition));
		}

		protected virtual void OnApproach()
		{
			_FadeOutTrail = true;
		}

		protected virtual void OnImpact(Vector3 impactPosition, float impactParticlesScale)
		{
			_OnImpact(this, impactPosition);

			if (!string.IsNullOrEmpty(_ImpactSoundID))
			{
				TCSoundManager.Get().Play(_ImpactSoundID, transform.position);
			} else
			{
				Debug.LogWarning(TAG + "ImpactSound ID not set on " + gameObject.name, gameObject);
			}

			if (_TrailParticles != null)
			{
				_TrailParticles.ForceStop();
				_TrailParticles.SetDestroyAfterTimeMode(3f);
			}
			
			if (_ImpactParticlesPrefab != null)
			{
				// Unlike WeaponThrowable, impact particles spawn at the object's current position.
				EffectsManager.Get().SpawnParticleEffect(_ImpactParticlesPrefab, transform.position, Quaternion.identity, impactParticlesScale);					
			} else
			{
				Debug.LogWarning(TAG + "Impact ParticleSystem prefab not set on " + gameObject.name, gameObject);
			}
		}

		protected void LateUpdate()
		{
			Vector3 velocity = GetVelocity();

			if (_TrailParticles != null)
			{
				_TrailParticles.transform.position = transform.position - velocity * _TrailDistance;
				_TrailParticles.transform.rotation = Quaternion.LookRotation(-velocity);
			}
			
			if (_FaceDirection)
			{
				transform.rotation = Quaternion.LookRotation(velocity);
			}
			
			if (_FadeOutTrail && _UseTintColor && _TrailRenderer != null)
			{
				// Each frame moves the tint toward black by deltaTime*10 of the remaining gap,
				// about a sixth at 60 fps. Reading .material gives this renderer its own material
				// instance.
				_TrailRenderer.material.SetColor("_TintColor", Color.Lerp(_TrailRenderer.material.GetColor("_TintColor"), Color.black, Time.deltaTime * 10));
			}
		}

		/// <summary>
		/// The two waits add up to timeToImpact, so OnImpact fires on schedule wherever the body
		/// actually is.
		/// </summary>
		private IEnumerator ThrowProgressMessages(float timeToImpact, Vector3 impactPosition)
		{
			yield return new WaitForSeconds(timeToImpact * 0.85f);
			OnApproach();
			yield return new WaitForSeconds(timeToImpact * 0.15f);
			OnImpact(impactPosition);
			Destroy(gameObject);
		}
	}
}
