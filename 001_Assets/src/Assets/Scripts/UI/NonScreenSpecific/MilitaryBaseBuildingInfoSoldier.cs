/*
 * Fills the soldier section of the building info screen when the base class's data handler is an
 * ISoldierBuildingDataHandler. It shows the soldier's standard sprite and a standard or elite
 * status taken from the soldier's skill tree. It also shows the icon, header and description of
 * the soldier's special ability. Awake looks up each UI element by its inspector ID and caches it
 * before the base class wakes, and RebuildGUI writes the cached elements from the soldier data.
 * When the handler is not a soldier handler, RebuildGUI leaves the elements as they were.
 */
using UnityEngine;
using JetBrains.Annotations;


namespace Our.UI
{
	using UI = UnityEngine.UI;
	/// <summary>
	/// Info component for military base buildings that are soldiers.
	/// </summary>
	public class MilitaryBaseBuildingInfoSoldier : MilitaryBaseBuildingInfoBase
	{
		private const string TAG = "MilitaryBaseBuildingInfoSoldier: ";
		private const bool CheckForErrors = true;
		
		// Cached Components
		private UI.Image _SoldierImage;
		/// <summary>
		/// The cached elements below are each filled by UpdateComponentsWithID from the ID field
		/// with the matching name.
		/// </summary>
		private UI.Text _SoldierStatusText;
		private Transform _SoldierStandardStatusIndicator;
		private Transform _SoldierEliteStatusIndicator;
		private UI.Image _SoldierTalentImage;
		private UI.Text _SoldierTalentNameText;
		private UI.Text _SoliderTalentDescriptionText;

		// Inspector
		[SerializeField][RequiredComponentIDAttribute(typeof(UI.Image))]
		protected string _SoldierImageComponentID = "soldier_image";

		[SerializeField][RequiredComponentIDAttribute(typeof(UI.Text))]
		protected string _SoldierStatusTextComponentID = "soldier_status_text";

		[SerializeField][RequiredComponentIDAttribute(typeof(Transform))]
		protected string _SoldierStandardStatusIndicatorComponentID = "soldier_standard_status_indicator";

		[SerializeField][RequiredComponentIDAttribute(typeof(Transform))]
		protected string _SoldierEliteStatusIndicatorComponentID = "soldier_elite_status_indicator";

		[SerializeField][RequiredComponentIDAttribute(typeof(UI.Image))]
		protected string _SoldierTalentImageComponentID = "soldier_talent_image";

		[SerializeField][RequiredComponentIDAttribute(typeof(UI.Text))]
		protected string _SoldierTalentNameTextComponentID = "soldier_talent_name_text";

		[SerializeField][RequiredComponentIDAttribute(typeof(UI.Text))]
		protected string _SoliderTalentDescriptionTextComponentID = "soldier_talent_description_text";

		/// <summary>
		/// Label for a soldier whose skill tree has not unlocked elite status; RebuildGUI picks
		/// between this and _EliteStatusString.
		/// </summary>
		[SerializeField]
		private LocalisedString _StandardStatusString = new LocalisedString("SOLDIER_STATUS_STANDARD");

		[SerializeField]
		private LocalisedString _EliteStatusString = new LocalisedString("SOLDIER_STATUS_ELITE");

		//--------------------------------------------------------------------------
		private void UpdateComponentsWithID()
		{
			// Each lookup uses the ID string from the inspector field with the matching name, and
			// the attribute on that field names the component type expected.
			_SoldierImage = NewComponentsWithID.GetRegisteredComponent<UI.Image>(_SoldierImageComponentID);
			_SoldierStatusText = NewComponentsWithID.GetRegisteredComponent<UI.Text>(_SoldierStatusTextComponentID);
			_SoldierStandardStatusIndicator = NewComponentsWithID.GetRegisteredComponent<Transform>(_SoldierStandardStatusIndicatorComponentID);
			_SoldierEliteStatusIndicator = NewComponentsWithID.GetRegisteredComponent<Transform>(_SoldierEliteStatusIndicatorComponentID);
			_SoldierTalentImage = NewComponentsWithID.GetRegisteredComponent<UI.Image>(_SoldierTalentImageComponentID);
			_SoldierTalentNameText = NewComponentsWithID.GetRegisteredComponent<UI.Text>(_SoldierTalentNameTextComponentID);
			_SoliderTalentDescriptionText = NewComponentsWithID.GetRegisteredComponent<UI.Text>(_SoliderTalentDescriptionTextComponentID);
		}
		
		//--------------------------------------------------------------------------
		public ISoldierBuildingDataHandler SoldierBuildingDataHandler
		{
			// The as cast gives null for a missing or non-soldier handler, which is why RebuildGUI
			// checks this property before anything else.
			get { return BuildingDataHandler as ISoldierBuildingDataHandler; }
		}
		
		//--------------------------------------------------------------------------
		public SoldierDataHandlerBase SoldierDataHandler
		{
			// Has no null check, so read it only after SoldierBuildingDataHandler has been
			// confirmed non-null.
			get { return SoldierBuildingDataHandler.SoldierDataHandler; }
		}
		
		//==========================================================================
		// PUBLIC
		
		//--------------------------------------------------------------------------
		public override void RebuildGUI()
		{
			base.RebuildGUI();
			
			// Initialize the UI texts and similar components to show the data provided by the Handler
			if(SoldierBuildingDataHandler != null)
			{
				// Read once so that the status text and both indicators agree on the same elite
				// flag.
				bool soldierIsElite = SoldierDataHandler.SkillTree.EliteStatusUnlocked;

				// Always the standard sprite, whatever the elite flag says.
				_SoldierImage.sprite = SoldierDataHandler.SoldierStandardSprite;
				// Assigning a LocalisedString to the text relies on its conversion to string.
				_SoldierStatusText.text = !soldierIsElite ? _StandardStatusString : _EliteStatusString;
				// Exactly one indicator is active: the elite one when the flag is true, otherwise
				// the standard one.
				_SoldierStandardStatusIndicator.gameObject.SetActive(!soldierIsElite);
				_SoldierEliteStatusIndicator.gameObject.SetActive(soldierIsElite);
				// The icon, title and description all come from the same special-ability GUI data,
				// so they describe one ability together.
				_SoldierTalentImage.sprite = SoldierDataHandler._SpecialAbilityGuiData._HeaderIcon;
				_SoldierTalentNameText.text = SoldierDataHandler._SpecialAbilityGuiData._Header;
				_SoliderTalentDescriptionText.text = SoldierDataHandler._SpecialAbilityGuiData._Description;
			}
		}
		
		//==========================================================================
		// PRIVATE, PROTECTED

		//--------------------------------------------------------------------------
		protected void Awake()
		{
			// Caching comes before base.Awake, so anything base.Awake triggers sees these fields
			// set.
			UpdateComponentsWithID();
			base.Awake();
		}

		//--------------------------------------------------------------------------
		protected override void OnBeforeDataChange()
		{
			base.OnBeforeDataChange();
			
			if(SoldierBuildingDataHandler != null)
			{
				// Unsubscribe from events we are subscribed to
			}
		}
		
		//--------------------------------------------------------------------------
		protected override void OnAfterDataChange()
		{
			base.OnAfterDataChange();
			
			if(SoldierBuildingDataHandler != null)
			{
				// Subscribe to events we want to know about
			}
		}
	} // class
}
