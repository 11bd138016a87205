/*
 * Fills the cover section of the building info screen when the base class's data handler is also
 * an ICoverBuildingDataHandler. RebuildGUI shows the cover sprite, the cover type sprite and the
 * skin description, plus a standard or elite status taken from the cover's skill tree. Awake first
 * looks up each UI element by its inspector ID through NewComponentsWithID and caches it, so
 * RebuildGUI must not run before Awake. When the handler is not a cover handler, RebuildGUI writes
 * nothing and the elements keep what they last showed.
 */
using UnityEngine;
using JetBrains.Annotations;


namespace Our.UI
{
	using UI = UnityEngine.UI;
	/// <summary>
	/// Info component for military base buildings that are covers.
	/// </summary>
	public class MilitaryBaseBuildingInfoCover : MilitaryBaseBuildingInfoBase
	{
		private const string TAG = "MilitaryBaseBuildingInfoCover: ";
		private const bool CheckForErrors = true;
		
		// Cached Components
		private UI.Image _CoverImage;
		/// <summary>
		/// The cached elements below are each filled by UpdateComponentsWithID from the ID field
		/// with the matching name.
		/// </summary>
		private UI.Image _CoverTypeImage;
		private UI.Text _CoverStatusText;
		private Transform _CoverStandardStatusIndicator;
		private Transform _CoverEliteStatusIndicator;
		private UI.Text _CoverSkinDescriptionText;

		// Inspector
		[SerializeField][RequiredComponentIDAttribute(typeof(UI.Image))]
		protected string _CoverImageComponentID = "cover_image";

		[SerializeField][RequiredComponentIDAttribute(typeof(UI.Image))]
		protected string _CoverTypeImageComponentID = "cover_type_image";

		[SerializeField][RequiredComponentIDAttribute(typeof(UI.Text))]
		protected string _CoverStatusTextComponentID = "cover_status_text";

		[SerializeField][RequiredComponentIDAttribute(typeof(Transform))]
		protected string _CoverStandardStatusIndicatorComponentID = "cover_standard_status_indicator";

		[SerializeField][RequiredComponentIDAttribute(typeof(Transform))]
		protected string _CoverEliteStatusIndicatorComponentID = "cover_elite_status_indicator";

		[SerializeField][RequiredComponentIDAttribute(typeof(UI.Text))]
		protected string _CoverSkinDescriptionTextComponentID = "cover_skin_description_text";

		/// <summary>
		/// Label for a cover whose skill tree has not unlocked elite status; RebuildGUI picks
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
			// the RequiredComponentIDAttribute on that field names the component type the lookup
			// expects.
			_CoverImage = NewComponentsWithID.GetRegisteredComponent<UI.Image>(_CoverImageComponentID);
			_CoverTypeImage = NewComponentsWithID.GetRegisteredComponent<UI.Image>(_CoverTypeImageComponentID);
			_CoverStatusText = NewComponentsWithID.GetRegisteredComponent<UI.Text>(_CoverStatusTextComponentID);
			_CoverStandardStatusIndicator = NewComponentsWithID.GetRegisteredComponent<Transform>(_CoverStandardStatusIndicatorComponentID);
			_CoverEliteStatusIndicator = NewComponentsWithID.GetRegisteredComponent<Transform>(_CoverEliteStatusIndicatorComponentID);
			_CoverSkinDescriptionText = NewComponentsWithID.GetRegisteredComponent<UI.Text>(_CoverSkinDescriptionTextComponentID);
		}

		//--------------------------------------------------------------------------
		public ICoverBuildingDataHandler CoverBuildingDataHandler
		{
			// The as cast gives null when the base handler is missing or does not implement
			// ICoverBuildingDataHandler, which is why RebuildGUI tests this property first.
			get { return BuildingDataHandler as ICoverBuildingDataHandler; }
		}
		
		//--------------------------------------------------------------------------
		public CoverDataHandlerBase CoverDataHandler
		{
			// Dereferences CoverBuildingDataHandler without a check, so read it only after that
			// property has been confirmed non-null.
			get { return CoverBuildingDataHandler.CoverDataHandler; }
		}
		
		//==========================================================================
		// PUBLIC
		
		//--------------------------------------------------------------------------
		public override void RebuildGUI()
		{
			base.RebuildGUI();
			
			// Initialize the UI texts and similar components to show the data provided by the Handler
			if(CoverBuildingDataHandler != null)
			{
				// Read once so that the status text and both indicators agree on the same elite
				// flag.
				bool coverIsElite = CoverDataHandler.SkillTree.EliteStatusUnlocked;

				_CoverImage.sprite = CoverDataHandler.CoverSprite;
				_CoverTypeImage.sprite = CoverDataHandler.CoverTypeSprite;
				// Chooses the label by the elite flag; assigning a LocalisedString to the text
				// relies on its conversion to string.
				_CoverStatusText.text = !coverIsElite ? _StandardStatusString : _EliteStatusString;
				// Exactly one indicator ends up active: with the elite flag true the elite
				// indicator shows and the standard one hides, and with it false the reverse.
				_CoverStandardStatusIndicator.gameObject.SetActive(!coverIsElite);
				_CoverEliteStatusIndicator.gameObject.SetActive(coverIsElite);
				_CoverSkinDescriptionText.text = CoverDataHandler.CoverSkinDescription;
			}
		}
		
		//==========================================================================
		// PRIVATE, PROTECTED

		//--------------------------------------------------------------------------
		protected void Awake()
		{
			// Components are cached before base.Awake, so anything base.Awake triggers finds these
			// fields already set.
			UpdateComponentsWithID();
			base.Awake();
		}

		//--------------------------------------------------------------------------
		protected override void OnBeforeDataChange()
		{
			base.OnBeforeDataChange();

			if(BuildingDataHandler != null)
			{
				// Unsubscribe from events we are subscribed to
			}
		}
		
		//--------------------------------------------------------------------------
		protected override void OnAfterDataChange()
		{
			base.OnAfterDataChange();
			
			if(BuildingDataHandler != null)
			{
				// Subscribe to events we want to know about
			}
		}
	} // class
}
