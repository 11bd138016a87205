/*
 * The first instance registers as the static instance, resolves the input field and warning text
 * by ID and binds the OK button. A later duplicate logs an error and skips all setup, base.Awake
 * included. Opening fills the field with the stored user name and clears the warning. OK rejects
 * an empty name, or one a ready profanity checker flags, by showing the localised warning.
 * Otherwise it stores the name through the player data handler and closes the screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    /// <summary>
    /// Lets the commander type a new name; refuses an empty or offensive one.
    /// </summary>
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class WriteYourNameScreen : BaseUnityUIScreen
    {
        private const string TAG = "WriteYourNameScreen: ";

        [SerializeField]
        [RequiredComponentID(typeof(InputField))]
        private string _NameInputFieldID = "name_input";

        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        private string _OkButtonID = "ok_button";

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        private string _WarningTextID = "warning_text";

        [SerializeField]
        private LocalisedString _InvalidNameMessage = new LocalisedString("INVALID_USER_NAME");

        private static WriteYourNameScreen _Instance = null;

        private InputField _NameInputField;
        private Text _WarningText;

        public static WriteYourNameScreen Get()
        {
            return _Instance;
        }

        protected override void Awake()
        {
            if (_Instance != null)
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                // The duplicate's input field and warning text stay null and its OK button stays
                // unbound.
                return;
            }
            _Instance = this;
            base.Awake();

            _NameInputField = NewRequiredComponentsWithID.GetRegisteredComponent<InputField>(this, _NameInputFieldID);
            _WarningText = NewRequiredComponentsWithID.GetRegisteredComponent<Text>(this, _WarningTextID);
            this.BindButton(_OkButtonID, OnOkButtonClicked);
        }

        protected override void OnBeginOpening()
        {
            _NameInputField.text = GameData.Get().PlayerDataHandler.GetUserName();
            _WarningText.text = string.Empty;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Only the registered instance clears the static, so destroying a duplicate leaves the
            // real one reachable.
            if (_Instance == this) _Instance = null;
        }

        private void OnOkButtonClicked()
        {
            // Trimming first makes a name of only spaces, such as "   ", count as empty.
            string newName = _NameInputField.text.Trim();

            // Looked up on every click. With no checker in the scene, or one not yet initialised,
            // only the empty check applies.
            IProfanityCheck profanityCheck = FindObjectOfType<CrosstalesProfanityCheck>();
            if (newName.IsEmptyOrNull() || ((profanityCheck != null) && profanityCheck.IsInitialized() && !profanityCheck.IsStringValid(newName)))
            {
                // The LocalisedString is shown through its conversion to string, and the name is
                // not saved.
                _WarningText.text = _InvalidNameMessage;
                return;
            }

            GameData.Get().PlayerDataHandler.SetUserName(newName);
            CloseScreen();
        }
    }
}
