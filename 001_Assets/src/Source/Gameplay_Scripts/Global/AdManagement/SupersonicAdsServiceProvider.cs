/*
 * Rewarded-video provider built on the Supersonic SDK, kept as one persistent instance. Initialize
 * starts the SDK once with the app key for the current platform. SDK events, subscribed while
 * enabled, are each queued to ThreadingHelper and then update shared flags in the matching Impl
 * method. A Show stores a callback and presets the result to Skipped; the reward event upgrades
 * the result to Completed, and the close event clears the showing flag and hands the result to the
 * stored callback.
 */
namespace Our
{
    using System;

    using UnityEngine;

    public class SupersonicAdsServiceProvider : MonoBehaviour, IAdServiceProvider
    {
        private const string TAG = "SupersonicAdsServiceProvider: ";

        private static SupersonicAdsServiceProvider _Instance;

        //For application developers testing purposes. Allows easier testing of offer wall, rewarded video and interstitial with a click of the button
        //in an anroid activity. Validation is done in runtime if needed withot the need for this button.
        [SerializeField] private bool _ValidateIntegration;

        //This value will designate whether we are still in the process of initalizing the SDK or not.
        private bool _Initalizing;
        /// <summary>
        /// Set only by the init-success event and cleared by the init-fail event. IsReady requires
        /// it, so no ad shows before the SDK confirms initialization.
        /// </summary>
        private bool _Initialized;

        private bool _IsAdShowing;
        /// <summary>
        /// Reset to Skipped by each Show that starts an ad. It becomes Completed only if the reward
        /// event arrives before the close event.
        /// </summary>
        private DisplayAdResult _DisplayResult;
        /// <summary>
        /// Replaced on each Show that starts an ad, and set to null by the overload without a
        /// callback. It is read when the close event arrives.
        /// </summary>
        private Action<DisplayAdResult> _OnAdFinishedCallback;

        [SerializeField]
        private string _AndroidKey = "YOUR_ANDROID_APP_KEY";
        [SerializeField]
        private string _IosKey = "YOUR_IOS_APP_KEY";

        // <summary>Returns an instance of the ads service provider.</summary>
        public static SupersonicAdsServiceProvider Get()
        {
            return _Instance;
        }

        void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Debug.Log("SupersonicAdsServiceProvider: Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
                DestroyImmediate(gameObject);
                return;
            }
        }

        //-------------------------------------------------------------------------
        // IAdServiceProvider methods
        //-------------------------------------------------------------------------

        public void Initialize()
        {
            // Repeated calls return here while initialization is in flight or done. After a fail
            // event both flags are false again, so a later call can retry.
            if (_Initalizing || _Initialized)
            {
                return;
            }

            _Initalizing = true;

            string appKey = null;
            // Only iPhone and Android players get a key; every other platform leaves appKey null.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                appKey = _IosKey;
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                appKey = _AndroidKey;
            } 

            //IMPORTANT !!!! This function (this function) expects your user id to be stored in the system variable SystemInfo.deviceUniqueIdentifier. 
            //Changing this variable will cause problems.
            //userId should be a unique and persistant identifier (Sha1, Md5) about 32 chars
            if (appKey.IsEmptyOrNull())
            {
                Debug.LogWarning("SupersonicAdsServiceProvider: Ads service provider not supported on this runtime platform.");
                return;
            }

            // Started before the rewarded-video initialization below.
            Supersonic.Agent.start();

            if (_ValidateIntegration)
            {
                Supersonic.Agent.validateIntegration();
            }

