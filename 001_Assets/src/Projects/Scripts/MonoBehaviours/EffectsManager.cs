/*
 * Scene-wide service for spawning visual effects: particle effects from prefabs and line trail
 * effects between two points. Awake publishes the instance behind the static Get and creates two
 * holder objects at the world origin that parent unattached effects. Each spawned particle effect
 * gets a ParticleEffect component and is added to a registry list, which UnregisterParticleEffect
 * removes it from. Overloads that take a target component resolve the spawn pose through
 * EffectTarget, defaulting to the Particles effect type.
 */
using System.Collections.Generic;

using UnityEngine;

using Our;

public class EffectsManager : MonoBehaviour
{
    #region Types
    /// <summary>
    /// Per-trail settings passed to TrailEffect.Init; _Speed also divides the start-to-end distance
    /// that is passed to Hit.
    /// </summary>
    [System.Serializable]
    public class TrailEffectProperties
    {
        #region Member Variables
        public Material _Material;
        public float _Speed = 100f;
        public float _Length = 10f;
        public float _StartWidth = 0.02f;
        public float _EndWidth = 0.05f;
        #endregion
    }
    #endregion

    #region Constants
    private const string TAG = "EffectsManager: ";

    private const EffectType _DefaultEffectType = EffectType.Particles;
    #endregion

    #region Editor - Assinged
    [SerializeField]
    protected List<ParticleEffect> _ParticleEffects;
    #endregion

    #region Member Variables
    private static EffectsManager _Instance;

    private GameObject _TrailEffectsHolderObject;
    private GameObject _ParticleEffectsHolderObject;
    #endregion

    #region MonoBehaviour Functions
    private void Awake()
    {
        // A later instance replaces an earlier one without warning.
        _Instance = this;
        // Replaces the list assigned in the Inspector, so the registry always starts empty.
        _ParticleEffects = new List<ParticleEffect>();

        _TrailEffectsHolderObject = new GameObject("trail_effects_holder");
        // The holders sit at the origin with identity rotation, so parenting an effect to them
        // leaves its world pose unchanged.
        _TrailEffectsHolderObject.transform.position = Vector3.zero;
        _TrailEffectsHolderObject.transform.rotation = Quaternion.identity;
        _ParticleEffectsHolderObject = new GameObject("particle_effects_holder");
        _ParticleEffectsHolderObject.transform.position = Vector3.zero;
        _ParticleEffectsHolderObject.transform.rotation = Quaternion.identity;
    }
    #endregion

    #region Public Functions
    public static EffectsManager Get()
    {
        if(_Instance == null)
        {
            // Only logs; callers still receive null.
            Debug.Log("No Effects Manager available. Check GameController object!");
        }

        return _Instance;
    }

    protected bool RegisterParticleEffect(ParticleEffect particleEffect)
    {
        // Duplicates are rejected, so an effect appears at most once in the registry.
        if(_ParticleEffects.Contains(particleEffect))
        {
            Debug.LogWarning("EffectsManager: ParticleEffect already registered!");
            return false;
        }

        _ParticleEffects.Add(particleEffect);

        return true;
    }

    public bool UnregisterParticleEffect(ParticleEffect particleEffect)
    {
        return _ParticleEffects.Remove(particleEffect);
    }

    public ParticleEffect SpawnParticleEffect(GameObject effectPrefab, Vector3 worldPosition,
        Quaternion worldRotation)
    {
        return SpawnParticleEffect(effectPrefab, worldPosition, worldRotation, 1.0f);
    }

    public ParticleEffect SpawnParticleEffect(GameObject effectPrefab, Vector3 worldPosition,
        Quaternion worldRotation, float scale)
    {
        if (effectPrefab == null)
            return null;

        GameObject thisEffect = Instantiate(effectPrefab, worldPosition, worldRotation) as GameObject;
        if (thisEffect != null)
        {
            thisEffect.name = "particle_effect_" + thisEffect.name;
            // Scale multiplies the prefab's own local scale, so 2 doubles it.
            thisEffect.transform.localScale *= scale;
            // Parenting under the holder keeps the world position and rotation given at
            // instantiation.
            thisEffect.transform.parent = _ParticleEffectsHolderObject.transform;

            // A new ParticleEffect is added to the instance even if the prefab already has one.
            ParticleEffect particleEffect = thisEffect.AddComponent<ParticleEffect>();
            RegisterParticleEffect(particleEffect);
            return particleEffect;
        }

        return null;
    }

