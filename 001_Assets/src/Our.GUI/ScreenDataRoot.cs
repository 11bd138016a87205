/*
 * Opens the parent BaseUnityUIScreen only once this object has had its Start call, and keeps the
 * screen invisible until then. OpenScreenWhenReady activates this object and the parent, stores
 * the parent's CanvasGroup alpha and sets it to 0. If Start has already opened the screen, the
 * alpha is restored straight away. Otherwise a flag is set, and Start restores the alpha and calls
 * OpenScreen.
 */
using UnityEngine;

namespace Our.UI
{
	public class ScreenDataRoot : MonoBehaviour
	{
		private const string TAG = "ScreenDataRoot: ";

		private bool _OpenScreenWhenReady = false;
		private bool _Initialized = false;
		private float _OriginalAlphaValue = 1.0f;

		//-----------------------------------------------------------------------------
		public bool Initialized
		{
			get { return _Initialized; }
		}

		//-----------------------------------------------------------------------------
		public bool IsWaitingToOpen()
		{
			return !_Initialized && _OpenScreenWhenReady;
		}

		//-----------------------------------------------------------------------------
		private void Start()
		{
			// Unity runs Start once, so only the first activation that follows OpenScreenWhenReady
			// opens the screen.
			if (_OpenScreenWhenReady)
			{
				_OpenScreenWhenReady = false;
				_Initialized = true;
				GetParentScreen().CanvasGroup.alpha = _OriginalAlphaValue;
				GetParentScreen().OpenScreen();
			}
		}

		//-----------------------------------------------------------------------------
		public void SetScreenDataActive(bool active)
		{
			// Always enable for a few additional frames to correctly open the screen:
			enabled = true;
			gameObject.SetActive(active);
		}

		//-----------------------------------------------------------------------------
		public void OpenScreenWhenReady()
		{
			enabled = true;
			gameObject.SetActive(true);

			var screenBase = GetParentScreen();
			// The alpha is read before it is zeroed so that Start or the branch below can restore
			// it.
			_OriginalAlphaValue = screenBase.CanvasGroup.alpha;
			screenBase.CanvasGroup.alpha = 0f;
			screenBase.gameObject.SetActive(true);

			if (_Initialized)
			{
				screenBase.CanvasGroup.alpha = _OriginalAlphaValue;
				return;
			}

			_OpenScreenWhenReady = true;
		}

		//-----------------------------------------------------------------------------
		private BaseUnityUIScreen GetParentScreen()
		{
			// Expects the direct parent to carry a BaseUnityUIScreen.
			return transform.parent.GetComponent<BaseUnityUIScreen>();
		}

		//-----------------------------------------------------------------------------
		private void OpenScreen()
		{
		}
	} // class ScreenDataRoot
} // namespace Our.UI
