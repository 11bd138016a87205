using UnityEngine;

namespace Our.UI
{
	/// <summary> 
	/// UI Screen Blocker used for Unity UI.
	/// </summary>
	public class UnityUIEventScreenBlocker : BaseEventScreenBlocker
	{
		const string TAG = "UnityUIEventScreenBlocker: ";     // Tag for logging in console.

		//----------------------------------------------
		//		Internals
		//----------------------------------------------
		Transform   _Transform;
		[SerializeField]
		bool        _WorldPositionStays = false;

		//----------------------------------------------
		//		Inheritance - Called by base class
		//----------------------------------------------

		protected override void EnableScreenBlocker(Transform blockingScreen)
		{
			if (_Transform == null)
				_Transform = transform;

			_Transform.SetParent(blockingScreen.parent, _WorldPositionStays);
			// This places the blocker directly before the screen so it renders behind it. If the
			// blocker already sits earlier under the same parent, the screen's index drops by one
			// once the blocker moves. Blocker 1 and screen 3 give blocker 2 and screen 3.
			int index = blockingScreen.GetSiblingIndex();
			if (_Transform.GetSiblingIndex() < index)
				--index;
			_Transform.SetSiblingIndex(index);

			gameObject.SetActive(true);
		}

		protected override void DisableScreenBlocker()
		{
			// Remove blocker
			gameObject.SetActive(false);
		}
	}
}