    public ParticleEffect SpawnParticleEffect(GameObject effectPrefab, Component target, EffectType effectType)
    {
        // Spawns at the target's resolved pose but does not follow the target afterward.
        Transform targetTransform = EffectTarget.GetEffectTargetTransform(target, effectType);
        return SpawnParticleEffect(effectPrefab, targetTransform.position, targetTransform.rotation);
    }

    public ParticleEffect SpawnParticleEffect(GameObject effectPrefab, Component target, EffectType effectType,
        float scale)
    {
        Transform targetTransform = EffectTarget.GetEffectTargetTransform(target, effectType);
        return SpawnParticleEffect(effectPrefab, targetTransform.position, targetTransform.rotation, scale);
    }

    public ParticleEffect SpawnParticleEffect(GameObject effectPrefab, Component target)
    {
        return SpawnParticleEffect(effectPrefab, target, _DefaultEffectType);
    }

    public ParticleEffect SpawnParticleEffect(GameObject effectPrefab, Component target, float scale)
    {
        return SpawnParticleEffect(effectPrefab, target, _DefaultEffectType, scale);
    }

    public ParticleEffect SpawnParticleEffect<EffectHandler>(GameObject effectPrefab, GameObject attachTo,
        EffectType effectType)
        where EffectHandler : ParticleEffect
    {
        GameObject thisEffect = Instantiate(effectPrefab) as GameObject;
        if (thisEffect != null)
        {
            // This overload parents the effect to the resolved target so it moves with it, centred
            // on that transform and keeping the prefab's local rotation.
            thisEffect.transform.parent = EffectTarget.GetEffectTargetTransform(attachTo, effectType);
            thisEffect.transform.localPosition = Vector3.zero;
            thisEffect.transform.localRotation = effectPrefab.transform.localRotation;
            thisEffect.name = "particle_effect_" + thisEffect.name;

            // EffectHandler lets callers attach a ParticleEffect subclass instead of the base
            // type.
            ParticleEffect particleEffect = thisEffect.AddComponent<EffectHandler>() as ParticleEffect;
            RegisterParticleEffect(particleEffect);
            return particleEffect;
        }

        return null;
    }

    public ParticleEffect SpawnParticleEffect<EffectHandler>(GameObject effectPrefab, GameObject attachTo)
        where EffectHandler : ParticleEffect
    {
        return SpawnParticleEffect<EffectHandler>(effectPrefab, attachTo, _DefaultEffectType);
    }

    public TrailEffect SpawnTrailEffect(Vector3 startWorldPosition, Vector3 endWorldPosition, TrailEffectProperties properties)
    {
        Vector3 direction = (endWorldPosition - startWorldPosition).normalized;

        // Spawn a TrailEffect object (which replaces the object completely)
        GameObject trailEffect = new GameObject("trail_effect_" + properties._Material.name);
        // The object is named after the material, so properties._Material must be set.
        trailEffect.transform.parent = _TrailEffectsHolderObject.transform;
        trailEffect.transform.localScale = Vector3.one;
        trailEffect.transform.position = startWorldPosition;
        trailEffect.transform.rotation = Quaternion.LookRotation(direction);

        // Set up rigidbody (used for collision detection)
        trailEffect.AddComponent<Rigidbody>();
        // Gravity is off so physics does not pull the trail off its line.
        trailEffect.GetComponent<Rigidbody>().useGravity = false;

        // Set up script
        TrailEffect trailEffectScript = trailEffect.AddComponent<TrailEffect>();
        // Init runs before the linecast, so the trail is set up whether or not anything is hit.
        trailEffectScript.Init(properties, direction);

        // Calculate destination
        RaycastHit hit;
        // Only the first collider between the two points is reported; with no hit, Hit is never
        // called.
        if (Physics.Linecast(startWorldPosition, endWorldPosition, out hit))
        {
            // Passes the full start-to-end distance over speed, not the distance to the hit point;
            // 50 units at speed 100 gives 0.5.
            trailEffectScript.Hit(hit, Vector3.Distance(startWorldPosition, endWorldPosition) / properties._Speed);
        }
        return trailEffectScript;
    }
    #endregion
}
