/*
 * Implements RegisterComponents from RequiredComponentsWithID by passing the instigator to every
 * PrefabRequiredComponentsWithIDSource on this GameObject, which each register their components.
 */
using UnityEngine;

namespace Our
{
    public class PrefabRequiredComponentsWithID : RequiredComponentsWithID
    {
        private const string TAG = "PrefabRequiredComponentsWithID: ";

        protected override void RegisterComponents(RequiredComponentsWithID instigator)
        {
            var comps = GetComponents(typeof(PrefabRequiredComponentsWithIDSource));
            if(comps.IsEmptyOrNull() == false)
            {
                for(var q = 0; q < comps.Length; q++)
                {
                    var comp = comps[q] as PrefabRequiredComponentsWithIDSource;
                    // Components are called in the order GetComponents returns them.
                    comp.RegisterComponentsWithID(instigator);
                }
            }
        }
    }
}
