using System;
using UnityEngine;
using DalviVex;
using Our;
using Our.UI;
using Quanolix.Utility;


namespace Our
{
    public class CloudGameController : MonoBehaviour
    {
        private const string TAG = "CloudGameController: ";

        private const string _SplashScreenName = "splash_screen";
        private const string _MilitaryBaseSceneName = "military_base";
        
        private const float _MaxPermittedIdleTime = 5f * 60f; // 5 minutes.
        private const float _MaxPermittedAppInBackgroundTime = 60f; // 1 minute.
        private const float _SaveInterval = 180f; // 3 minutes.

        // Singleton instance
        private static CloudGameController _Instance;

        private CloudGameController.IdleMonitor _IdleMonitor = null;

        private DateTime _TimeAppWentToBackground = DateTime.MinValue;
        private bool _AppIsInBackground = false;
        private bool _AppReloadRequested = false;

        private bool _KeepingSessionActive = false;

        // Ids of Dialogs.
        private int _ActiveDialogID = -1;


        public static CloudGameController Get()
        {
            return _Instance;
        }


        private void Awake()
        {
            // Set instance.
            if (_Instance == null)
            {
                DontDestroyOnLoad(this);
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                DestroyImmediate(this);
                return;
            }

#if UNITY_EDITOR
            if (!App.Get())
            {
                return;
            }
#endif

            // Watch screens opening.
            ScreenBase._OnAnyScreenOpened += OnAnyScreenOpened;
            ScreenBase._OnAnyScreenClosed += OnAnyScreenClosed;
            
            // Listen to App events.
            App.Get().OnAppEnterBackground += OnAppEnterBackground;
            App.Get().OnAppEnterForeground += OnAppEnterForeground;

            // Listen to cloud events.
            Cloud.Get().OnSessionExpired += OnSessionExpired;
            Cloud.Get().OnSessionInvalid += OnSessionInvalid;
            Cloud.Get().OnServerNotAvailable += OnServerNotAvailable;

            // Init time when app went to background with server time.
            _TimeAppWentToBackground = Cloud.Get().ApproximateServerTime;

            // Ad events.
            AdsManager.Get().OnStartViewingAd += OnStartedViewingAd;
            AdsManager.Get().OnViewingAdFinished += OnFinishedViewingAd;

            // Set up the Idle monitor.
            _IdleMonitor = new IdleMonitor(_MaxPermittedIdleTime, delegate {
                ShowReloadDialog("APP_IDLE_TITLE", "APP_IDLE_DESC", false);
            });
        }
        

        protected void Update()
        {
            if (_AppIsInBackground)
                return;

            if (_AppReloadRequested)
            {
                if (!App.Get().isLoadingScene)
                {
                    CloseReturnToSplashScreenDialog();
                    ReloadApplication();
                }

                return;
            }

            // Do not check if we are showing some reload dialog.
            if (IsShowingReloadDialog())
                return;

            // Update idle monitor.
            if (_IdleMonitor != null)
                _IdleMonitor.Update();
        }


        private void OnLevelWasLoaded(int level)
        {
            if (IsSplashScreenLoaded())
            {
                enabled = false;

                if (_IdleMonitor != null)
                    _IdleMonitor.Stop();
            }
            else if (App.ActiveSceneName == _MilitaryBaseSceneName)
            {
                enabled = true;

                if (_IdleMonitor != null)
                    _IdleMonitor.Start();
            }
        }


        private void OnAppEnterBackground()
        {
            // Pause quanolix monitor.
            QuanolixCloudMonitor.SetPaused(true);

            // Mark time when app went to background.
            if (!_AppIsInBackground)
                _TimeAppWentToBackground = Cloud.Get().ApproximateServerTime;

            _AppIsInBackground = true;
        }


        private void OnAppEnterForeground(float timeSpentInBackground)
        {
            // Resume quanolix monitor.
            QuanolixCloudMonitor.SetPaused(false);

            _AppIsInBackground = false;

            if (!IsSplashScreenLoaded())
            {
                // Check that user isn't spying personal clock :D.
                if (QuanolixCloud.IsInitialised() && QuanolixCloud.IsAuthenticated())
                {
                    // Verify current time against simulated time.
                    CloudGetServerTimeRequest.Get(CheckAppBackgroundTime);
                }
                else
                {
                    // Check locally.
                    DateTime now = _TimeAppWentToBackground;
                    now = now.AddSeconds(timeSpentInBackground);
                    CheckAppBackgroundTime(GCRetCode.GCRetCode_Success, now);
                }
            }
        }


