/*
 * Passes each screen event that the base class receives from its parent screen or parent component
 * on to the matching public delegate, so other code can subscribe to this component rather than to
 * the screen. A delegate left unset is skipped.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary> 
	/// Dynamic Screen component that will call events on parent screen
	/// </summary>
	public class DynamicScreenComponent : DynamicScreenComponentBase
	{
		const string TAG = "DynamicScreenComponent: ";					// Tag for logging in console.		
		protected override void OnScreenOpened()
		{
			if (_OnScreenOpened != null)
				_OnScreenOpened();
		}

		protected override void OnScreenOpening()
		{
			if (_OnScreenOpening != null)
				_OnScreenOpening();
		}

		protected override void OnScreenClosed()
		{
			if (_OnScreenClosed != null)
				_OnScreenClosed();
		}

		protected override void OnScreenClosing()
		{
			if (_OnScreenClosing != null)
				_OnScreenClosing();
		}

		protected override void OnScreenBecameVisible()
		{
			if (_OnScreenBecameVisible != null)
				_OnScreenBecameVisible();
		}

		protected override void OnScreenBecameInvisible()
		{
			if (_OnScreenBecameInvisible != null)
				_OnScreenBecameInvisible();
		}
	}
}
