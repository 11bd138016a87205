/*
 * Supplies the registration step by handing this component to the BaseUnityUIScreen on the same
 * GameObject, which registers its components on it.
 */
using UnityEngine;
using Our.UI;

namespace Our {
	public class ScreenRequiredComponentsWithID : RequiredComponentsWithID {
		const string TAG = "ScreenRequiredComponentsWithID: ";

		protected override void RegisterComponents(RequiredComponentsWithID instigator) {
			GetComponent<BaseUnityUIScreen>().RegisterComponentsWithID(this);
		}
	}
}
