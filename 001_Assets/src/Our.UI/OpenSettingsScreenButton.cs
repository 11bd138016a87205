/*
 * Button that opens the settings screen. Awake resolves the button by ID and adds the click
 * listener. The button must resolve, because it is used without a null check.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class OpenSettingsScreenButton : MonoBehaviour
    {
        private const string TAG = "OpenSettingsScreenButton: ";

        private Button _OpenSettingsScreenButton;
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Button), true)]
        private string _OpenSettingsScreenButtonComponentID = "open_settings_screen_button";

        /// <summary>
        /// Cached on first access; GetOrAddComponent adds the registry if it is missing.
        /// </summary>
        private NewRequiredComponentsWithID _NewComponentsWithID;
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();

                return _NewComponentsWithID;
            }
        }

        private void UpdateComponentsWithID()
        {
            _OpenSettingsScreenButton = NewComponentsWithID.GetRegisteredComponent<Button>(_OpenSettingsScreenButtonComponentID);
        }

        protected void Awake()
        {
            UpdateComponentsWithID();

            _OpenSettingsScreenButton.onClick.AddListener(OnOpenSettingsScreenButtonClicked);
        }

        private void OnOpenSettingsScreenButtonClicked()
        {
            // Skips the open request while the settings screen is already open or opening, so
            // repeated clicks have no effect.
            if (!SettingsScreen.Get().IsOpenedOrOpening)
                SettingsScreen.Get().OpenScreen();
        }
    }
}
