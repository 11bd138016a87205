using System;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Our.UI;

namespace Our.UI
{
    /// <summary>
	/// GUI data component (info popup, soldier property).
	/// </summary>
    public class InfoPopupGuiDataSoldierProperty : InfoPopupGuiDataBase
    {
        #region Member variables

        /// <summary>
        /// Tag for use in debug messages.
        /// </summary>
        private const string TAG = "InfoPopupGuiDataSoldierProperty: ";

        #endregion Member variables

        #region Data classes

        //  Base (data)
        [Serializable]
        public class SoldierPropertyData : DataBase
        {
            public Sprite _BackgroundSprite;
        }

        #endregion Data classes

        #region Class methods

        #region Components with ID

        /// <summary>
        /// Updates the components with ID.
        /// </summary>
        private void UpdateComponentsWithID()
        {
        }

        #endregion Components with ID
        #region GUI controller

        public override bool CheckDataValidity(object data)
        {
            // Requires the exact type, so subclasses of SoldierPropertyData are rejected.
            return (data != null && data.GetType() == typeof(SoldierPropertyData));
        }

        /// <summary>
        /// Called by the RebuildGUI method before updating the GUI's components.
        /// </summary>
        protected override void RebuildGUI()
        {
            base.RebuildGUI();
        }

        #endregion GUI controller

        #region MonoBehaviour

        /// <summary>
        /// Base setup runs first and resolves the header, description and highlight components.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();

            UpdateComponentsWithID();
        }

        #endregion MonoBehaviour

        #endregion Class methods
    }
}
