/*
 * Awake makes the newest Cloud the static instance and keeps it across scene loads; destroying
 * that instance shuts the QuanolixCloud client down. Initalise starts the client and, on the main
 * thread, starts the session monitor and requests the server time only after INITIALISED, then
 * passes the code on. The init, monitor, ping and user name callbacks hand their codes to
 * GlobalEventHandler. It maps expired or invalid tokens and an unreachable server or network to
 * the public actions and queues them on the main thread via ThreadingHelper. ApproximateServerTime
 * pairs the last server time with the real time at which it was stored.
 */
using System;
using UnityEngine;
using DalviVex;

namespace Our
{
    /// <summary>
    /// The game's front to the cloud client: initialises it, keeps the signed-in user, the approximate server
    /// time and the network state, and turns session and server errors into the game's events.
    /// </summary>
    [RequireComponent(typeof(ThreadingHelper))]
    public class Cloud : MonoBehaviour
    {
        private const string TAG = "Cloud: ";

        // Sent to the server when initialising.
        public const int ClientVersion = 1;

        // Seconds between session checks while signed in.
        [SerializeField]
        private float _SessionCheckInterval = 60.0f;

        private static Cloud _Instance;

        public System.Action OnUserAuthenticated;
        public System.Action OnUserLoggedOut;
        /// <summary>
        /// GlobalEventHandler raises OnSessionInvalid, OnSessionExpired and OnServerNotAvailable by
        /// queuing them to the main thread.
        /// </summary>
        public System.Action OnSessionInvalid;
        public System.Action OnSessionExpired;
        public System.Action OnServerNotAvailable;

        /// <summary>
        /// While false, GlobalEventHandler drops every code unless it is called with force set to
        /// true.
        /// </summary>
        private bool _GlobalEventHandlerEnabled = true;
        /// <summary>
        /// Starts from the device's UTC clock, so ApproximateServerTime returns a value before the
        /// server has answered.
        /// </summary>
        private DateTime _ServerTime = DateTime.UtcNow;
        /// <summary>
        /// RealTime.TimeSinceStartup at the moment _ServerTime was last set; it is zero until then.
        /// </summary>
        private float _ServerTimeSetAt;

        public static Cloud Get()
        {
            return _Instance;
        }

        public CloudUser AuthenticatedUser { get; set; }

        public bool GlobalEventHandlerEnabled
        {
            get { return _GlobalEventHandlerEnabled; }
            set { _GlobalEventHandlerEnabled = value; }
        }

        /// <summary>Server time last read from the server, moved on by the real time passed since.</summary>
        public DateTime ApproximateServerTime
        {
            // Example: a server time of 12:00:00 stored when TimeSinceStartup was 100 reads as
            // 12:00:30 when TimeSinceStartup is 130.
            get { return _ServerTime.AddSeconds(RealTime.TimeSinceStartup - _ServerTimeSetAt); }
            set
            {
                _ServerTime = value;
                _ServerTimeSetAt = RealTime.TimeSinceStartup;
            }
        }

        protected void Awake()
        {
            if (_Instance != null)
            {
                // Only the older component is destroyed, not its GameObject, and the destruction
                // is deferred. By the time the older component's OnDestroy runs, _Instance is
                // already this, so that OnDestroy skips the client shutdown.
                Destroy(_Instance);
            }
            _Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        protected void OnDestroy()
        {
            if (_Instance == this)
            {
                _Instance = null;
                // Only the current instance shuts the client down, so removing a replaced
                // duplicate leaves the client running.
                QuanolixCloud.Shutdown();
            }
        }

        public void Initalise(System.Action<GCRetCode> callback)
        {
            // The environment variable only affects this log line, which prints "default" when it
            // is unset.
            Log(TAG + "Initialising, server " + (Environment.GetEnvironmentVariable(QuanolixCloud.ServerSetting) ?? "default"));
            QuanolixCloud.Initialise(ClientVersion, (GCRetCode code, string message) =>
            {
                // Called before switching to the main thread; GlobalEventHandler queues its own
                // events there.
                GlobalEventHandler(code, false);
                ThreadingHelper.Get().QueueOnMainThread(() =>
                {
                    if (code == GCRetCode.INITIALISED)
                    {
                        // The monitor and the server time request start only after a successful
                        // init. The caller's callback below gets the code in every case, failures
                        // included.
                        QuanolixCloudMonitor.Start(_SessionCheckInterval, (GCRetCode checkCode, string checkMessage) => GlobalEventHandler(checkCode, false));
                        CloudGetServerTimeRequest.Get((GCRetCode timeCode, DateTime timeUtc) =>
                        {
                            // A failed time request leaves the previous approximation in place.
                            if (timeCode == GCRetCode.OK)
                            {
                                ApproximateServerTime = timeUtc;
                            }
                        });
                    }
                    if (callback != null)
                    {
                        callback(code);
                    }
                });
            });
        }

        public bool IsInitalised()
        {
            return QuanolixCloud.IsInitialised();
        }

        public bool IsAuthenticated()
        {
            return QuanolixCloud.IsAuthenticated();
        }

        public bool HasNeworkConnection()
        {
            // Reports only whether the device sees any network; it does not contact the server.
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public void Ping(PingCallback callback)
        {
            // Only the error callback feeds GlobalEventHandler; the result goes to the callback
            // passed in.
            QuanolixCloud.Ping(callback, (GCRetCode code, string message) => GlobalEventHandler(code, false));
        }

        public void SetUserName(string name)
        {
            QuanolixCloud.GetUserModule().SetUserName(name, (GCRetCode code, string message) =>
            {
                if (code != GCRetCode.OK)
                {
                    LogWarning(TAG + "SetUserName failed: " + message);
                }
                // Success codes reach the handler as well, and it ignores any code it does not
                // map.
                GlobalEventHandler(code, false);
            });
        }

        /// <summary>
        /// Turns session and server errors into the game's events, on the main thread. Does nothing while
        /// disabled unless forced.
        /// </summary>
        public void GlobalEventHandler(GCRetCode code, bool force)
        {
            // force lets a caller raise events while handling is turned off.
            if (!_GlobalEventHandlerEnabled && !force)
            {
                return;
            }

            System.Action handler = null;
            // Any code not listed here, OK included, leaves handler null, so nothing is logged or
            // raised.
            switch (code)
            {
                case GCRetCode.TOKEN_EXPIRED:
                    handler = OnSessionExpired;
                    break;
                case GCRetCode.TOKEN_INVALID:
                    handler = OnSessionInvalid;
                    break;
                case GCRetCode.SERVER_UNAVAILABLE:
                case GCRetCode.NO_INTERNET:
                    handler = OnServerNotAvailable;
                    break;
            }

            if (handler != null)
            {
                LogWarning(TAG + "Cloud event " + code);
                // The lambda captures the delegate value read above, so subscribers added before
                // the queued call runs are not invoked by it.
                ThreadingHelper.Get().QueueOnMainThread(() => handler());
            }
        }

        public void Log(string message)
        {
            Debug.Log(message);
        }

        public void LogWarning(string message)
        {
            Debug.LogWarning(message);
        }

        public void LogError(string message)
        {
            Debug.LogError(message);
        }
    }
}
