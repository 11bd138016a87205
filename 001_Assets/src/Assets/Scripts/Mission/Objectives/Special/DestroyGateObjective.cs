using UnityEngine;
using System;
using System.Collections;
using UnityEngine.SceneManagement;

namespace Our
{

[RequireComponent(typeof(DestructableObjective))]
[RequireComponent(typeof(TimedObjective))]
public class DestroyGateObjective : Objective
{
    private const string TAG = "DestroyGateObjective: ";
    private static DestroyGateObjective _Instance;

    private DestructableObjective _DestructableObjective;
    private TimedObjective _TimedObjective;

    [Tooltip("Maximal health of valut for the mission being considered success although time runs out.")]
    [Range(0.0f, 1.0f)]
    [SerializeField]
    private float _MaxHealthToSuccess = 0.75f; 

    public static DestroyGateObjective Get()
    {
        return _Instance;
    }

    public float GetRelativeDamage()
    {
        // Returns damage from 0 to 1. A relative health of 0.3 gives 0.7.
        return Mathf.Clamp01(1.0f - _DestructableObjective.GetRelativeHealth());
    }

    public override bool Succeeded()
    {
        // Success means both objectives succeed, or time ran out below the health threshold. With
        // the default 0.75, a gate at 70% health counts as success when time fails.
        return (_DestructableObjective.Succeeded() && _TimedObjective.Succeeded()) || 
            (_DestructableObjective.GetRelativeHealth() < _MaxHealthToSuccess && _TimedObjective.Failed());
    }
    
    public override bool Failed()
    {
        // True only when time fails without meeting the health threshold, so Succeeded and Failed
        // are never both true.
        return _TimedObjective.Failed() && !Succeeded();
    }

    protected override IEnumerator HandleCompleted()
    { 
        yield return null;
        //! Game success or failure are now determined in individual game scenes,
        //! a game scene may or may not have a vault or destroyable gate,
        //! maybe eventually there will be a generic game scene controller that 
        //! will deal with general case of game failure or success.
    }
    
    protected void Awake()
    {
        if (_Instance == null)
        {
            _Instance = this;
        }
        else
        {
            Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
            return;
        }

        _DestructableObjective = GetComponent<DestructableObjective>();
        _TimedObjective = GetComponent<TimedObjective>();
    }
}
}
