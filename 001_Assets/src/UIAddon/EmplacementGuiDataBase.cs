/*
 * Binds a GUI component to an emplacement data handler and keeps it updated while the game runs
 * and its screen is visible. Data changes and visibility changes go through one
 * deactivate/activate pair. That pair unsubscribes from, and resubscribes to, events on the
 * workshop building handler and on the current emplacement. Workshop level changes, and any
 * emplacement starting or finishing an upgrade, trigger a full RebuildGUI. The current
 * emplacement's own level and upgrade-start events go to empty virtual hooks that subclasses
 * override.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    /// <summary>
    /// Base class for arsenal GUI data.
    /// </summary>
    public abstract class EmplacementGuiDataBase : GuiDataComponentBase
    {
        #region Fields

        private const string TAG = "EmplacementGuiDataBase: ";

        #endregion

        #region Proeprties

        /// <summary>
        /// Get emplacement data. Casts from Data property.
        /// </summary>
        public EmplacementDataHandlerBase EmplacementDataHandler
        {
            get
            {
                // Returns null when Data is null or is not an emplacement handler.
                return Data as EmplacementDataHandlerBase;
            }
        }

        /// <summary>
        /// Get power generator data. Casts from Data property.
        /// </summary>
        public PowerGeneratorDataHandlerBase PowerGeneratorDataHandler
        {
            get
            {
                return Data as PowerGeneratorDataHandlerBase;
            }
        }

        /// <summary>
        /// Get turret data. Casts from Data property.
        /// </summary>
        public TurretDataHandlerBase TurretDataHandler
        {
            get
            {
                // Uses the same cast as the other two getters, so subclasses can tell the
                // emplacement kind by checking which getter is non-null.
                return Data as TurretDataHandlerBase;
            }
        }

        #endregion

        #region GuiDataComponentBase Implementation

        public override bool CheckDataValidity(object data)
        {
            // Accepts null, so the component can be cleared. It also accepts an emplacement
            // handler type or a type derived from it.
            return data == null || data.GetType().IsChildOfOrEqual(typeof(EmplacementDataHandlerBase));
        }


        #endregion

        #region ScreenComponentBase Implementation

        protected override void OnBeforeDataChange()
        {
            // Unsubscribing must happen before the data changes. DeactivateEmplacementGui detaches
            // from whatever EmplacementDataHandler returns at that moment, so running it after the
            // change would detach from the new handler and leave the old one still attached.
            base.OnBeforeDataChange();
            if (Application.isPlaying)
            {
                DeactivateEmplacementGui();
            }
        }

        protected override void OnAfterDataChange()
        {
            base.OnAfterDataChange();

            // Resubscribes only while the parent screen is visible. A hidden screen subscribes
            // later, in OnScreenBecameVisible.
            if (Application.isPlaying && ParentScreen.IsVisible)
            {
                ActivateEmplacementGui();
            }
        }

        protected override void OnScreenBecameVisible()
        {
            base.OnScreenBecameVisible();

            if (Application.isPlaying)
            {
                ActivateEmplacementGui();
            }
        }

        protected override void OnScreenBecameInvisible()
        {
            base.OnScreenBecameInvisible();
            if (Application.isPlaying)
            {
                DeactivateEmplacementGui();
            }
        }

        #endregion

        #region EmplacementGuiDataBase class methods

        protected virtual void ActivateEmplacementGui()
        {
            // Detaching first means that two activations in a row cannot attach the handlers
            // twice. An example is a data change followed by the screen becoming visible.
            DeactivateEmplacementGui();

            // With no emplacement set, nothing is attached, which matches the null check in
            // DeactivateEmplacementGui.
            if (EmplacementDataHandler != null)
            {
                GameData.Get().WorkshopBuildingDataHandler._OnBuildingLevelChanged += OnWorkshopBuildingLevelChanged;
                GameData.Get().WorkshopBuildingDataHandler._OnEmplacementStartUpgrading += OnAnyEmplacementStartUpgrading;
                GameData.Get().WorkshopBuildingDataHandler._OnEmplacementFinishUpgrading += OnAnyEmplacementFinishUpgrading;

                EmplacementDataHandler._OnEmplacementLevelChanged += OnEmplacementLevelChanged;
                EmplacementDataHandler._OnEmplacementStartedUpgrade += OnEmplacementStartedUpgrading;
            }
        }

        protected virtual void DeactivateEmplacementGui()
        {
            if (EmplacementDataHandler != null)
            {
                GameData.Get().WorkshopBuildingDataHandler._OnBuildingLevelChanged -= OnWorkshopBuildingLevelChanged;
                GameData.Get().WorkshopBuildingDataHandler._OnEmplacementStartUpgrading -= OnAnyEmplacementStartUpgrading;
                GameData.Get().WorkshopBuildingDataHandler._OnEmplacementFinishUpgrading -= OnAnyEmplacementFinishUpgrading;

                EmplacementDataHandler._OnEmplacementLevelChanged -= OnEmplacementLevelChanged;
                EmplacementDataHandler._OnEmplacementStartedUpgrade -= OnEmplacementStartedUpgrading;
            }
        }

        protected virtual void OnWorkshopBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            // Rebuilds whichever building raised the event, and the same goes for the emplacement
            // handlers below. The argument is never compared with this component's data.
            RebuildGUI();
        }

        /// <summary>
        /// Called only for events of the emplacement this component currently shows.
        /// </summary>
        protected virtual void OnEmplacementLevelChanged(int newLevel, int oldLevel)
        {
        }

        protected virtual void OnEmplacementStartedUpgrading()
        {
        }

        protected virtual void OnAnyEmplacementStartUpgrading(EmplacementDataHandlerBase emplacement)
        {
            RebuildGUI();
        }

        protected virtual void OnAnyEmplacementFinishUpgrading(EmplacementDataHandlerBase emplacement)
        {
            RebuildGUI();
        }

        #endregion
    }
}
