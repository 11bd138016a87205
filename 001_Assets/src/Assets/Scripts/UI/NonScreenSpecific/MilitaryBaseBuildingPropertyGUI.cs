/*
 * Shows one building property as a row with a name, an icon and a formatted value, fed a
 * BuildingGUIProperty as its data object by MilitaryBaseBuildingInfoNonUnit. CheckDataValidity
 * accepts only a boxed BuildingGUIProperty. RebuildGUI reads the name and icon from the property's
 * configuration and the value text from FormatValue. Awake caches the three UI elements by ID
 * before the base class wakes.
 */
using UnityEngine;
using JetBrains.Annotations;


namespace Our.UI
{
	using UI = UnityEngine.UI;
	/// <summary>
	/// GUI for indicating a property/information about a military base building.
	/// Used in component MilitaryBaseBuildingInfoNonUnit.
	/// </summary>
	/// <see cref="MilitaryBaseBuildingInfoNonUnit"/>
	public class MilitaryBaseBuildingPropertyGUI : GuiDataComponentBase
	{
		private const string TAG = "MilitaryBaseBuildingInfoProperty: ";
		private const bool CheckForErrors = true;
		
		//--------------------------------------------------------------------------
		// Cached Components
		private UI.Text _PropertyNameText;
		private UI.Image _PropertyIconImage;
		private UI.Text _PropertyValueText;

		// Inspector
		[SerializeField][RequiredComponentIDAttribute(typeof(UI.Text))]
		protected string _PropertyNameTextComponentID = "property_name_text";

		[SerializeField][RequiredComponentIDAttribute(typeof(UI.Image))]
		protected string _PropertyIconImageComponentID = "property_icon_image";

		[SerializeField][RequiredComponentIDAttribute(typeof(UI.Text))]
		protected string _PropertyValueTextComponentID = "property_value_text";

		//--------------------------------------------------------------------------
		private void UpdateComponentsWithID()
		{
			// Each ID comes from the inspector field with the matching name.
			_PropertyNameText = NewComponentsWithID.GetRegisteredComponent<UI.Text>(_PropertyNameTextComponentID);
			_PropertyIconImage = NewComponentsWithID.GetRegisteredComponent<UI.Image>(_PropertyIconImageComponentID);
			_PropertyValueText = NewComponentsWithID.GetRegisteredComponent<UI.Text>(_PropertyValueTextComponentID);
		}
		
		//--------------------------------------------------------------------------
		public BuildingGUIProperty BuildingGUIProperty
		{
			// BuildingGUIProperty is a value type, so the as cast unboxes a fresh copy on every
			// read, and Value throws InvalidOperationException when Data is null or of another
			// type.
			get { return (Data as BuildingGUIProperty?).Value; }
		}
		
		//==========================================================================
		// PUBLIC
			
		//--------------------------------------------------------------------------
		public override bool CheckDataValidity(object data)
		{
			// Only a boxed BuildingGUIProperty passes; null or any other type returns false.
			return (data as BuildingGUIProperty?).HasValue;
		}
		
		//--------------------------------------------------------------------------
		protected override void RebuildGUI()
		{
			// While no data is set, the update is skipped and the previous texts stay in place.
			if(Data != null)
			{
				// Initialize UI components visuals with the data
				_PropertyNameText.text = BuildingGUIProperty._Configuration._Name;
				_PropertyIconImage.sprite = BuildingGUIProperty._Configuration._Icon;
				_PropertyValueText.text = BuildingGUIProperty.FormatValue();
			}
		}
		
		//==========================================================================
		// PRIVATE, PROTECTED

		//--------------------------------------------------------------------------
		protected void Awake()
		{
			UpdateComponentsWithID();
			base.Awake();
		}
	}
}
