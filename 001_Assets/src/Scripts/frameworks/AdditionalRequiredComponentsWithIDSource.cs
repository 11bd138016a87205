/*
 * Abstract base for components called by AdditionalRequiredComponentsWithID during registration:
 * RequireComponent keeps that component beside it, Awake caches it, and RegisterComponentsWithID
 * swaps in the instigator before calling the subclass hook.
 */
using UnityEngine;

namespace Our
{
////////////////////////////////////////////////////////////////////////////////
[RequireComponent(typeof(AdditionalRequiredComponentsWithID))]
public abstract class AdditionalRequiredComponentsWithIDSource : MonoBehaviour
{
private const string TAG = "AdditionalRequiredComponentsWithIDSource: ";

protected RequiredComponentsWithID _ComponentsWithID;

protected abstract void OnRegisterComponentsWithID();

public void RegisterComponentsWithID(RequiredComponentsWithID instigator)
{
	// Assigned first so that the subclass hook already sees the instigator.
	_ComponentsWithID = instigator;
	OnRegisterComponentsWithID();
}

public void UpdateComponentsWithIDReference()
{
	_ComponentsWithID = GetComponent<AdditionalRequiredComponentsWithID>();
}

protected void Awake()
{
	_ComponentsWithID = GetComponent<AdditionalRequiredComponentsWithID>();
}

}
}
