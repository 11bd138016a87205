/*
 * Sets up one upgrade property indicator from a BuildingUpgradeGUIProperty, on top of the value,
 * icon and color handling inherited from IntegerValueIndicatorWithStatusAndIconUI. Initialize
 * passes the base class the icon, the rounded relative value with its formatted text, and a color.
 * It then fills the name and optional absolute-value texts and shows or hides the object.
 * Initialize uses components cached in Awake, so call it only after Awake has run.
 */
using UnityEngine;
using JetBrains.Annotations;


namespace Our.UI
{
	using UI = UnityEngine.UI;
	/// <summary>
	/// GUI used for each upgrade property indicator of a building upgrade choice GUI.
	/// </summary>
	public class MilitaryBaseBuildingUpgradePropertyGUI : IntegerValueIndicatorWithStatusAndIconUI
	{
		private const string TAG = "MilitaryBaseBuildingUpgradePropertyGUI: ";
		private const bool CheckForErrors = true;

		// Cached Components
		private UI.Text _PropertyNameText;
		private UI.Text _PropertyValueText;

		// Inspector
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(UI.Text))]
		protected string _PropertyNameTextComponentID = "property_name_text";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(UI.Text))]
		protected string _PropertyValueTextComponentID = "property_value_text";

		/// <summary>
		/// Awake overwrites this with the base class's ValueColor, so the green only holds until
		/// then.
		/// </summary>
		private Color _DefaultValueColor = Color.green;
		
		//--------------------------------------------------------------------------
		private void UpdateComponentsWithID()
		{
			_PropertyNameText = NewComponentsWithID.GetRegisteredComponent<UI.Text>(_PropertyNameTextComponentID);
			_PropertyValueText = NewComponentsWithID.GetRegisteredComponent<UI.Text>(_PropertyValueTextComponentID);	
		}
		
		//==========================================================================
		// PUBLIC
		
		//--------------------------------------------------------------------------
		public void Initialize(BuildingUpgradeGUIProperty upgradePropertyData)
		{
			// Mathf.RoundToInt rounds to the nearest integer and sends halves to the even one:
			// 12.5 becomes 12 and 13.5 becomes 14.
			int relativeValue = Mathf.RoundToInt(upgradePropertyData.CalcRelativeValue());
			string formatedValue = upgradePropertyData.FormatPropertyValue();

			Sprite propertyIcon = upgradePropertyData._Configuration._Icon;
			// A configuration can force its own color; otherwise the default captured in Awake is
			// used.
			Color valueColor = (upgradePropertyData._Configuration._OverrideValueColor) ? upgradePropertyData._Configuration._ValueColor : _DefaultValueColor;
			
			Initialize(propertyIcon);
			SetValue(relativeValue, formatedValue, true);
			ValueColor = valueColor;

			_PropertyNameText.text = upgradePropertyData._Configuration._PropertyName;
			// Stays empty unless the configuration asks for the absolute value, in which case the
			// previous absolute value is shown.
			_PropertyValueText.text = (upgradePropertyData._Configuration._DisplayAbsoluteValue) ? upgradePropertyData.CalcFormatedPreviousAbsoluteValue() : string.Empty;
            // Visibility is set last, so a hidden indicator still holds up-to-date values.
            gameObject.SetActive(upgradePropertyData.ShouldDisplay());
		}
		
		//==========================================================================
		// PRIVATE, PROTECTED
			
		//--------------------------------------------------------------------------
		protected void Awake()
		{
			UpdateComponentsWithID();
			base.Awake();
			
			// Captured after base.Awake, so the default is whatever color the base class starts
			// with.
			_DefaultValueColor = ValueColor;
		}
	}
}