        private void CheckAppBackgroundTime(GCRetCode code, DateTime time)
        {
            // Some communication/invalid session problem happened.
            if (code != GCRetCode.GCRetCode_Success)
            {
                RequestAppReload();
                return;
            }


            // Compare timestamps. Time goes always forward and not backwards.
            TimeSpan timeSpentInBackground = time.Subtract(_TimeAppWentToBackground);

            // Store locally for future use.
            Cloud.Get().ApproximateServerTime = time;

            Debug.Log(TAG + "Cloud based time spent in background: " + timeSpentInBackground);

            // If the app stayed too long in background, reload the app.
            if (timeSpentInBackground.TotalSeconds > _MaxPermittedAppInBackgroundTime)
            {
                // Reload the game. 
                RequestAppReload();
            }
        }


        // Reload the game when resumed to the foreground.
        public void RequestAppReload()
        {
            _AppReloadRequested = true;
        }


        private void OnAnyScreenOpened(ScreenBase screen)
        {
            // Do not save while in the shopping screen. Save will be done when leaving the shop.
            if (screen is ShopScreen)
            {
                // Save before entering the shop.
                GameSaveController.Get().SerializeToCloudStorage(delegate {});

                // Do not attempt to save any longer.
                GameSaveController.Get().SetWriteToCloudStorageEnabled(false);
                

                // In addition, pause save timer. The are at least two reasons for this:
                // - Restart timer. Avoid hitting a save because the timer passed on the shop screen.
                // - Support setting progress from shop (will be disabled). Continue after timer passed, to avoid server spam.
                GameSaveController.Get().PauseSaveTimer();
            }
        }


        private void OnAnyScreenClosed(ScreenBase screen)
        {
            // Do not save while in the shopping screen. Save will be done when leaving the shop.
            if (screen is ShopScreen)
            {
                // Reset save timer.
                GameSaveController.Get().SetWriteToCloudStorageEnabled(true);
                GameSaveController.Get().StartSaveTimer();
            }
        }


        public void KeepSessionAlive(bool keepAlive)
        {
            if (keepAlive && !_KeepingSessionActive)
            {
                InvokeRepeating("PingServer", 1f, _MaxPermittedIdleTime);
                _KeepingSessionActive = true;
            }
            else if (!keepAlive && _KeepingSessionActive)
            {
                CancelInvoke("PingServer");
                _KeepingSessionActive = false;
            }
        }


        private void PingServer()
        {
            // Just ping logged in accounts.
            if (Cloud.Get().IsAuthenticated())
            {
                Cloud.Get().Ping(null);
            }
        }
        

        private void OnSessionExpired()
        {
            if (IsSplashScreenLoaded())
            {
                // Nothing to do. The session will be renewed when starting a game.
            }
            else
            {
                ShowReloadDialog("CLOUD_SESSION_EXPIRED_TITLE", "CLOUD_SESSION_EXPIRED_DESC", false);
            }
        }


        private void OnSessionInvalid()
        {
            if (IsSplashScreenLoaded())
            {
                // Nothing to do. The session will be renewed when starting a game.
            }
            else
            {
                ShowReloadDialog("CLOUD_SESSION_INVALID_TITLE", "CLOUD_SESSION_INVALID_DESC", true);
            }
        }


        private void OnServerNotAvailable()
        {
            if (IsSplashScreenLoaded())
            {
                // Nothing to do. The session will be renewed when starting a game.
            }
            else
            {
                ShowReloadDialog("CLOUD_CONNECTION_ERROR_TITLE_NO_ARG", "CLOUD_CONNECTION_ERROR_DESC", false);
            }
        }


        private void CloseReturnToSplashScreenDialog()
        {
            if (IsShowingReloadDialog())
            {
                DialogManager.Instance.DissmissDialog(_ActiveDialogID);
                _ActiveDialogID = -1;

                // UnPause Game.
                GameController.Get().SetPauseGame(false);
            }
        }


        private bool IsSplashScreenLoaded()
        {
            return (App.ActiveSceneName == _SplashScreenName);
        }


