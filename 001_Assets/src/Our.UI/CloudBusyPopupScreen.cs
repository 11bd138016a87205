/*
 * A single popup instance, registered in Awake, serves two modes: a not-signed-in warning whose
 * cancel button runs a callback, and a cloud-save message with the button hidden. _ShowsCloudSave
 * records which mode opened the popup, so OnCloudSaveEnd closes only the save message and leaves a
 * warning open. Awake must run before either show method, since it fetches the text and button by
 * their IDs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    using Action = System.Action;
    /// <summary>
    /// Popup shown while the cloud save runs, and the "not signed in" warning.
    /// </summary>
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class CloudBusyPopupScreen : BaseUnityUIScreen
    {
        private const string TAG = "CloudBusyPopupScreen: ";

        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Text))]
        protected string _MessageTextComponentID = "message_text";

        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Button))]
        protected string _CancelButtonComponentID = "cancel_button";

        [SerializeField]
        private LocalisedString _NotSignedInMessage = new LocalisedString("CLOUD_NOT_SIGNED_IN");

        [SerializeField]
        private LocalisedString _CloudSaveMessage = new LocalisedString("CLOUD_SAVE_IN_PROGRESS");

        /// <summary>
        /// Set by the first Awake only; Get returns null before that.
        /// </summary>
        private static CloudBusyPopupScreen _Instance;

        private Text _MessageText;
        private Button _CancelButton;
        private Action _OnCanceled;
        /// <summary>
        /// True only while the popup opened by OnCloudSaveStart is showing.
        /// </summary>
        private bool _ShowsCloudSave;

        public static CloudBusyPopupScreen Get()
        {
            return _Instance;
        }

        public void ShowNotSignedInWarning(Action onCanceled)
        {
            _OnCanceled = onCanceled;
            _ShowsCloudSave = false;
            _MessageText.text = _NotSignedInMessage;
            _CancelButton.gameObject.SetActive(true);

            OpenScreen();
        }

        public void OnCloudSaveStart()
        {
            // An open warning is not replaced; _ShowsCloudSave then stays false, so the matching
            // OnCloudSaveEnd leaves it open.
            if (IsOpenedOrOpening) return;

            _OnCanceled = null;
            _ShowsCloudSave = true;
            _MessageText.text = _CloudSaveMessage;
            _CancelButton.gameObject.SetActive(false);

            OpenScreen();
        }

        public void OnCloudSaveEnd()
        {
            if (_ShowsCloudSave)
            {
                _ShowsCloudSave = false;
                CloseScreen();
            }
        }

        protected override void Awake()
        {
            // A duplicate returns before the component lookups and base.Awake, so its text and
            // button fields stay null.
            if (_Instance != null)
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }
            _Instance = this;

            NewRequiredComponentsWithID componentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
            _MessageText = componentsWithID.GetRegisteredComponent<Text>(_MessageTextComponentID);
            _CancelButton = componentsWithID.GetRegisteredComponent<Button>(_CancelButtonComponentID);

            base.Awake();

            _CancelButton.onClick.AddListener(OnCancelButtonClicked);
        }

        private void OnCancelButtonClicked()
        {
            CloseScreen();

            if (_OnCanceled != null)
            {
                // Cleared before the call, so a callback that shows the warning again keeps its
                // new callback, and a later click cannot run the old one.
                Action onCanceled = _OnCanceled;
                _OnCanceled = null;
                onCanceled();
            }
        }
    }
}
