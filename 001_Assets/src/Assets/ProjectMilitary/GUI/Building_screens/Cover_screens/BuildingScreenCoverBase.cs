/*
 * Shared building screen for one cover type. Subclasses supply the cover data handler and building
 * data. Awake registers the screen in a static list, resolves its Text, Image and Button
 * components by ID, then hooks the factory buttons. RebuildGUI fills in the cover's name, sprite,
 * created capacity and optional free capacity. A factory button opens the cover factory screen and
 * closes this one.
 */
using UnityEngine;
using UnityEngine.UI;
	using System.Collections.Generic;

namespace Our.UI {

  public abstract class BuildingScreenCoverBase : BuildingScreenBase, IComponentWithGameDataWithSkillTree
  {
    private const string TAG = "BuildingScreenCoverBase: ";

	public abstract CoverDataHandlerBase CoverDataHandler { get; }
	
	[RequiredComponentID(typeof(Text), true)]
	[SerializeField]	
    protected string _UnitNameTextComponentID = "unit_name_text";
	
	[SerializeField]
	[RequiredComponentID(typeof(Image), true)]
    protected string _UnitImageTextComponentID = "unit_image";
	
	[SerializeField]
	[RequiredComponentID(typeof(Text), true)]
	protected string _CapacityTextComponentID = "capacity_text";
	
	[SerializeField]
	[RequiredComponentID(typeof(Text), true)]
	protected string _ConstructibleCapacityTextComponentID = string.Empty;
	
	[SerializeField]
	[RequiredComponentID(typeof(Button), true)]
	protected string _CoverFactoryButtonComponentID = "cover_factory_button";

	private Text _UnitName;
	private Image _UnitImage;
	private Text _CapacityText;
	private Text _ConstructibleCapacityText;
	private List< Button > _CoverFactoryButtons;
	
	[SerializeField]
	private Sprite _UnitImageSprite;

		/// <summary>
		/// Holds every awake cover screen. Entries are added in Awake and removed in OnDestroy, so
		/// FindCoverScreen only sees live screens.
		/// </summary>
		private static List< BuildingScreenCoverBase > _CoverScreens = new List< BuildingScreenCoverBase >();

		public static BuildingScreenCoverBase FindCoverScreen(CoverDataHandlerBase coverDataHandler)
		{
			// Matches a screen whose building data is the same object as the handler's cover
			// building. List.Find returns null when no screen matches.
			return _CoverScreens.Find((BuildingScreenCoverBase s) => s.BuildingDataBase == coverDataHandler.CoverBuildingHandler);
		}

		protected BuildingScreenCoverBase()
		{}
		
		IGameDataWithSkillTree IComponentWithGameDataWithSkillTree.GameDataWithSkillTree { get { return CoverDataHandler; } }

		private void UpdateComponentsWithID()
		{
			if (!_UnitNameTextComponentID.IsEmptyOrNull())
				_UnitName = NewComponentsWithID.GetRegisteredComponent<Text>(_UnitNameTextComponentID);

			if (!_UnitImageTextComponentID.IsEmptyOrNull())
				_UnitImage = NewComponentsWithID.GetRegisteredComponent<Image>(_UnitImageTextComponentID);

			// Capacity text and factory buttons are looked up with no empty-ID check. RebuildGUI
			// and Awake then use them without null checks, so these IDs must resolve.
			_CapacityText = NewComponentsWithID.GetRegisteredComponent< Text >(_CapacityTextComponentID);
			
			if (!_ConstructibleCapacityTextComponentID.IsEmptyOrNull())
				_ConstructibleCapacityText = NewComponentsWithID.GetRegisteredComponent<Text>(_ConstructibleCapacityTextComponentID);

			_CoverFactoryButtons =  NewComponentsWithID.GetRegisteredComponents<Button>(_CoverFactoryButtonComponentID);
		}

		[ContextMenu("Update Unit Image")]
		public void UpdateUnitImage()
		{
			// Components are resolved again here because this context-menu action can run in the
			// editor before Awake.
			UpdateComponentsWithID();

			if (_UnitImage != null && _UnitImageSprite != null)
				_UnitImage.sprite = _UnitImageSprite;
		}

		protected override void Awake()
		{
			_CoverScreens.Add(this);

			// IDs are resolved before base.Awake and before buttons are hooked, because the button
			// list is read right after.
			UpdateComponentsWithID();
			
			base.Awake();
			
			_CoverFactoryButtons.ForEach((Button b) => b.onClick.AddListener(OnCoverFactoryButtonClicked));
		}
		
		protected override void OnDestroy()
		{
			_CoverScreens.Remove(this);

			base.OnDestroy();
		}
		
		protected override void RebuildGUI()
		{
			base.RebuildGUI();
			
			if (_UnitName != null)
				_UnitName.text = CoverDataHandler.CoverName;

			if (_UnitImage != null && _UnitImageSprite != null)
				_UnitImage.sprite = _UnitImageSprite;
				
			_CapacityText.text = CoverDataHandler.GetCurrentPlayerCreatedCoversCapacity().ToString();
			
			if (_ConstructibleCapacityText != null)
				_ConstructibleCapacityText.text = CoverDataHandler.CalcFreeNotCreatedCoverCapacity().ToString();
		}

		/// <summary>
		/// Opens the cover factory screen through its singleton before closing this one.
		/// </summary>
		private void OnCoverFactoryButtonClicked()
		{
			BuildingScreenCover.Get().OpenScreen();
			CloseScreen();
		}
	}
}
