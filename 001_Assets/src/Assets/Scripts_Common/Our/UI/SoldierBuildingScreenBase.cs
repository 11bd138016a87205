/*
 * Shows a soldier building's screen and keeps it current: the soldier's name, unit sprite,
 * capacity, elite status and the button that buys elite status. Every value is read through the
 * abstract SoldierData, which subclasses supply. Awake looks up the UI components and then
 * registers the screen in a static map keyed by that data. Start subscribes to the skill tree's
 * elite-unlock event, and OnDestroy removes both the subscription and the map entry. The elite
 * button only asks the skill tree to unlock; the label and button change when the unlock event
 * comes back.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

namespace Our.UI
{
	public abstract class SoldierBuildingScreenBase : BuildingScreenBase, IComponentWithGameDataWithSkillTree
	{
		private const string TAG = "SoldierBuildingScreenBase: ";
		
		#region Serialized data
		/// <summary>
		/// These IDs name elements in the screen's component registry. The capacity, elite label
		/// and purchase button are always looked up, while the unit name and image are looked up
		/// only when their ID is not empty.
		/// </summary>
		[RequiredComponentID(typeof(Text), true), SerializeField] protected string _BuildingCapacityComponentID = "building_capacity_label";
		[RequiredComponentID(typeof(Text), true), SerializeField] protected string _EliteStatusLabelComponentID = "elite_status_label";
		[RequiredComponentID(typeof(Button), true), SerializeField] protected string _PurchaseEliteStatusButtonComponentID = "purchase_elite_status_button";
		
		[RequiredComponentID(typeof(Text), true), SerializeField] protected string _UnitNameTextComponentID = "unit_name_text";
		[RequiredComponentID(typeof(Image), true), SerializeField] protected string _UnitImageTextComponentID = "unit_image";
		/// <summary>
		/// Assigned to the unit image whenever both this sprite and the image are present, both on
		/// rebuild and from the context menu.
		/// </summary>
		[SerializeField] private Sprite _UnitImageSprite;
		#endregion Serialized data

		#region Instance data
		private Text _BuildingCapacityLabel = null;
		private Text _EliteStatusLabel = null;
		private Button _PurchaseEliteStatusButton = null;

		private Text _UnitName = null;
		private Image _UnitImage = null;
		#endregion Instance data

		/// <summary>
		/// Everything below reads through this handler, so it must be available by Awake, when the
		/// screen registers itself under it.
		/// </summary>
		public abstract SoldierDataHandlerBase SoldierData { get; }

		#region GameDataWithSkillTree
		public string SoldierGameDataTypeID
		{
			get
			{
				return this.SoldierData.GameDataTypeID;
			}
		}

		public override BuildingDataHandlerBase BuildingDataBase
		{
			get 
			{
				return this.SoldierData.BuildingDataHandler;
			}
		}

		/// <summary>
		/// Maps the skill tree's single elite flag to the two-value enum that the base screen uses.
		/// </summary>
		public override BuildingScreenBase.BuildingInfoDataEliteStatus BuildingInfoEliteStatus
		{
			get
			{
				return this.SoldierData.SkillTree.EliteStatusUnlocked 
					? BuildingScreenBase.BuildingInfoDataEliteStatus.Elite 
					: BuildingScreenBase.BuildingInfoDataEliteStatus.Standard;
			}
		}

		/// <summary>
		/// The explicit implementation gives skill-tree components the same soldier data that this
		/// screen shows.
		/// </summary>
		IGameDataWithSkillTree IComponentWithGameDataWithSkillTree.GameDataWithSkillTree { get { return this.SoldierData; } }
		#endregion GameDataWithSkillTree

		void UpdateComponentsWithID()
		{
			_BuildingCapacityLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_BuildingCapacityComponentID);
			_EliteStatusLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_EliteStatusLabelComponentID);
			_PurchaseEliteStatusButton = NewComponentsWithID.GetRegisteredComponent<Button>(_PurchaseEliteStatusButtonComponentID);

			// An empty or null ID leaves the field null, and RebuildGUI then skips that element.
			if(_UnitNameTextComponentID.IsEmptyOrNull() == false)
				_UnitName = NewComponentsWithID.GetRegisteredComponent<Text>(_UnitNameTextComponentID);

			if(_UnitImageTextComponentID.IsEmptyOrNull() == false)
				_UnitImage = NewComponentsWithID.GetRegisteredComponent<Image>(_UnitImageTextComponentID);
		}

		/// <summary>
		/// Holds at most one screen per soldier data handler. Setting the entry again replaces the
		/// earlier screen, and the indexer throws KeyNotFoundException for a handler that has no
		/// live screen.
		/// </summary>
		private static Dictionary<SoldierDataHandlerBase, SoldierBuildingScreenBase> _SoldierBuildingScreens = new Dictionary<SoldierDataHandlerBase, SoldierBuildingScreenBase>();
		public static SoldierBuildingScreenBase GetSoldierBuildingScreen(SoldierDataHandlerBase soldierDataHandler)
		{
			return _SoldierBuildingScreens[soldierDataHandler];
		}

		/// <summary>
		/// The lookups run again first, so the image field is filled even when the method is called
		/// from the inspector menu instead of at runtime.
		/// </summary>
		[ContextMenu("Update Unit Image")]
		public void UpdateUnitImage()
		{
			UpdateComponentsWithID();

			if(_UnitImage != null && _UnitImageSprite != null)
			{
				_UnitImage.sprite = _UnitImageSprite;
			}
		}

		/// <summary>
		/// Always closes the screen and returns true. The hospital button opens the hospital screen
		/// only on a true result.
		/// </summary>
		public bool TryCloseScreen()
		{
			this.CloseScreen();
			return true;
		}

		protected override void RebuildGUI()
		{
			base.RebuildGUI();

			if(_UnitName != null)
				_UnitName.text = this.SoldierData.SoldierName;

			// Set sprite in case last time it wasn't available (for example when using soldier images from
			// server, already downloaded images aren't available from server in case soldier profile hasn't been updated)
			if(_UnitImage != null && _UnitImageSprite != null)
				_UnitImage.sprite = _UnitImageSprite;

			if(_BuildingCapacityLabel != null)
				_BuildingCapacityLabel.text = this.SoldierData.SoldierCapacity.ToString();

			this.UpdateEliteStatusRelatedGUI();
		}

		/// <summary>
		/// Runs on every rebuild and on each elite unlock. The button stays clickable only while
		/// the skill tree reports that elite status can be unlocked.
		/// </summary>
		protected void UpdateEliteStatusRelatedGUI()
		{
			_EliteStatusLabel.text = Localisation.Get().GetString(this.SoldierData.SkillTree.EliteStatusUnlocked 
			                                                      ? "SOLDIER_STATUS_ELITE"
			                                                      : "SOLDIER_STATUS_STANDARD");
			_PurchaseEliteStatusButton.interactable = this.SoldierData.SkillTree.CanUnlockEliteStatus();
		}
	
		#region UnityEngine
		protected override void OnBeginOpening()
		{
			base.OnBeginOpening();
		}

		protected override void OnClosed()
		{
			base.OnClosed();
		}

		protected override void OnCloseScreenButtonClicked()
		{
			this.TryCloseScreen();
		}

		protected override void Awake()
		{
			this.UpdateComponentsWithID();

			base.Awake();

			_SoldierBuildingScreens[this.SoldierData] = this;
		}

		protected void Start()
		{
			base.Start();

			// The subscription lasts from Start to OnDestroy, not just while the screen is open,
			// so a closed screen still refreshes its elite label when the status changes.
			this.SoldierData.SkillTree._OnEliteStatusUnlocked += OnEliteStatusUnlocked;
			_PurchaseEliteStatusButton.onClick.AddListener(OnPurchaseEliteStatusButtonClicked);
		}
		
		protected void OnDestroy()
		{
			this.SoldierData.SkillTree._OnEliteStatusUnlocked -= OnEliteStatusUnlocked;

			base.OnDestroy();

			_SoldierBuildingScreens.Remove(this.SoldierData);
		}
		#endregion UnityEngine
	
		private void OnEliteStatusUnlocked()
		{
			this.UpdateEliteStatusRelatedGUI();
		}

		private void OnPurchaseEliteStatusButtonClicked()
		{
			// The GUI is not touched here, because the refresh arrives through the
			// _OnEliteStatusUnlocked handler.
			this.SoldierData.SkillTree.UnlockEliteStatus();
		}
	}
}
