/*
 * Abstract base for tappable base buildings that fills in the building's action UI with enter,
 * info and upgrade buttons. A click, or an upgrade finishing while this building's UI is active,
 * runs ActivateAndPrepareBuildingUI. That method shows enter only once the building is built and
 * offers upgrade only when the commander level allows it and the building is below max level. A
 * pressure touch is a shortcut to enter.
 */
using UnityEngine.EventSystems;

namespace Our.UI
{
    public abstract class MilitaryBaseBuilding : MilitaryBaseBuildingBase, IEventSystemHandler, IBeginPressureTouchHandler
    {
        private const string TAG = "MilitaryBaseBuilding: ";

        private LocalisedString _PlayerLevelLowMessage = new LocalisedString("PLAYER_LEVEL_LOW_POPUP");

        protected MilitaryBaseBuilding()
        {

        }

        protected override void OnUpgradeFinished()
        {
            // Saves first; the UI is rebuilt only if this building is the active one, deactivating
            // before reactivating so the buttons reflect the new level.
            SaveBuildingState();

            if (_CurrentlyActiveBuilding == this)
            {
                DeactivateBuildingUI();
                ActivateAndPrepareBuildingUI();
            }
        }

        protected override void OnUpgradeStarted()
        {

        }

        /// <summary>
        /// The low-level warning does not stop the UI from opening; a locked building still gets
        /// its action UI, with the upgrade button hidden by the same lock check.
        /// </summary>
        public override void OnClick(BaseEventData data)
        {
            if (IsLockedByCommanderLevel())
            {
                // Shows the commander level required by the building's first level.
                int level = BaseBuildingData.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel;
                SimpleMessagePopup.Get().ShowWarning(
                    _PlayerLevelLowMessage.Format(level));
            }

            ActivateAndPrepareBuildingUI();
        }

        protected virtual void ActivateAndPrepareBuildingUI()
        {
            // Nothing changes when ActivateBuildingUI returns false.
            if (ActivateBuildingUI())
            {
                // change active ui depending on state
                if (CurrentLevel > 0)
                {
                    // enter
                    SetBuildingActionsUIGameObjectActive("button_enter", true);
                    SetBuildingActionsButtonInteractable("button_enter", true);

                    // upgrade text
                    string upgradeText = Localisation.Get().GetRawString("BUILDING_ACTION_UPGRADE");
                    SetBuildingActionsUIText("button_upgrade_text", upgradeText);
                }
                else
                {
                    // upgrade text
                    string buildText = Localisation.Get().GetRawString("BUILDING_ACTION_BUILD");
                    // Level 0 means not built yet, so the upgrade button is labelled as build and
                    // enter is hidden.
                    SetBuildingActionsUIGameObjectActive("button_enter", false);
                    SetBuildingActionsUIText("button_upgrade_text", buildText);
                }

                // button callbacks (enter upgrade info)
                SetOnClickCallback("button_enter", OnEnterButtonClicked);
                SetOnClickCallback("button_info", OnInfoButtonClicked);

                // default active
                SetBuildingActionsUIGameObjectActive("button_info", true);
                SetBuildingActionsButtonInteractable("button_info", true);

                // upgrade button interactable depends on if building can be upgraded or if is locked by player level
                if (!IsLockedByCommanderLevel() && BaseBuildingData.BuildingLevel < BaseBuildingData.MaxBuildingLevel)
                {
                    // Reached only when unlocked and below max; level 2 of max 3 shows the button,
                    // while level 3 of 3 or a locked building goes to the branch below and gets it
                    // hidden, disabled and without a callback.
                    SetOnClickCallback("button_upgrade", OnUpgradeButtonClicked);
                    SetBuildingActionsUIGameObjectActive("button_upgrade", true);
                    SetBuildingActionsButtonInteractable("button_upgrade", true); 
                }
                else
                {
                    SetOnClickCallback("button_upgrade", null);
                    SetBuildingActionsUIGameObjectActive("button_upgrade", false);
                    SetBuildingActionsButtonInteractable("button_upgrade", false);
                }
            }
        }

        /// <summary>
        /// Returns whether the upgrade started; StartUpgrade runs only when CanBeUpgraded allows
        /// it.
        /// </summary>
        public virtual bool ConditionalyStartUpgrade()
        {
            // check if upgrade is available

            // START UPGRADE
            if (CanBeUpgraded())
            {
                StartUpgrade();

                return true;
            }
            else
            {
                return false;
            }
        }

        protected virtual void OnInfoButtonClicked()
        {
            UnityEngine.Debug.Log("MilitaryBaseBuilding: INFO CLICKED");
        }

        protected virtual void OnEnterButtonClicked()
        {
            UnityEngine.Debug.Log("MilitaryBaseBuilding: ENTER CLICKED");
        }

        protected virtual void OnUpgradeButtonClicked()
        {
            UnityEngine.Debug.Log("MilitaryBaseBuilding: UPGRADE OR BUILD CLICKED");

            // Opens the upgrade screen with this building and its data; the same path serves
            // building from level 0.
            MilitaryBaseUpgradeBuildingScreen.Get().OpenScreen(this, BaseBuildingData);
        }

        // ******************** IBEGINPRESSURETOUCH INTERFACE ********************

        public void OnBeginPressureTouch(PointerEventData eventData)
        {
            // Ignored while locked by commander level or not yet built; otherwise acts as a tap on
            // enter.
            if (IsLockedByCommanderLevel() || CurrentLevel <= 0) 
            {
                return; 
            }

            OnEnterButtonClicked();
        }
    }
}
