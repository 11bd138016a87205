/*
 * Button that opens the intelligence screen, but only for a user authenticated with Cloud.
 * Otherwise it shows the not-signed-in warning from CloudBusyPopupScreen. This class has no
 * RequireComponent, so the NewComponentsWithID getter adds the ID registry on first use in Awake.
 * The button ID must resolve, because Awake adds the click listener without a null check.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class OpenIntelligenceScreenButton : MonoBehaviour
    {
        private const string TAG = "OpenIntelligenceScreenButton: ";

        private const bool CheckForErrors = true;

        private Button _OpenIntelligenceScreenButton;
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Button), true)]
        protected string _OpenIntelligenceScreenButtonComponentID = "open_intelligence_screen_button";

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
            _OpenIntelligenceScreenButton = NewComponentsWithID.GetRegisteredComponent<Button>(_OpenIntelligenceScreenButtonComponentID);
        }

        protected void Awake()
        {
            UpdateComponentsWithID();

            _OpenIntelligenceScreenButton.onClick.AddListener(OnOpenIntelligenceScreenButtonClicked);
        }

        private void OnOpenIntelligenceScreenButtonClicked()
        {
            // Authentication is checked on every click rather than once, so signing in later takes
            // effect without rebuilding the button.
            if (Cloud.Get().IsAuthenticated())
            {
                // Opens only when the screen is not already open or opening.
                if (!IntelligenceScreen.Get().IsOpenedOrOpening)
                    IntelligenceScreen.Get().OpenScreen();
            }
            else
            {
                CloudBusyPopupScreen.Get().ShowNotSignedInWarning(null);
            }
        }
    }
}
