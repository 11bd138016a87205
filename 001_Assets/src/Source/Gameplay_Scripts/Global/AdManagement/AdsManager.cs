/*
 * Scene-persistent front for ads. It keeps one instance alive across scenes, and in Awake it picks
 * a concrete IAdServiceProvider from the serialized _AdType. Every IAdServiceProvider member
 * forwards to that provider. Both Show overloads raise OnStartViewingAd before delegating. Each
 * Show also passes RaiseOnAdViewingFinished as part of the completion callback, so
 * OnViewingAdFinished listeners hear every result the provider reports.
 */
namespace Our
{
    using Action = System.Action;
    using System;
    using UnityEngine;

    public class AdsManager : MonoBehaviour, IAdServiceProvider
    {
        private const string TAG = "AdsManager: ";

        /// <summary>
        /// Assigned only in Awake. Only the SUPERSONIC case sets it, so with any other _AdType it
        /// stays null and the forwarding members below would throw.
        /// </summary>
        private IAdServiceProvider currentAdService;
        [SerializeField] private AdServiceType _AdType;
        private static AdsManager _Instance;

        //Events
        private Action _OnStartViewingAd;

        public event Action OnStartViewingAd { add { _OnStartViewingAd += value; } remove { _OnStartViewingAd -= value; } }


        private Action<DisplayAdResult> _OnViewingAdFinished;

        public event Action<DisplayAdResult> OnViewingAdFinished { add { _OnViewingAdFinished += value; } remove { _OnViewingAdFinished -= value; } }


        // <summary>Returns an instance of the ads controller.</summary>
        public static AdsManager Get()
        {
            return _Instance;
        }

        //-------------------------------------------------------------------------
        // MonoBehaviour methods
        //-------------------------------------------------------------------------

        void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Debug.Log("AdsManager: Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
                // The duplicate's GameObject is destroyed at once, and the return skips provider
                // setup so the surviving instance keeps its own provider.
                DestroyImmediate(gameObject);
                return;
            }

            switch (_AdType)
            {
                case AdServiceType.SUPERSONIC:
                    {
                        SupersonicAdsServiceProvider supersonicAdManager = GetComponent<SupersonicAdsServiceProvider>();
                        // Reuses a provider already on this GameObject, if any, otherwise adds
                        // one. The provider then shares this object's DontDestroyOnLoad lifetime.
                        currentAdService = (supersonicAdManager != null) ? supersonicAdManager : gameObject.AddComponent<SupersonicAdsServiceProvider>();
                    }
                    break;
            }
        }

        //-------------------------------------------------------------------------
        // IAdServiceProvider methods
        //-------------------------------------------------------------------------

        public void Initialize()
        {
            currentAdService.Initialize();
        }

        public void Show(string adType)
        {
            // The start event fires before the provider checks readiness, so listeners may get a
            // start followed directly by a Failed result.
            if (_OnStartViewingAd != null)
            {
                _OnStartViewingAd();
            }

            currentAdService.Show(adType, RaiseOnAdViewingFinished);
        }

        public void Show(string adType, Action<DisplayAdResult> OnAdFinished)
        {
            if (_OnStartViewingAd != null)
            {
                _OnStartViewingAd();
            }

            // Delegate combination runs the caller's callback first and then
            // RaiseOnAdViewingFinished. If OnAdFinished is null, the combination is just
            // RaiseOnAdViewingFinished.
            currentAdService.Show(adType, OnAdFinished + RaiseOnAdViewingFinished);
        }

        public bool IsShowing
        {
            get { return currentAdService.IsShowing; }
        }

        public bool IsSupported
        {
            get { return currentAdService.IsSupported; }
        }

        public bool IsReady(string adType)
        {
            return currentAdService.IsReady(adType);
        }

        /// <summary>
        /// Public, and used as the provider callback for both Show overloads; it forwards the
        /// result to OnViewingAdFinished subscribers, if any.
        /// </summary>
        public void RaiseOnAdViewingFinished(DisplayAdResult result)
        {
            if (_OnViewingAdFinished != null)
            {
                _OnViewingAdFinished(result);
            }
        }
    }
}
