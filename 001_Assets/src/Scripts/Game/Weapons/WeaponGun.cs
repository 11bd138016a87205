/*
 * Gun weapon that plays shot visuals from a muzzle socket found by name in Start. The visuals are
 * a reusable muzzle particle effect, a rate-limited trail toward the aim point, and a projectile
 * hook that subclasses fill in. A shot can aim at a component, at a world position, or a set
 * distance along the muzzle's forward axis. Every path reads MuzzleShotObjectHolder, so Start must
 * have found the socket before any shot.
 */
using UnityEngine;

public class WeaponGun : Weapon
{
	//	FIELDS
   /////////////////////////////////////////

	[Tooltip("Name of the object holder (socket) for muzzle particle effect.")]
    public string _MuzzleShotObjectHolderName;
    public GameObject _MuzzleShotEffectPrefab;
    public EffectsManager.TrailEffectProperties _MuzzleEffectTrailProperties;
    [Tooltip("Maximum number of trail effects spawned per second by this weapon.")]
    public int _TrailEffectSpawnRate = 2;

	protected ParticleEffect _CachedMuzzleShotParticleEffect;
    /// <summary>
    /// Time since level load at which the last trail spawned, compared against in
    /// PlayMuzzleEffectTrails.
    /// </summary>
    protected float _LastTrailSpawnTime;


    [SerializeField]
    protected GameObject _ProjectilePrefab;

	//
	//	PROPERTIES
	/////////////////////////////////////////

	public GameObject MuzzleShotObjectHolder
	{
		get;
		protected set;
	}

    public bool SpawnsProjectile
    {
        get
        {
            return _ProjectilePrefab != null;
        }
    }


    //
    //  MONOBEHAVIOUR
    /////////////////////////////////////////

    protected override string TAG()
    {
        return "WeaponGun: ";
    }

    protected virtual void Start()
    {
        // Searches from this transform for the named socket; if it is not found, the code only
        // logs and MuzzleShotObjectHolder stays null.
        Transform muzzleObjectHolder = Our.TransformExtensions.Search(transform, _MuzzleShotObjectHolderName);
        if (muzzleObjectHolder != null)
        {
            MuzzleShotObjectHolder = muzzleObjectHolder.gameObject;
        }
        else
        {
            Debug.LogError(TAG() + "Muzzle effect holder object " + _MuzzleShotObjectHolderName + " not found!");
        }
    }


    //
    //	WEAPON VISUALS
    /////////////////////////////////////////

    protected virtual void PlayMuzzleEffectTrails(Vector3 endWorldPosition)
    {
        // With rate 2 the interval is 0.5 s: a shot 0.3 s after the last trail spawns none, while
        // a shot 0.6 s after spawns one and resets the timer.
        if (Time.timeSinceLevelLoad - _LastTrailSpawnTime > (1.0f / _TrailEffectSpawnRate))
        {
			EffectsManager.Get().SpawnTrailEffect(MuzzleShotObjectHolder.transform.position, endWorldPosition, _MuzzleEffectTrailProperties);
			_LastTrailSpawnTime = Time.timeSinceLevelLoad;
        }
    }

	protected virtual void PlayMuzzleEffectParticles()
	{
		// The first shot spawns a persistent effect under the muzzle and caches it, and later
		// shots replay that cached effect.
		if (_CachedMuzzleShotParticleEffect != null)
		{
			_CachedMuzzleShotParticleEffect.ForcePlay();
		}
		else
		{
			_CachedMuzzleShotParticleEffect = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_MuzzleShotEffectPrefab, MuzzleShotObjectHolder);
			_CachedMuzzleShotParticleEffect.SetDontDestroyMode();
		}
	}

    /// <summary>
    /// Empty here and overridden by WeaponCannon; both aiming paths call it after the trail.
    /// </summary>
    protected virtual void SpawnProjectile(Vector3 targetPosition)
    {
    }

    public void PlayShotEffects(Component target)
    {
        // A null component plays nothing at all.
        if (target == null) return;

        PlayShotEffects(Our.EffectTarget.GetEffectTargetPosition(target, Our.EffectType.Shooting));
    }

    protected virtual void PlayShotEffects(Vector3 targetPosition)
    {
        PlayMuzzleEffectParticles();

        Vector3 targetPositionAtMuzzleHeight = targetPosition;
        // The aim point is flattened to muzzle height so that the trail and projectile travel
        // level.
        targetPositionAtMuzzleHeight.y = MuzzleShotObjectHolder.transform.position.y;
        PlayMuzzleEffectTrails(targetPositionAtMuzzleHeight);
        SpawnProjectile(targetPositionAtMuzzleHeight);
    }

    public virtual void PlayShotEffects(float distance)
    {
        PlayMuzzleEffectParticles();

        // The direction is the muzzle holder's forward axis, so distance 8 aims 8 units straight
        // ahead of the muzzle.
        Vector3 cannonDirection = MuzzleShotObjectHolder.transform.rotation * Vector3.forward;
        Vector3 targetPosition = MuzzleShotObjectHolder.transform.position + (cannonDirection * distance);

        PlayMuzzleEffectTrails(targetPosition);
        SpawnProjectile(targetPosition);
    }
}
