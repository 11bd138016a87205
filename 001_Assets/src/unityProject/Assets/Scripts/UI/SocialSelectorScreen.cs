/*
 * Screen that offers one button per supported social platform. OpenScreen hides every button,
 * shows only those for the requested platforms, adds the caller's callback and opens the screen. A
 * button click reports its platform to the pending callback, clears that callback and closes the
 * screen. Buttons are bound by ID in Start and unbound in OnDestroy, which also drops any pending
 * callback.
 */
using Our;

namespace Our.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using Button = UnityEngine.UI.Button;

    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class SocialSelectorScreen : BaseUnityUIScreen
    {
        private const string TAG = "SocialSelectorScreen: ";
        public enum SupportedSocialPlatforms
        {
            Google,
            GooglePlus,
            GameCenter,
            Facebook
        }

        public delegate void OnSocialPlatformSelectedDelegate(SupportedSocialPlatforms platform);

        /// <summary>
        /// Set by the first instance to run Awake and returned by Get.
        /// </summary>
        private static SocialSelectorScreen _Instance;

        protected OnSocialPlatformSelectedDelegate _OnSocialPlatformSelected;

        [RequiredComponentID(typeof(Button))]
        [SerializeField]
        protected string _GoogleButtonID = "GoogleButton";
        [RequiredComponentID(typeof(Button))]
        [SerializeField]
        protected string _GooglePlusButtonID = "GooglePlusButton";
        [RequiredComponentID(typeof(Button))]
        [SerializeField]
        protected string _GameCenterButtonID = "GameCenterButton";
        [RequiredComponentID(typeof(Button))]
        [SerializeField]
        protected string _FacebookButtonID = "FacebookButton";

        static SocialSelectorScreen()
        {
        }

        public static SocialSelectorScreen Get()
        {
            return _Instance;
        }

        /// <summary>
        /// A second instance logs an error and returns before base.Awake.
        /// </summary>
        protected override void Awake()
        {
            if(_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }

            base.Awake();
        }

        private void Start()
        {
            this.BindButton(_GoogleButtonID, this.OnGoogleButtonClicked);
            this.BindButton(_GooglePlusButtonID, OnGooglePlusButtonClicked);
            this.BindButton(_GameCenterButtonID, OnGameCenterButtonClicked);
            this.BindButton(_FacebookButtonID, OnFacebookButtonClicked);
        }

        protected override void OnDestroy()
        {
            this.UnBindButton(_GoogleButtonID);
            this.UnBindButton(_GooglePlusButtonID);
            this.UnBindButton(_GameCenterButtonID);
            this.UnBindButton(_FacebookButtonID);
            _OnSocialPlatformSelected = null;
            base.OnDestroy();
        }

        public void OpenScreen(OnSocialPlatformSelectedDelegate callback, params SupportedSocialPlatforms[] platforms)
        {
            // The callback is combined with any callback still pending, so if OpenScreen runs
            // twice before a click, both callbacks receive the chosen platform.
            _OnSocialPlatformSelected += callback;

            // Every button starts hidden, so an earlier call's choice does not carry over. An
            // empty platform list shows no buttons, and a duplicate platform enables the same
            // button again.
            this.SetButtonEnabled(_GoogleButtonID, false);
            this.SetButtonEnabled(_GooglePlusButtonID, false);
            this.SetButtonEnabled(_GameCenterButtonID, false);
            this.SetButtonEnabled(_FacebookButtonID, false);

            foreach(var platform in platforms)
            {
                switch(platform)
                {
                    case SupportedSocialPlatforms.Google:
                        this.SetButtonEnabled(_GoogleButtonID, true);
                        break;
                    case SupportedSocialPlatforms.GooglePlus:
                        this.SetButtonEnabled(_GooglePlusButtonID, true);
                        break;
                    case SupportedSocialPlatforms.GameCenter:
                        this.SetButtonEnabled(_GameCenterButtonID, true);
                        break;
                    case SupportedSocialPlatforms.Facebook:
                        this.SetButtonEnabled(_FacebookButtonID, true);
                        break;
                }
            }
            OpenScreen();
        }

        private void OnGoogleButtonClicked()
        {
            TriggerCallback(SupportedSocialPlatforms.Google);
            this.CloseScreen();
        }

        private void OnGooglePlusButtonClicked()
        {
            TriggerCallback(SupportedSocialPlatforms.GooglePlus);
            this.CloseScreen();
        }

        private void OnGameCenterButtonClicked()
        {
            TriggerCallback(SupportedSocialPlatforms.GameCenter);
            this.CloseScreen();
        }

        private void OnFacebookButtonClicked()
        {
            TriggerCallback(SupportedSocialPlatforms.Facebook);
            this.CloseScreen();
        }

        private void SetButtonEnabled(string ID, bool enabled)
        {
            // Looks the button up by its registered ID and hides or shows its whole GameObject.
            Button button = NewRequiredComponentsWithID.GetRegisteredComponent<Button>(this, ID);
            button.gameObject.SetActive(enabled);
        }

        /// <summary>
        /// Clearing after the call makes each registered callback fire at most once; a click with
        /// nothing pending only closes the screen.
        /// </summary>
        private void TriggerCallback(SupportedSocialPlatforms platform)
        {
            if(_OnSocialPlatformSelected != null)
            {
                _OnSocialPlatformSelected(platform);
                _OnSocialPlatformSelected = null;
            }
        }
    }
}
