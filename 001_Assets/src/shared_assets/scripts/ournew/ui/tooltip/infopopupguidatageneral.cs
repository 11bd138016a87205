/*
 * General-purpose info popup content whose data carries an ID and a space-separated list of
 * modifier flags. CheckDataValidity accepts data only when its ID equals this component's own
 * _InfoPopupID. This lets several general popup layouts coexist, each taking only the data
 * addressed to it. HasModifier lets subclasses switch extra sections on by flag.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Our.UI;

namespace Our.UI
{
    /// <summary>
    /// GUI data component (info popup, general).
    /// </summary>
    public class InfoPopupGuiDataGeneral : InfoPopupGuiDataBase
    {
        #region Member variables

        /// <summary>
        /// Tag for use in debug messages.
        /// </summary>
        private const string TAG = "InfoPopupGuiDataGeneral: ";

        [SerializeField]
        private string _InfoPopupID = string.Empty;

        #endregion Member variables

        #region Data classes

        //  Base (info popup, general)
        [Serializable]
        public class GeneralData : DataBase
        {
            [Tooltip("Available flags: show_next_level_reward")]
            public string _PopupModifierFlags;
            public string _InfoPopupID = string.Empty;

            public List<string> GetModifiers()
            {
                return new List<string>(_PopupModifierFlags.Split(' '));
            }

            /// <summary>
            /// Example: the flags "show_next_level_reward other" split on single spaces into two
            /// tokens, so HasModifier("show_next_level_reward") returns true and
            /// HasModifier("show") returns false. Empty flags return false without splitting.
            /// </summary>
            public bool HasModifier(string modifier)
            {
                string result = null;

                if (_PopupModifierFlags.Length > 0)
                {
                    var modifierList = GetModifiers();
                    result = modifierList.Find(x => x == modifier);
                }

                return result != null;
            }
        }

        #endregion Data classes

        #region Class methods

        #region GUI controller

        public override bool CheckDataValidity(object data)
        {
            // Both IDs default to the empty string, so data and components that never set an ID
            // match each other.
            return (data != null && data.GetType().IsChildOfOrEqual(typeof(GeneralData))
                    && (data as GeneralData)._InfoPopupID == _InfoPopupID);
        }
        
        #endregion GUI controller

        #endregion Class methods
    }
}
