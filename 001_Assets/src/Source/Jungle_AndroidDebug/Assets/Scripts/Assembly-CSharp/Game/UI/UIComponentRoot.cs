using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// DefenseGameplayScreen lays out its buttons from the anchored position of this ancestor.
	/// </summary>
	public class UIComponentRoot : MonoBehaviour
	{
		const string TAG = "UIComponentRoot: ";     // Tag for logging in console.
	}
}
