/*
 * Runs as a scene-persistent singleton that decides when a rate-the-app popup should be shown and
 * stores the player's answer in the game save. Awake picks save keys for iOS, Android or any other
 * platform, and other platforms also get shorter delays. The display flag is set at login, if the
 * trigger mission already has stars, or after a mission is completed, and it is cleared when the
 * popup opens. While the popup is open its three buttons are hooked up. Each button stores a
 * RateStatus, and "later" or "never" also store a time before which no prompt is allowed.
 */
using UnityEngine;
using System;

namespace Our
{
    public sealed class RateApplicationController : MonoBehaviour
    {
        #region Variables

        private const string TAG = "RateApplicationController: ";

        /// <summary>
        /// Separate keys keep the answers for iOS, Android and any other platform apart within the
        /// same save.
        /// </summary>
        private const string _SaveKeyApplicationRateMeStatusIOS = "RateMeStatusIOS";
        private const string _SaveKeyApplicationRateMeStatusAndroid = "RateMeStatusAndroid";
        private const string _SaveKeyRateMeLaterDateTimeIOS = "RateMeLaterDateTimeIOS";
        private const string _SaveKeyRateMeLaterDateTimeAndroid = "RateMeLaterDateTimeAndroid";

        private const string _SaveKeyApplicationRateMeStatusTest = "RateMeStatusTest";
        private const string _SaveKeyRateMeLaterDateTimeTest = "RateMeLaterDateTimeTest";

        /// <summary>
        /// Compared against MissionConfiguration.MissionID. Earning stars on this mission triggers
        /// the first prompt.
        /// </summary>
        private const string _DisplayAfterMissionID = "1.5";

        [SerializeField]
        private int _AppleAppID;
        [SerializeField]
        private string _TestURL = "http://studio.example/";

        private string _SaveKeyRateMeStatus;
        private string _SaveKeyRateLaterDateTime;

        /// <summary>
        /// True on every platform other than iPhone and Android. It swaps in the test keys, the
        /// test URL and delays of minutes instead of days.
        /// </summary>
        private bool _Testing;
        private bool _ShouldDisplayRateMeScreen;

        private static RateApplicationController _Instance;
        #endregion

        #region Properties

        public bool ShouldDisplayRateMeScreen
        {
            get { return _ShouldDisplayRateMeScreen; }
        }

        #endregion

        #region Public Methods
        public static RateApplicationController Get()
        {
            return _Instance;
        }
        #endregion

        #region UnityMethods

        private void Awake()
        {
            // The first instance survives scene loads. Later duplicates are destroyed immediately
            // and return before subscribing to anything, so only one set of handlers exists.
            if (_Instance == null)
            {
                DontDestroyOnLoad(gameObject);
                _Instance = this;
            }
            else
            {
                DestroyImmediate(gameObject);
                return;
            }

            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer: _SaveKeyRateMeStatus = _SaveKeyApplicationRateMeStatusIOS;
                    _SaveKeyRateLaterDateTime = _SaveKeyRateMeLaterDateTimeIOS;
                    break;

                case RuntimePlatform.Android: _SaveKeyRateMeStatus = _SaveKeyApplicationRateMeStatusAndroid;
                     _SaveKeyRateLaterDateTime = _SaveKeyRateMeLaterDateTimeAndroid;
                    break;

                default: _SaveKeyRateMeStatus = _SaveKeyApplicationRateMeStatusTest;
                    _SaveKeyRateLaterDateTime = _SaveKeyRateMeLaterDateTimeTest;
                    _Testing = true;
                    break;
            }

            Our.UI.ScreenBase._OnAnyScreenOpened += OnAnyScreenOpened;
            Our.UI.ScreenBase._OnAnyScreenClosed += OnAnyScreenClosed;
            // GameController.Get() must already return an instance when this Awake runs.
            GameController.Get()._OnUserInitializationFinished += OnUserIsAuthenticated;
        }

        private void OnUserIsAuthenticated ()
        {
            if (GameData.Get().DataInitialized == false)
            {
                return;
            }

            MissionConfiguration mission = GameData.Get().MissionDatabaseHandler.FindMissionData(_DisplayAfterMissionID);

            // This covers players who already have at least one star on the trigger mission when
            // they log in, provided the save is ready and they have never answered.
            if (mission != null && mission.GetPlayerStarResult() > 0 
                && GameSaveController.Get().IsGameSaveReady == true && GetRateMeStatus() == RateStatus.NotRated)
            {
                _ShouldDisplayRateMeScreen = true;
            }
        }

        private void OnDestroy()
        {
             GameController.Get()._OnUserInitializationFinished -= OnUserIsAuthenticated;
            Our.UI.ScreenBase._OnAnyScreenOpened -= OnAnyScreenOpened;
            Our.UI.ScreenBase._OnAnyScreenClosed -= OnAnyScreenClosed;
        }

        /// <summary>
        /// First gated by CanAskUserToRateApplication. Then the prompt is allowed either for the
        /// first star on the trigger mission while NotRated, or for 3 or more stars on any mission
        /// after an earlier "later" or "never" whose delay has passed. Example: RateLater, delay
        /// over, mission ends with 3 stars, so the flag is set; with 2 stars it is not.
        /// </summary>
        public void OnMissionCompleted(MissionConfiguration missionData)
        {
            if (CanAskUserToRateApplication() == false)
            {
                return;
            }

            // first time show screen after the given mission is completed
            if (GetRateMeStatus() == RateStatus.NotRated && missionData.MissionID == _DisplayAfterMissionID
                && missionData.GetPlayerStarResult() > 0)
            {
                _ShouldDisplayRateMeScreen = true;
            }
            else if (GetRateMeStatus() != RateStatus.NotRated && missionData.GetPlayerStarResult() >= 3)
            {
                _ShouldDisplayRateMeScreen = true;
            }
        }

