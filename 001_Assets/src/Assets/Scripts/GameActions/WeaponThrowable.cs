/*
 * Launches a rigidbody projectile on a ballistic arc toward a point and times its landing by
 * clock, not by collision. Every public Throw overload ends in the ThrowWeapon coroutine. That
 * coroutine sets the starting velocity from CalculateThrowVelocity. It waits 85% of the computed
 * flight time and calls OnApproach, then waits the remaining 15% and calls the subclass's
 * OnImpact, then destroys the object. LateUpdate keeps the trail particles behind the body and,
 * when no spin was applied, turns the body along its velocity.
 */
using UnityEngine;
using System.Collections;

namespace Our
{
	public abstract class WeaponThrowable: Weapon
	{
		public bool		_GroundImpactParticles	= false;

		public GameObject	_ImpactParticlesPrefab;
		public GameObject	_TrailParticlesPrefab;
		
		private ParticleEffect _TrailParticles;
		private TrailRenderer _TrailRenderer;
		
		private bool		_FaceDirection			= false;
		private bool		_FadeOut				= false;

		public string		_ImpactSoundID			= string.Empty;
		public float		_TrailDistance			= 0.3f;

		[HideInInspector]
		public float		_CoverReductionEffectiveness = 1.0f;

		protected Vector3		_CachedImpactPosition;

		/// <summary>
		/// Called once by ThrowWeapon when the flight time has elapsed, just before the object is
		/// destroyed.
		/// </summary>
		protected abstract void OnImpact(Vector3 impactPosition);

		private void LateUpdate()
		{
			// Only the direction is used, so trail particles sit exactly _TrailDistance units
			// behind the body at any speed.
			Vector3 velocity = GetComponent<Rigidbody>().velocity.normalized;
			if (_TrailParticles != null)
			{
				_TrailParticles.transform.position = transform.position - velocity * _TrailDistance;
				_TrailParticles.transform.rotation = Quaternion.LookRotation(-velocity);
			}
			
			// ThrowWeapon sets this only when no torque is applied.
			if (_FaceDirection)
			{
				transform.rotation = Quaternion.LookRotation(velocity);
			}
			
			if (_FadeOut)
			{
			}
		}

		public virtual void Throw(Vector3 impactPosition, float verticalAngle, bool applyTorque, Vector3 torque, bool showTrail)
		{
			Throw(impactPosition, verticalAngle, applyTorque, torque, showTrail, 1.0f);
		}

		public virtual void Throw(Vector3 impactPosition, float verticalAngle, bool applyTorque, Vector3 torque, bool showTrail, float coverReductionEffectiveness)
		{
			StartCoroutine(ThrowWeapon(impactPosition, verticalAngle, applyTorque, torque, showTrail, coverReductionEffectiveness));
		}
		
		public virtual void Throw(Vector3 impactPosition)
		{
			Throw(impactPosition, 1.0f);
		}

		/// <summary>
		/// Default throw: a 60-degree launch (PI/3 radians) with a trail. The spin is half of a
		/// random rotation's Euler angles, so each torque component is up to 180.
		/// </summary>
		public virtual void Throw(Vector3 impactPosition, float coverReductionEffectiveness)
		{
			Vector3							torque			= Random.rotation.eulerAngles * 0.5f;
			
			StartCoroutine(ThrowWeapon(impactPosition, Mathf.PI/3, true, torque, true, coverReductionEffectiveness));
		}
		
		public void Throw(Component target)
		{
			Throw(target, 1.0f);
		}
		
		public void Throw(Component target, float coverReductionEffectiveness)
		{
			// The component is reduced to its shooting target point before the default throw.
			Vector3             	targetPosition			= EffectTarget.GetEffectTargetPosition(target, EffectType.Shooting);

			Throw(targetPosition, coverReductionEffectiveness);
		}
		
