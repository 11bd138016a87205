/*
 * Info popup content for an elite or standard status. After the base rebuild fills the header,
 * description and highlight, it writes the status name into its own label and tints the label with
 * the status colour. Awake resolves the status name label first and then runs the base Awake.
 */
using System;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Our.UI;

namespace Our.UI
{
    /// <summary>
	/// GUI data component (info popup, elite status).
	/// </summary>
    public class InfoPopupGuiDataEliteStatus : InfoPopupGuiDataBase
    {
        #region Member variables

        /// <summary>
        /// Tag for use in debug messages.
        /// </summary>
        private const string TAG = "InfoPopupGuiDataEliteStatus: ";

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _StatusNameLabelComponentID = "status_name_label";
        private Text _StatusNameLabel;

        #endregion Member variables

        #region Data classes

        //  Base (data)
        [Serializable]
        public class EliteStatusData : DataBase
        {
            public LocalisedString _StatusName;
            /// <summary>
            /// Defaults to white, so a status with no colour set keeps the label at its untinted
            /// colour.
            /// </summary>
            public Color _StatusColor = Color.white;
        }

        #endregion Data classes

        #region Class methods

        #region Components with ID

        /// <summary>
        /// Updates the components with ID.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            _StatusNameLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_StatusNameLabelComponentID);
        }

        #endregion Components with ID

        #region GUI controller

        public override bool CheckDataValidity(object data)
        {
            // Null is rejected first; the type test is done by IsChildOfOrEqual against
            // EliteStatusData.
            return (data != null && data.GetType().IsChildOfOrEqual(typeof(EliteStatusData)));
        }

        /// <summary>
        /// Called by the RebuildGUI method before updating the GUI's components.
        /// </summary>
        protected override void RebuildGUI()
        {
            base.RebuildGUI();

            EliteStatusData eliteStatusData = this.Data as EliteStatusData;

            // The localised name converts implicitly to string for the label, and the colour is
            // set every rebuild so it never carries over from a previous status.
            _StatusNameLabel.text = eliteStatusData._StatusName;
            _StatusNameLabel.color = eliteStatusData._StatusColor;
        }

        #endregion GUI controller

        #region MonoBehaviour

        protected new void Awake()
        {
            UpdateComponentsWithID();

            base.Awake();
        }

        #endregion MonoBehaviour

        #endregion Class methods
    }
}
