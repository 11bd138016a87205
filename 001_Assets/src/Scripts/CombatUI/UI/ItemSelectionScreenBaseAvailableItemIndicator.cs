/*
 * One entry in a list of items the player can choose from, shown through a GUI data component and
 * a select button. A click either reports the choice through _OnSelectItemButtonClicked or, when
 * selection is disabled, shows a warning explaining why. Each entry is paired with a selected-item
 * indicator and, through ISelectableIndicator, with the transition handler on the same GameObject.
 * That handler animates the icon to the indicator's slot and turns selection on and off via
 * SetSelectableIndicatorEnabled. Spawnable units with no remaining units stay disabled whatever
 * the handler asks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    [RequireComponent(typeof(ItemSelectionScreenBaseIndicatorTransitionHandler))]
    public class ItemSelectionScreenBaseAvailableItemIndicator : MonoBehaviour, ItemSelectionScreenBaseIndicatorTransitionHandler.ISelectableIndicator
    {
        #region CLASS_DATA    
        private const string TAG = "ItemSelectionScreenBaseAvailableItemIndicator: ";

        private NewRequiredComponentsWithID _NewComponentsWithID = null;

        #region INSPECTOR_VARIABLES

        [SerializeField]
        [RequiredComponentID(typeof(GuiDataComponentBase), true)]
        private string _IndicatedItemGuiDataComponentID = "indicated_item_gui_data";
        private GuiDataComponentBase _IndicatedItemGuiData = null;

        [SerializeField]
        [RequiredComponentID(typeof(Button), true)]
        protected string _SelectButtonComponentId = "select_button";
        private Button _SelectButton = null;

        #endregion //INSPECOR_VARIABLES

        #endregion //CLASS_DATA

        #region PROPERTIES

        //////////////////////
        //// ANIMATION //////
        ////////////////////

        void ItemSelectionScreenBaseIndicatorTransitionHandler.ISelectableIndicator.SetSelectableIndicatorEnabled(bool enabled)
        {
            // disable if we do not have enough units
            if (HasEnoughAvailableUnits() == false)
                enabled = false;

            // The GUI data's selected look is the inverse of the flag: enabling shows the item
            // unselected, and disabling shows it selected. For example, a request to enable with 0
            // remaining units is overridden above, so the item ends up disabled and shown as
            // selected.
            IsSelectButtonEnabled = enabled;
            if (SelectableItemGuiData != null)
                SelectableItemGuiData.SetSelected(!enabled);
        }

		ItemSelectionScreenBaseIndicatorTransitionHandler.ISelectedIndicator ItemSelectionScreenBaseIndicatorTransitionHandler.ISelectableIndicator.SelectedIndicator
        {
            get { return SelectedItemIndicator; }
        }

        /// <summary>
        /// Fetched on first use and added to the GameObject if absent, so UpdateComponentsWithID
        /// works whether it runs from Awake or from Initialize outside play mode.
        /// </summary>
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
            _IndicatedItemGuiData = NewComponentsWithID.GetRegisteredComponent<GuiDataComponentBase>(_IndicatedItemGuiDataComponentID);
            _SelectButton = NewComponentsWithID.GetRegisteredComponent<Button>(_SelectButtonComponentId);
        }

        /// <summary>
        /// Null when the GUI data component does not implement ISelectableUI; callers check for
        /// null before marking it selected.
        /// </summary>
        protected ISelectableUI SelectableItemGuiData { get { return _IndicatedItemGuiData as ISelectableUI; } }

        /////////////////////
        //// ANIMATION //////
        /////////////////////

        public delegate void OnSelectItemButtonClickedDelegate(ItemSelectionScreenBaseAvailableItemIndicator selectedAvailableItemIndicator);
        public OnSelectItemButtonClickedDelegate _OnSelectItemButtonClicked = null;

        /// <summary>
        /// This flag, not the Button's own state, decides what a click does. Clicks on a disabled
        /// entry therefore still arrive and produce a warning.
        /// </summary>
        public bool IsSelectButtonEnabled { get; private set; }

		public ItemSelectionScreenBaseSelectedItemIndicator SelectedItemIndicator { get; private set; }
		public ItemSelectionScreenBaseIndicatorTransitionHandler SelectableIndicatorTransitionHandler { get; private set; }

        #endregion

        #region METHODS

        /////////////////////
        //// ANIMATION //////
        /////////////////////

        // initialize the indicator
        public void Initialize(object availableItemData, ItemSelectionScreenBaseSelectedItemIndicator selectedItemIndicator,
                               Transform parentForAnimatedDuplica)
        {
            // Outside play mode the component references are resolved here, because in play mode
            // Awake has already done it.
            if (Application.isPlaying == false)
                UpdateComponentsWithID();

            SelectableIndicatorTransitionHandler = gameObject.GetComponent<ItemSelectionScreenBaseIndicatorTransitionHandler>();

            SelectedItemIndicator = selectedItemIndicator;
           

            // The data is set before the enough-units check below, which reads the unit from this
            // GUI data. The handler's Initialize then builds a fresh animated copy under the given
            // parent.
            _IndicatedItemGuiData.SetData(availableItemData);
			SelectableIndicatorTransitionHandler.Initialize(this, parentForAnimatedDuplica);

            IsSelectButtonEnabled = HasEnoughAvailableUnits();

            if (Application.isPlaying && SelectableItemGuiData != null)
                SelectableItemGuiData.SetSelected(!IsSelectButtonEnabled);
        }

		protected void Awake()
        {
            UpdateComponentsWithID();
            // The click listener is added once here, so Initialize can be called again with new
            // data without adding another listener.
            _SelectButton.onClick.AddListener(OnSelectItemButtonClicked);
        }

        /// <summary>
        /// Only spawnable unit data can fail this check: RemainingUnits 0 returns false, 1 or more
        /// returns true, and any other kind of GUI data counts as enough.
        /// </summary>
        private bool HasEnoughAvailableUnits()
        {
            SpawnableUnitGuiData spawnableUnitGuiData = _IndicatedItemGuiData as SpawnableUnitGuiData;
            if (spawnableUnitGuiData != null
                && spawnableUnitGuiData.SpawnableUnit.RemainingUnits < 1)
                return false;

            return true;
        }

		private void OnSelectItemButtonClicked()
		{
			// Enabled clicks go to the listener. Disabled clicks pick a warning: "already
			// selected" when the paired indicator is selected, a heal hint for soldiers and a
			// build hint for covers. Other spawnable units get no warning, and data that is not a
			// spawnable unit gets the not-enough-units message.
			if (IsSelectButtonEnabled)
			{
				if (_OnSelectItemButtonClicked != null)
					_OnSelectItemButtonClicked(this);
			}
			else
			{
				if (SelectedItemIndicator != null && SelectedItemIndicator.IsSelected)
				{
                    SimpleMessagePopup.Get().ShowWarning(Localisation.Get().GetString("SELECTION_SCREEN_ALREADY_SELECTED"));
				}
                else
                {
                    SpawnableUnitGuiData spawnableUnitGuiData = _IndicatedItemGuiData as SpawnableUnitGuiData;
                    if (spawnableUnitGuiData != null)
                    {
                        if (spawnableUnitGuiData.SpawnableUnit is SoldierDataHandlerBase)
                        {
                            SimpleMessagePopup.Get().ShowWarning(Localisation.Get().GetString("SELECTION_SCREEN_HEAL_SOLDIERS"));
                        }
                        else if( spawnableUnitGuiData.SpawnableUnit is CoverDataHandlerBase)
                        {
                            SimpleMessagePopup.Get().ShowWarning(Localisation.Get().GetString("SELECTION_SCREEN_BUILD_COVERS"));
                        }
                    }
					else
					{
                        SimpleMessagePopup.Get().ShowWarning(Localisation.Get().GetString("SELECTION_SCREEN_NOT_ENOUGH_UNITS"));
					}
                }
            }
		}

        #endregion
    }
}