		protected virtual void OnImpact(Vector3 impactPosition, float impactParticlesScale)
		{
			if (!string.IsNullOrEmpty(_ImpactSoundID))
			{
				TCSoundManager.Get().Play(_ImpactSoundID, transform.position);
			} else
			{
				Debug.LogWarning(TAG() + "ImpactSound ID not set on " + gameObject.name);
			}

			if (_TrailParticles != null)
			{
				_TrailParticles.ForceStop();
				_TrailParticles.SetDestroyAfterTimeMode(3f);
			}
			
			if (_ImpactParticlesPrefab != null)
			{
				Vector3             flattenedImpactPosition         = transform.position;
				
				if (_GroundImpactParticles)
				{
					flattenedImpactPosition.y                       = 0f;
				}
				
				 // Particles spawn at the target point cached when the throw began, not where the
				 // body currently is.
				 EffectsManager.Get().SpawnParticleEffect(_ImpactParticlesPrefab, _CachedImpactPosition, Quaternion.identity, impactParticlesScale);					
			} else
			{
				Debug.LogWarning(TAG() + "Impact ParticleSystem prefab not set on " + gameObject.name);
			}
		}

		protected virtual void OnApproach()
		{
			_FadeOut		= true;
		}
		
		public IEnumerator ThrowWeapon(Vector3 impactPosition, float verticalAngle, bool applyTorque, Vector3 torque, bool showTrail, float coverReductionEffectiveness)
		{
			// Cached so the two-argument OnImpact can place impact particles at the intended
			// target.
			_CachedImpactPosition = impactPosition;
			_CoverReductionEffectiveness = coverReductionEffectiveness;
			
			if (this.GetComponent<Rigidbody>() == null)
			{
				Debug.LogError(TAG() + "Trying to Throw a weapon without rigidbody.");
				yield break;
			}
			
			_TrailRenderer = GetComponent<TrailRenderer>();
			// Without a trail, any TrailRenderer is switched off and dropped. With a trail,
			// particles from the prefab are spawned on this object and later stopped in OnImpact.
			if (!showTrail)
			{
				if (_TrailRenderer != null)
				{
					_TrailRenderer.enabled = false;
					_TrailRenderer = null;
				}
			} else if(_TrailParticlesPrefab != null)
			{
				_TrailParticles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_TrailParticlesPrefab, gameObject);
			}
			
			float				directionalVelocity;

			Vector3				velocity						= CalculateThrowVelocity(out directionalVelocity, transform.position, impactPosition, verticalAngle);

			GetComponent<Rigidbody>().velocity						= velocity;
			
			if (applyTorque)
				GetComponent<Rigidbody>().AddTorque(torque, ForceMode.Impulse);
			else
			{
				_FaceDirection = true;
				Quaternion rotation = GetComponent<Rigidbody>().rotation;
				rotation.SetLookRotation(GetComponent<Rigidbody>().velocity.normalized);
			}
							
			// Flight time is the straight-line distance divided by horizontal speed, plus 0.01 s.
			// For example, 10 m level at 45 degrees gives a speed of about 9.9 and a horizontal
			// speed of about 7.0, so about 1.44 s: approach at about 1.22 s, impact about 0.22 s
			// later.
			float timeToImpact = Vector3.Distance(impactPosition, transform.position) / directionalVelocity + 0.01f;
			yield return new WaitForSeconds(timeToImpact * 0.85f);
			OnApproach();
			yield return new WaitForSeconds(timeToImpact * 0.15f);
			OnImpact(impactPosition);

			Object.Destroy(gameObject);
		}


		/// <summary>
		/// Uses the flat-ground range formula v = sqrt(R*g / sin 2θ) with R the horizontal
		/// distance, so any height difference is ignored. Direction is the horizontal heading
		/// tilted up by θ, and dVelocity returns the horizontal component v*cosθ. verticalAngle
		/// must lie strictly between 0 and PI/2 radians so sin 2θ is positive.
		/// </summary>
		private Vector3 CalculateThrowVelocity(out float dVelocity, Vector3 sourcePosition, Vector3 targetPosition, float verticalAngle)
		{
			Vector3 direction = targetPosition - sourcePosition;
			direction.y = 0f;
			float directionLenth = direction.magnitude;
			direction.y = directionLenth * Mathf.Tan(verticalAngle);
			
			float velocity = Mathf.Sqrt(directionLenth * Physics.gravity.magnitude / Mathf.Sin(2 * verticalAngle));
			dVelocity = velocity * Mathf.Cos(verticalAngle);
			
			return velocity * direction.normalized;
		}
	}
}