            Supersonic.Agent.reportAppStarted();
            // Passes the device's unique identifier as the user id. The outcome arrives later
            // through the init success or fail event, not as a return value.
            Supersonic.Agent.initRewardedVideo(appKey, SystemInfo.deviceUniqueIdentifier);
            Supersonic.Agent.shouldTrackNetworkState(true);
        }

        /// <summary>
        /// Subscriptions live only while the component is enabled; OnDisable removes the same
        /// handlers, so a disabled provider ignores SDK events.
        /// </summary>
        void OnEnable()
        {
            SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
            SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
            SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
            SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        }

        void OnDisable()
        {
            SupersonicEvents.onRewardedVideoInitSuccessEvent -= RewardedVideoInitSuccessEvent;
            SupersonicEvents.onRewardedVideoInitFailEvent -= RewardedVideoInitFailEvent;
            SupersonicEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
            SupersonicEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
            SupersonicEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
        }

        private void RewardedVideoInitSuccessEvent()
        {
            // The SDK handler does no work itself. It queues the Impl method through
            // ThreadingHelper, so flag changes and callbacks run from that queue.
            ThreadingHelper.Get().QueueOnMainThread(() =>
            {
                RewardedVideoInitSuccessEventImpl();
            });
        }

        private void RewardedVideoInitSuccessEventImpl()
        {
            Debug.Log("SupersonicAdsServiceProvider: Received event: RewardedVideoInitSuccessEvent");

            _Initalizing = false;
            _Initialized = true;
        }

        private void RewardedVideoInitFailEvent(SupersonicError obj)
        {
            ThreadingHelper.Get().QueueOnMainThread(() =>
            {
                RewardedVideoInitFailEventImpl(obj);
            });
        }

        private void RewardedVideoInitFailEventImpl(SupersonicError obj)
        {
            Debug.LogError("SupersonicAdsServiceProvider: Received event: RewardedVideoInitFailEvent. Error code: " + obj.getErrorCode() + " Description: " + obj.getDescription());

            _Initalizing = false;
            _Initialized = false;
        }

        private void RewardedVideoAdOpenedEvent()
        {
            ThreadingHelper.Get().QueueOnMainThread(() =>
            {
                RewardedVideoAdOpenedEventImpl();
            });
        }

        private void RewardedVideoAdOpenedEventImpl()
        {
            Debug.Log("SupersonicAdsServiceProvider: Received event: RewardedVideoAdOpenedEvent");

            // Blocks IsReady until the close event clears it, so a second Show during playback
            // does nothing or reports Failed.
            _IsAdShowing = true;
        }
        private void RewardedVideoAdRewardedEvent(SupersonicPlacement obj)
        {
            ThreadingHelper.Get().QueueOnMainThread(() =>
            {
                RewardedVideoAdRewardedEventImpl(obj);
            });
        }

        private void RewardedVideoAdRewardedEventImpl(SupersonicPlacement obj)
        {
            Debug.Log("SupersonicAdsServiceProvider: Received event: RewardedVideoAdRewardedEvent");

            // Example: Show sets Skipped, opened, rewarded sets Completed, then closed, and the
            // callback gets Completed. Closing without the reward event leaves Skipped.
            _DisplayResult = DisplayAdResult.Completed;
        }

        private void RewardedVideoAdClosedEvent()
        {
            ThreadingHelper.Get().QueueOnMainThread(() =>
            {
                RewardedVideoAdClosedEventImpl();
            });
        }

        private void RewardedVideoAdClosedEventImpl()
        {
            Debug.Log("SupersonicAdsServiceProvider: Received event: RewardedVideoAdClosedEvent");

            _IsAdShowing = false;

            if (_OnAdFinishedCallback != null)
            {
                // The stored callback is not cleared here.
                _OnAdFinishedCallback(_DisplayResult);
            }
        }

        public bool IsReady(string adType)
        {
            // Ignores adType; readiness needs confirmed initialization, no ad currently open, and
            // a rewarded video reported available by the SDK.
            return (_Initialized && !_IsAdShowing && Supersonic.Agent.isRewardedVideoAvailable());
        }

        public void Show(string adType)
        {
            // When not ready this overload does nothing at all, with no callback and no result.
            if (IsReady(adType))
            {
                _DisplayResult = DisplayAdResult.Skipped;
                _OnAdFinishedCallback = null;

                Supersonic.Agent.showRewardedVideo();
            }
        }

        public void Show(string adType, Action<DisplayAdResult> OnAdFinished)
        {
            if (IsReady(adType))
            {
                _DisplayResult = DisplayAdResult.Skipped;
                _OnAdFinishedCallback = OnAdFinished;

                Supersonic.Agent.showRewardedVideo();
            }
            else if (OnAdFinished != null)
            {
                // Reports Failed synchronously, before returning, when no ad can start; nothing is
                // stored for the close event.
                OnAdFinished(DisplayAdResult.Failed);
            }
        }

        public bool IsShowing
        {
            get { return _IsAdShowing; }
        }

        public bool IsSupported
        {
            // Depends only on the platform, so it can be true while IsReady is still false before
            // initialization completes.
            get { return (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer); }
        }
    }
}
