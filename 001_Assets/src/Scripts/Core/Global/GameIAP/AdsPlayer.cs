/*
 * Scene singleton that plays a rewarded ad and calls back only when the whole ad was watched.
 * OpenAd stores the callback and icon and marks itself displayed through the component's enabled
 * flag. It then either reports no ad or asks AdsManager to show one, with OnAdFinished handling
 * the result. A completed ad fires the callback, a failed ad also shows the warning, and skipped
 * or failed ads drop the callback.
 */
using UnityEngine;

namespace Our.UI
{
    public class AdsPlayer : MonoBehaviour
    {
        public delegate void OnWholeAdWatchedDelegate();

        const string TAG = "AdsPlayer: ";

        private static AdsPlayer _Instance;

#pragma warning disable 0109
        /// <summary>
        /// Backed by the component's enabled flag, so Start's false disables the component until
        /// OpenAd switches it on.
        /// </summary>
        private bool IsDisplayed { get { return enabled; } set { enabled = value; } }
#pragma warning restore 0109

	    [SerializeField]
	    private GamePurchaseManager.GeneralMessageConfiguration _NoAdsAvailableWarningConfig = new GamePurchaseManager.GeneralMessageConfiguration();

        private OnWholeAdWatchedDelegate _OnWholeAdWatched;
        private Sprite _IconForMessages;
	    
	    public static AdsPlayer Get()
	    {
		    return _Instance;
	    }

        public void OpenAd(OnWholeAdWatchedDelegate onWholeAdWatched, Sprite iconForMessages)
        {
            // A second call only logs this error and then replaces the pending callback.
            if (IsDisplayed)
            {
                Debug.LogError("Displaying ad while another is aleardy displayed.");
            }

	        _OnWholeAdWatched = onWholeAdWatched;
            _IconForMessages = iconForMessages;
	        IsDisplayed = true;

	        if (!IsAdAvailable())
	        {
				// Clearing state comes first; the warning still has its icon because
				// _IconForMessages is not cleared.
				OnSkippedOrFailedAd();
				ShowWarningAboutNoAvailableAds();
	        }
	        else
	        {
		        AdsManager.Get().Show( null, OnAdFinished );
	        }
        }

	    public void ShowWarningAboutNoAvailableAds(Sprite icon)
	    {
			// Writes the icon into the shared config, so it stays set for later messages.
			_NoAdsAvailableWarningConfig._Icon = icon;
			GamePurchaseManager.Get().ShowGeneralMessage( _NoAdsAvailableWarningConfig );
		}

	    private void ShowWarningAboutNoAvailableAds()
	    {
		    ShowWarningAboutNoAvailableAds(_IconForMessages);
	    }

	    public bool IsAdAvailable()
	    {
		    return AdsManager.Get().IsReady(null);
		}

        protected void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError("AdsPlayer: Instance already exists on GameObject: " + gameObject.name);
                return;
            }

			// Runs only for the registered instance, because a duplicate returns before this line.
			AdsManager.Get().Initialize();
        }

        protected void Start()
        {
	        IsDisplayed = false;
        }

        private void OnAdFinished(DisplayAdResult result)
        {
            if (result == DisplayAdResult.Completed)
            {
                OnCompletedAd();
            }
	        else if (result == DisplayAdResult.Failed)
	        {
		        ShowWarningAboutNoAvailableAds();
				OnSkippedOrFailedAd();
	        }
	        else
	        {
		        OnSkippedOrFailedAd();
	        }
        }

		// For debug purpose to display saw ad.
		void OnSawAdDebugButtonClicked()
		{
			OnAdFinished(DisplayAdResult.Completed);
		}

        void OnSkipButtonClicked()
        {
            // Treated as skipped, so the stored callback is dropped without being called.
            OnAdFinished(DisplayAdResult.Skipped);
        }

        private void OnCompletedAd()
        {
            if (!IsDisplayed)
            {
                Debug.LogError("ASSERT");
            }

            // The callback is cleared and IsDisplayed is reset before invoking. A callback that
            // calls OpenAd again therefore installs its new callback without an error and without
            // having it wiped afterwards.
            var callback = _OnWholeAdWatched;
            _OnWholeAdWatched = null;
            IsDisplayed = false;

            if (callback != null)
            {
                callback();
            }
        }

        private void OnSkippedOrFailedAd()
        {
            if (!IsDisplayed)
            {
                Debug.LogError("ASSERT");
            }

            _OnWholeAdWatched = null;
            IsDisplayed = false;
        }
    }
}
