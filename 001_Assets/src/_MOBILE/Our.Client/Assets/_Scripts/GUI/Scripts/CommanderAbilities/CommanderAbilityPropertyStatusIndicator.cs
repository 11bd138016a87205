using UnityEngine;
using UnityEngine.UI;

namespace Our
{
    /// <summary>
    /// Bound to one property type. CommanderAbilityPropertiesGuiData uses that type as the
    /// indicator's slot index.
    /// </summary>
    public class CommanderAbilityPropertyStatusIndicator : PropertyIndicatorWithProgressAndValueChange
    {

        private const string TAG = "CommanderAbilityPropertyStatusIndicator: ";

        #region Properties

        public CommanderAbilityDataBase.PropertyType AbilityPropertyType
        {
			get
			{
                return _AbilityPropertyType;
			}
		} // Holds info about which propertyType will be indicated, set manually in the Unity inspector

        #endregion

        #region Inspector variables (private) -------------------------------------------

		[SerializeField] 
        private CommanderAbilityDataBase.PropertyType _AbilityPropertyType;

        #endregion
    }
}
