using UnityEngine;
using UnityEngine.Serialization;

namespace Our
{
    /// <summary>
    /// Used on emplacement panel.
    /// Displays value (value name configured in inspector), difference between current and next levels, can display progress bar with value gap.
    /// </summary>
    public class EmplacementPropertyStatusIndicator : PropertyIndicatorWithProgressAndValueChange
    {
        #region Fields

        /// <summary>
        /// Kept as a tag for this class's log messages.
        /// </summary>
        private const string TAG = "EmplacementPropertyStatusIndicator: ";

        /// <summary>
        /// Used to display its name.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("_ArsenalPropertyType")]
        private EmplacementDataHandlerBase.PropertyType _EmplacementPropertyType;

        #endregion

        #region Properties

        /// <summary>
        /// Used to display name of it.
        /// </summary>
        public EmplacementDataHandlerBase.PropertyType EmplacementPropertyType
        {
            // Read-only at runtime. EmplacementPropertiesGuiData casts this to int and uses it as
            // the slot for the indicator, so two indicators with the same type on one panel leave
            // only the later one in use.
            get
            {
                return _EmplacementPropertyType;
            }
        }


        #endregion

    }
}
