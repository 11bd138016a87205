/*
 * Extends RequiredComponentsWithID registration by handing the instigator to every
 * AdditionalRequiredComponentsWithIDSource on the same GameObject, each of which then registers
 * its own components through it.
 */
using UnityEngine;

namespace Our
{
public class AdditionalRequiredComponentsWithID : RequiredComponentsWithID
{
	private const string TAG = "AdditionalRequiredComponentsWithID: ";

	////////////////////////////////////////////////////////////////////////////////
	protected override void RegisterComponents(RequiredComponentsWithID instigator)
	{
		Component[] otherComponents = GetComponents(typeof(AdditionalRequiredComponentsWithIDSource));
		if (!otherComponents.IsEmptyOrNull())
		{
			for (int cIdx = 0; cIdx < otherComponents.Length; cIdx++)
			{
				// The cast always succeeds because GetComponents was queried for this type.
				AdditionalRequiredComponentsWithIDSource additionalSource = otherComponents[cIdx] as AdditionalRequiredComponentsWithIDSource;
				additionalSource.RegisterComponentsWithID(instigator);
			}
		}
	}
}
}
