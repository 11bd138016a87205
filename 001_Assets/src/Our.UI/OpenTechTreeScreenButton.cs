/*
 * Button that opens the tech tree screen. Awake resolves the button by ID and adds the click
 * listener. The button must resolve, because it is used without a null check. This class has no
 * RequireComponent, so the registry is added on first access if needed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class OpenTechTreeScreenButton : MonoBehaviour
    {
        #region members

        private const string TAG = "OpenTechTreeScreenButton: ";

        private const bool CheckForErrors = true;

        private Button _OpenTechTreeScreenButton;
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Button), true)]
        protected string _OpenTechTreeScreenButtonComponentID = "open_tech_tree_screen_button";

        /// <summary>
        /// Looked up once and cached; GetOrAddComponent creates the registry on the object when it
        /// is absent.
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

        #endregion

        private void UpdateComponentsWithID()
        {
            _OpenTechTreeScreenButton = NewComponentsWithID.GetRegisteredComponent<Button>(_OpenTechTreeScreenButtonComponentID);
        }

        protected void Awake()
        {
            UpdateComponentsWithID();

            _OpenTechTreeScreenButton.onClick.AddListener(OnOpenTechTreeScreenButtonClicked);
        }

        private void OnOpenTechTreeScreenButtonClicked()
        {
            // Skips the open request while the tech tree screen is already open or opening.
            if (!TechTreeScreen.Get().IsOpenedOrOpening)
                TechTreeScreen.Get().OpenScreen();
        }
    }
}
