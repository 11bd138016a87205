/*
 * Base for components that take part in registration with ID. RegisterComponentsWithID records the
 * calling RequiredComponentsWithID and then runs OnRegisterComponentsWithID, the subclass hook
 * that can use that reference. Awake points the stored reference at the
 * PrefabRequiredComponentsWithID that RequireComponent keeps on the same GameObject.
 */
using UnityEngine;
using Our;

namespace Our {
	[RequireComponent(typeof(PrefabRequiredComponentsWithID))]
	public abstract class PrefabRequiredComponentsWithIDSource : MonoBehaviour {
		const string TAG = "PrefabRequiredComponentsWithIDSource: ";
		protected RequiredComponentsWithID _ComponentsWithID;

		public void RegisterComponentsWithID(RequiredComponentsWithID instigator) {
			_ComponentsWithID = instigator;
			OnRegisterComponentsWithID();
		}

		protected abstract void OnRegisterComponentsWithID();

		protected void UpdateComponentsWithID() {
			_ComponentsWithID = GetComponent<PrefabRequiredComponentsWithID>();
		}

		protected void Awake() { UpdateComponentsWithID(); }
	}
}
