/*
 * Makes a commander ability selectable in a list. Its button reports a click to the parent through
 * OnSetSelectedUI. The parent's SetSelected call is passed on to the CommanderAbilityGuiData on
 * the same GameObject, which also receives the ability data through Initialize.
 */
using UnityEngine;

namespace Our.UI
{
    /// <summary>
    /// Unity adds these components when this one is added in the editor, so the GuiData lookup
    /// below normally finds an existing component.
    /// </summary>
    [RequireComponent(typeof(CommanderAbilityGuiData))]
    [RequireComponent(typeof(DynamicScreenComponent))]
    public class CommanderAbilityIndicator : ScreenComponentBase, ISelectableUI
    {
        #region Inspector variables (protected) -----------------------------------------

        [SerializeField] [RequiredComponentID(typeof(UnityEngine.UI.Button), ComponentIDAttribute.Options.OptionOptional)]
        protected string _ButtonComponentID = "button";

        #region Internal use only

        private UnityEngine.UI.Button _Button;

        #endregion

        #endregion

        #region Internal use only

        private CommanderAbilityGuiData _CommanderAbilityGuiData;

        #endregion

        #region Public Interface

        #region ISelectableUI Members

        void ISelectableUI.SetSelected(bool selected)
        {
            this.CommanderAbilityGuiData.SetSelected(selected);
        }

        #endregion

        private void UpdateComponentsWithID()
        {
            _Button = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Button>(_ButtonComponentID);
        }

        /// <summary>
        /// Implements ISelectableUI.OnSetSelectedUI implicitly; OnButtonClicked calls it with this
        /// indicator and true.
        /// </summary>
        public OnSetSelectedUIDelegate OnSetSelectedUI { get; set; } //delegate set by parent

        public CommanderAbilityDataHandler CommanderAbilityDataHandler
        {
            get
            {
                return CommanderAbilityGuiData.CommanderAbilityDataHandler;
            }
        }

        #endregion

        #region Internal use only

        private CommanderAbilityGuiData CommanderAbilityGuiData
        {
            get
            {
                if (_CommanderAbilityGuiData == null)
                {
                    // Fetches the component on this GameObject, adding one if it is absent, and
                    // caches it for later calls.
                    _CommanderAbilityGuiData = gameObject.GetOrAddComponent<CommanderAbilityGuiData>();
                }

                return _CommanderAbilityGuiData;
            }
        }

        public void Initialize(CommanderAbilityDataHandler commanderAbilityDataHandler)
        {
            this.CommanderAbilityGuiData.SetData(commanderAbilityDataHandler);
        }

        #endregion


        private const string TAG = "CommanderAbilityIndicator: ";


        #region Class Functions

        protected void Awake()
        {
            UpdateComponentsWithID();
            // The button must be bound before the listener is added. The listener is added once
            // per Awake and is not removed anywhere in this class.
            _Button.onClick.AddListener(OnButtonClicked);
            base.Awake();
        }

        private void OnButtonClicked()
        {
            // A click has no effect until the parent assigns a delegate.
            if (OnSetSelectedUI != null)
            {
                OnSetSelectedUI(this, true);
            }
        }

        #endregion

    }
}