        private void ShowReloadDialog(string titleID, string descID, bool quitButton)
        {
            if (IsShowingReloadDialog())
                return;

            // Do not try saving in paused game.
            GameSaveController.Get().SetWriteToCloudStorageEnabled(false);

            // Pause Game until we decide what to do.
            GameController.Get().SetPauseGame(true);

            // Show a dialog with the given message.
            string title = Localisation.Get().GetRawString(titleID);
            string desc = Localisation.Get().GetRawString(descID);
            string reloadText = Localisation.Get().GetRawString("RELOAD_BUTTON");

            if (!quitButton)
            {
                DialogManager.Instance.SetLabel(string.Empty, string.Empty, reloadText);
                _ActiveDialogID = DialogManager.Instance.ShowSubmitDialog(title, desc, delegate
                {
                    // Reload game.
                    _ActiveDialogID = -1;
                    _AppReloadRequested = true;

                    // UnPause Game.
                    GameController.Get().SetPauseGame(false);
                });
            }
            else
            {
                string quitText = Localisation.Get().GetRawString("QUIT_BUTTON");

                DialogManager.Instance.SetLabel(reloadText, quitText, string.Empty);
                _ActiveDialogID = DialogManager.Instance.ShowSelectDialog(title, desc, delegate(bool dialogResult)
                {
                    if (dialogResult)
                    {
                        // Reload game.
                        _ActiveDialogID = -1;
                        _AppReloadRequested = true;

                        // UnPause Game.
                        GameController.Get().SetPauseGame(false);
                    }
                    else {
                        // Quit game.
                        Application.Quit();
                    }
                });
            }
        }


        private void ReloadApplication()
        {
            _AppReloadRequested = false;

            // Don not try to write to cloud, it is not logged in.
            GameSaveController.Get().SetWriteToCloudStorageEnabled(false);

            // Stop monitoring.
            if (_IdleMonitor != null)
                _IdleMonitor.Stop();

            // Let the splash screen handle authentication process from scratch.
            if (!IsSplashScreenLoaded())
            {
                // Splash screen should show only the logo to give time to everything to initialise.
                SplashScreen._Mode = SplashScreen.Mode.OnlyLogo;

                // Reload game from the splash screen.
                App.Get().LoadLevel(_SplashScreenName);
            }
        }


        private bool IsShowingReloadDialog()
        {
            // See if every dialog has been dismissed already.
            return _ActiveDialogID >= 0;
        }


        private void OnStartedViewingAd()
        {
            // Ping the cloud server while user is viewing an ad. Done this way we have three advantages:
            // 1) While a Fullscreen video is played, Unity doesn't alert the plugin of app exiting or entering the
            //    foreground. This causes the plugin to stop the ping timer. Instead of adding a hack here to the
            //    plugin, and avoid bad feature splitting, we just ping during the ad.
            // 2) While playing a video, the application is in background and no events are fired from the plugin.
            //    Should we ping intead, we risk the action that handles app resumed happening quicker that the ping
            //    request, which would generate an error, stop the session and issue a weird behaviour.
            // 3) We don't need to "resume pinging" when app is resumed.
            KeepSessionAlive(true);
        }


        private void OnFinishedViewingAd(DisplayAdResult result)
        {
            // Return to "regular" session behaviour.
            KeepSessionAlive(false);
        }


        private class IdleMonitor
        {
            public delegate void OnIdleTimeExceededDelegate();

            private float _IdleTime = 0f;
            private float _MaxPermittedIdleTime = CloudGameController._MaxPermittedIdleTime;

            private bool _Running = false;

            private IdleMonitor.OnIdleTimeExceededDelegate OnIdleTimeExceeded = null;


            private IdleMonitor()
            {

            }


            public IdleMonitor(float maxPermittedIdleTime, IdleMonitor.OnIdleTimeExceededDelegate callback)
            {
                if (maxPermittedIdleTime <= 0 || callback == null)
                {
                    throw new Exception(TAG + "IdleMonitor: Invalid parameter(s).");
                }

                _MaxPermittedIdleTime = maxPermittedIdleTime;
                OnIdleTimeExceeded = callback;
            }


            public void Update()
            {
                if (!_Running)
                    return;

                // If you touch or no touch support then reset idle time.
                if (Input.touchCount > 0 || !Input.touchSupported)
                {
                    _IdleTime = 0f;
                }
                else
                {
                    _IdleTime += RealTime.PauseIndependentDeltaTime;

                    // If you exceed the max permitted idle time, then exit.
                    if (_IdleTime >= _MaxPermittedIdleTime)
                    {
                        OnIdleTimeExceeded();
                        Stop();
                    }
                }
            }


            public void Start()
            {
                if (!_Running)
                {
                    _Running = true;
                    _IdleTime = 0f;
                }
            }


            public void Stop()
            {
                _Running = false;
            }
        }
    }
}