        private void OnAnyScreenOpened(Our.UI.ScreenBase screen)
        {
            // Opening the popup clears the flag so one trigger shows it only once. The button
            // handlers are removed again on close so they do not pile up across openings.
            if (screen is Our.UI.RateUsPopupScreen)
            {
                _ShouldDisplayRateMeScreen = false;

                Our.UI.RateUsPopupScreen.Get().OnRateNowButtonClicked += OnRateNow;
                Our.UI.RateUsPopupScreen.Get().OnRateLaterButtonClicked += OnRateLater;
                Our.UI.RateUsPopupScreen.Get().OnRateNeverButtonClicked += OnRateNever;
            }
        }

        private void OnAnyScreenClosed (Our.UI.ScreenBase screen)
        {
            if (screen is Our.UI.RateUsPopupScreen)
            {
                Our.UI.RateUsPopupScreen.Get().OnRateNowButtonClicked -= OnRateNow;
                Our.UI.RateUsPopupScreen.Get().OnRateLaterButtonClicked -= OnRateLater;
                Our.UI.RateUsPopupScreen.Get().OnRateNeverButtonClicked -= OnRateNever;
            }
        }

        private void OnRateNow()
        {
            Application.OpenURL(GetURL());
            // Rated is final: CanAskUserToRateApplication returns false from then on.
            SetRateMeStatus(RateStatus.Rated);
        }

        private void OnRateLater()
        {
            // A "later" answer waits 1 day, or 10 minutes when testing.
            if (_Testing)
            {
                SetNextRateMeDateTime(0, 0, 10);
            }
            else
            {
                SetNextRateMeDateTime(1, 0, 0);
            }

            SetRateMeStatus(RateStatus.RateLater);
        }

        private void OnRateNever()
        { 
            RateStatus currStatus = GetRateMeStatus();

            // A second "never" makes the choice permanent. The first one only postpones the prompt
            // by 14 days, or 1 hour when testing.
            if (currStatus == RateStatus.RateNever)
            {
                SetRateMeStatus(RateStatus.RateNeverEver);
            }
            else
            {
                if (_Testing)
                {
                    SetNextRateMeDateTime(0, 1, 0);
                }
                else
                {
                    SetNextRateMeDateTime(14, 0, 0);
                }

                SetRateMeStatus(RateStatus.RateNever);
            }
        }

        private void SerializeToCloudStorage()
        {
            // Requests a cloud save. The returned result code is ignored.
            GameSaveController.Get().SerializeToCloudStorage
            (
                (DalviVex.GCRetCode result) =>
                {

                }
            );
        }

        private string GetURL()
        {
            // Android builds the store link from the bundle identifier, iOS uses _AppleAppID, and
            // every other platform opens _TestURL.
            if (Application.platform == RuntimePlatform.Android)
            {
                return "https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier + "&hl=en";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "itms-apps://itunes.apple.com/app/id" + _AppleAppID;
            }
            else
            {
                return _TestURL;
            }
        }

        private void SetNextRateMeDateTime(int days, int hours, int minutes)
        {
            TimeSpan timeSinceLastRate = new TimeSpan(days, hours, minutes, 0);
            // The deadline is approximate server time plus the delay, stored as text.
            // SetNextRateMeDateTime(1, 0, 0) stores a time one day ahead.
            System.DateTime appTime = Cloud.Get().ApproximateServerTime.Add(timeSinceLastRate);
            GameSaveController.Get().SetString(_SaveKeyRateLaterDateTime,ConvertDateTimeToString(appTime));
        }

        private RateStatus GetRateMeStatus()
        {
            // A missing key reads as NotRated, so a fresh save counts as never asked.
            return (RateStatus)GameSaveController.Get().GetInt(_SaveKeyRateMeStatus, (int)RateStatus.NotRated);
        }

        private void SetRateMeStatus(RateStatus newStatus)
        {
            GameSaveController.Get().SetInt(_SaveKeyRateMeStatus, (int)newStatus);
        }

        private DateTime GetRateLaterDateTime()
        {
            // When no deadline is stored, the current server time is used, which counts as already
            // elapsed. Parsing tries the current culture first, then the invariant culture. If
            // both fail, result keeps DateTime.MinValue, so the delay counts as over.
            string dateTime = GameSaveController.Get().GetString(_SaveKeyRateLaterDateTime, ConvertDateTimeToString(Cloud.Get().ApproximateServerTime));
            DateTime result;
            if (!DateTime.TryParse(dateTime, out result))
                DateTime.TryParse(dateTime, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result);
            return result;
        }

        private bool CanAskUserToRateApplication ()
        {
            RateStatus status = GetRateMeStatus();

            switch (status)
            {
                case RateStatus.NotRated: return true;
                case RateStatus.Rated: return false;

                case RateStatus.RateLater:
                // Both postponed states allow asking again only once server time reaches the
                // stored deadline.
                case RateStatus.RateNever: return Cloud.Get().ApproximateServerTime >= GetRateLaterDateTime();

                case RateStatus.RateNeverEver: return false;
            }

            // Reached only for stored integers that match no RateStatus value, and such values
            // never allow a prompt.
            return false;
        }

        private string ConvertDateTimeToString(DateTime dateTime)
        {
            //09/14/2004 23:30
            return dateTime.ToString("g");
        }
        #endregion

        /// <summary>
        /// Values are saved as their integer value, so reordering these members would change the
        /// meaning of answers already stored.
        /// </summary>
        private enum RateStatus
        {
            NotRated,           // never choose anything
            Rated,              // choose Rate Now
            RateLater,          // choose Later
            RateNever,          // choose Never
            RateNeverEver       // choose Never twice
        }
    }
}
