/*
 * Base for GUI components that display a CommanderAbilityDataHandler held as their Data, and it
 * accepts only null or that handler type. In Play Mode it subscribes to arsenal building events
 * and to the current handler's own events while the parent screen is visible. It unsubscribes when
 * the screen hides or before the data changes. Each arsenal event triggers RebuildGUI, and the
 * handler's level-changed and started-upgrading events go to virtual hooks that subclasses
 * override.
 */
using UnityEngine;

namespace Our.UI
{
    public abstract class CommanderAbilityGuiDataBase : GuiDataComponentBase
    {
        #region Public variables  -------------------------------------------------------


        #endregion


        #region Inspector variables (private) -------------------------------------------


        #endregion


        #region Public Interface

        public CommanderAbilityDataHandler CommanderAbilityDataHandler
        {
            get
            {
                return this.Data as CommanderAbilityDataHandler;
            }
        }
        public CommanderAbilityDataBase CommanderAbilityData
        {
            get
            {
                // Reads through CommanderAbilityDataHandler without a null check, so it must be
                // used only while data is set.
                return this.CommanderAbilityDataHandler.CommanderAbilityData;
            }
        }

        #region GuiDataComponent Members

        public override bool CheckDataValidity(object data)
        {
            // Null is accepted so the data can be cleared; any other value must be
            // CommanderAbilityDataHandler or a subclass of it.
            return ((data == null) || data.GetType().IsChildOfOrEqual<CommanderAbilityDataHandler>());
        }

        #endregion

        #endregion

        private const string TAG = "CommanderAbilityGuiDataBase: ";

        protected override void OnBeforeDataChange()
        {
            base.OnBeforeDataChange();
            // Deactivation unsubscribes from whichever handler is current when it runs, so this
            // step must happen while the previous data is still in place.
            if (Application.isPlaying)
            {
                DeactivateCommanderAbilityGui();
            }
        }

        protected override void OnAfterDataChange()
        {
            base.OnAfterDataChange();
            // Activation happens here only if the screen is already visible; otherwise
            // OnScreenBecameVisible performs it later.
            if (Application.isPlaying && ParentScreen.IsVisible)
            {
                ActivateCommanderAbilityGui();
            }
        }

        protected override void OnScreenBecameVisible()
        {
            base.OnScreenBecameVisible();
            if (Application.isPlaying)
            {
                ActivateCommanderAbilityGui();
            }
        }

        protected override void OnScreenBecameInvisible()
        {
            base.OnScreenBecameInvisible();
            if (Application.isPlaying)
            {
                DeactivateCommanderAbilityGui();
            }
        }

        protected virtual void ActivateCommanderAbilityGui()
        {
            // Unsubscribing first stops a repeated activation from adding each handler twice.
            // Removing a delegate that was never added has no effect, so this is also valid on the
            // first activation.
            DeactivateCommanderAbilityGui();
            if (this.CommanderAbilityDataHandler != null)
            {
                // Register to data events.
                GameData.Get().ArsenalBuildingDataHandler._OnBuildingLevelChanged += OnArsenalBuildingLevelChanged;
                GameData.Get().ArsenalBuildingDataHandler._OnAbilityStartUpgrade += OnAnyAbilityStartUpgrade;
                GameData.Get().ArsenalBuildingDataHandler._OnAbilityFinishUpgrade += OnAnyAbilityFinishUpgrade;
                this.CommanderAbilityDataHandler._OnAbilityLevelChanged += OnAbilityLevelChanged;
                this.CommanderAbilityDataHandler._OnAbilityStartedUpgrade += OnAbilityStartedUpgrading;
            }
        }

        protected virtual void DeactivateCommanderAbilityGui()
        {
            if (this.CommanderAbilityDataHandler != null)
            {
                // Unregister to data events.
                GameData.Get().ArsenalBuildingDataHandler._OnBuildingLevelChanged -= OnArsenalBuildingLevelChanged;
                GameData.Get().ArsenalBuildingDataHandler._OnAbilityStartUpgrade -= OnAnyAbilityStartUpgrade;
                GameData.Get().ArsenalBuildingDataHandler._OnAbilityFinishUpgrade -= OnAnyAbilityFinishUpgrade;
                this.CommanderAbilityDataHandler._OnAbilityLevelChanged -= OnAbilityLevelChanged;
                this.CommanderAbilityDataHandler._OnAbilityStartedUpgrade -= OnAbilityStartedUpgrading;
            }
        }

        // Arsenal Building callbacks.
        protected virtual void OnArsenalBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            // An arsenal level change, or any ability starting or finishing an upgrade, including
            // abilities other than this one, rebuilds the whole display.
            RebuildGUI();
        }

        protected virtual void OnAnyAbilityStartUpgrade(CommanderAbilityDataHandler abilityDataHandler)
        {
            RebuildGUI();
        }

        protected virtual void OnAnyAbilityFinishUpgrade(CommanderAbilityDataHandler abilityDataHandler)
        {
            RebuildGUI();
        }

        // This Commander Ability callbacks.
        protected virtual void OnAbilityLevelChanged(int newLevel, int oldLevel)
        {
        }

        protected virtual void OnAbilityStartedUpgrading()
        {
        }
    }
}
