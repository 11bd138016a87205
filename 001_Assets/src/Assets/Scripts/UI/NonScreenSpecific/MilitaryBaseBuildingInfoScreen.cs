/*
 * Runs the building info screen as a single instance reached through Get(). OpenScreen stores the
 * building and its data through SetData. SetData first unsubscribes from the previous data's
 * level-change event and closes the soldier, cover and non-unit info components, then subscribes
 * to the new data and opens the component that matches its handler type. RebuildGUI fills the name
 * and building image and asks the chosen info component to rebuild; it runs whenever the screen
 * becomes visible and whenever the shown building's level changes. Becoming invisible calls
 * SetData with nulls, which drops the subscription and closes the info components.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Our.UI
{
	using UI = UnityEngine.UI;
	/// <summary>
	/// Shows information about a selected building when opened.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class MilitaryBaseBuildingInfoScreen : BaseUnityUIScreen, IRestrictiveScreen
	{
		private const string TAG = "MilitaryBaseBuildingInfoScreen: ";

		/// <summary>
		/// Set by the first instance whose Awake runs; Get() returns null before that.
		/// </summary>
		private static MilitaryBaseBuildingInfoScreen _Instance;
		
		// Cached components
		private List<UI.Button> _CloseButtons;
		private UI.Text _BuildingNameText;
		private BuildingImageGui _BuildingImageGui;
		private NewRequiredComponentsWithID _NewComponentsWithID;

		private MilitaryBaseBuildingBase _CurrentBuilding;
		private BuildingDataHandlerBase _CurrentBuildingData;
		private MilitaryBaseBuildingInfoSoldier _MilitaryBaseBuildingInfoSoldier;
		private MilitaryBaseBuildingInfoCover _MilitaryBaseBuildingInfoCover;
		private MilitaryBaseBuildingInfoNonUnit _MilitaryBaseBuildingInfoNonUnit;
		/// <summary>
		/// Chosen in OnAfterDataChange and not cleared when the data is set to null, so it keeps
		/// pointing at the last component opened.
		/// </summary>
		private MilitaryBaseBuildingInfoBase _CurrentBuildingInfo;

		// Inspector
		[RequiredComponentIDAttribute(typeof(UI.Button))]
		[SerializeField] 
		protected string _CloseButtonComponentID = "close_button";

		[SerializeField][RequiredComponentIDAttribute(typeof(UI.Text))]
		protected string _BuildingNameTextComponentID = "building_name_text";

		[SerializeField][RequiredComponentIDAttribute(typeof(BuildingImageGui))]
		protected string _BuildingImageGuiComponentID = "building_image_gui";
		
		//--------------------------------------------------------------------------
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				// Looked up, or added, on first access and then cached; the RequireComponent
				// attribute on the class normally means the component already exists.
				if(_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}

				return _NewComponentsWithID;
			}
		}

		//--------------------------------------------------------------------------
		private void UpdateComponentsWithID()
		{
			// Plural lookup: every button registered under the close ID gets the close listener in
			// Awake.
			_CloseButtons = NewComponentsWithID.GetRegisteredComponents<UI.Button>(_CloseButtonComponentID);
			_BuildingNameText = NewComponentsWithID.GetRegisteredComponent<UI.Text>(_BuildingNameTextComponentID);
			_BuildingImageGui = NewComponentsWithID.GetRegisteredComponent<BuildingImageGui>(_BuildingImageGuiComponentID);
		}

		//--------------------------------------------------------------------------
		public static MilitaryBaseBuildingInfoScreen Get()
		{
			return _Instance;
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// Opens the info component for a specific building.
		/// </summary>
		/// <param name="building">Building to display information about.</param>
		/// <param name="buildingData">Data of the building to display information about.</param>
		public void OpenScreen(MilitaryBaseBuildingBase building, BuildingDataHandlerBase buildingData)
		{
			// An already open screen is closed first, so the new data is set on a closed screen
			// rather than under a visible one.
			if(IsOpenedOrOpening)
			{
				CloseScreen();
			}

			// Data is set before OpenScreen() so that RebuildGUI, run from OnBecameVisible, reads
			// the new building and the new info component.
			SetData(building, buildingData);
			OpenScreen();
		}
		
		//--------------------------------------------------------------------------
		/// <summary>
		/// Opens the info component for a specific soldier (displays information about the soldier building).
		/// </summary>
		/// <param name="soldierDataHandler">Soldier to display information about (through his building).</param>
		public void OpenScreen(SoldierDataHandlerBase soldierDataHandler)
		{
			// The building comes from the soldier's building screen, while the data passed on is
			// the soldier's own BuildingDataHandler.
			SoldierBuildingScreenBase soldierBuildingScreen = SoldierBuildingScreenBase.GetSoldierBuildingScreen(soldierDataHandler);
			OpenScreen(soldierBuildingScreen.MilitaryBaseBuilding, soldierDataHandler.BuildingDataHandler);
		}
		
		//==========================================================================
		// PROTECTED
			
		//--------------------------------------------------------------------------
		protected override void Awake()
		{
			// Singleton
			if(_Instance == null)
			{
				// The first instance to wake becomes the one returned by Get().
				_Instance = this;
			}
			else
			{
				// A duplicate logs and returns at once, so it caches no components, skips
				// base.Awake and wires no close buttons.
				Debug.LogError("MilitaryBaseBuildingInfoScreen: Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			UpdateComponentsWithID();
			
			// All three info components are looked up on this same GameObject; OnBeforeDataChange
			// calls Close on each of them.
			_MilitaryBaseBuildingInfoSoldier = GetComponent<MilitaryBaseBuildingInfoSoldier>();
			_MilitaryBaseBuildingInfoCover = GetComponent<MilitaryBaseBuildingInfoCover>();
			_MilitaryBaseBuildingInfoNonUnit = GetComponent<MilitaryBaseBuildingInfoNonUnit>();
			
			// Call the base
			base.Awake();
			
			// Setup cached components						
			_CloseButtons.ForEach(b => b.onClick.AddListener(OnCloseButtonClicked));
		}
		
		//--------------------------------------------------------------------------
		protected override void OnBecameVisible()
		{
			base.OnBecameVisible();
		
			// Rebuilds on every show, because the data is reset to null each time the screen is
			// hidden.
			RebuildGUI();
		}
		
		//--------------------------------------------------------------------------
		protected override void OnBecameInvisible()
		{
			base.OnBecameInvisible();
			
			// Clearing the data unsubscribes from the level event, so level changes do not rebuild
			// a hidden screen.
			SetData(null, null);
		}
		
		//--------------------------------------------------------------------------
		protected void RebuildGUI()
		{
			// Initialize the UI components to show the data provided by the Building Data
			_BuildingNameText.text = _CurrentBuildingData.BuildingName;
			// Needs _CurrentBuildingData and _CurrentBuildingInfo to be set, which SetData ensures
			// while the screen shows data. The image level comes from the info component rather
			// than straight from the data.
			_BuildingImageGui.SetBuilding(_CurrentBuilding, _CurrentBuildingInfo.GetIndicatedBuildingLevel());

			_CurrentBuildingInfo.RebuildGUI();
		}
		
		//==========================================================================
		// PRIVATE
		
		//--------------------------------------------------------------------------
		private void SetData(MilitaryBaseBuildingBase building, BuildingDataHandlerBase buildingData)
		{
			// The old data has to be released while the fields still reference it, otherwise its
			// event handler would stay attached.
			OnBeforeDataChange();
			
			_CurrentBuilding = building;
			_CurrentBuildingData = buildingData;
			
			OnAfterDataChange();
		}
		
		//--------------------------------------------------------------------------
		private void OnBeforeDataChange()
		{
			if(_CurrentBuildingData != null)
			{
				// Removing the handler here keeps a single subscription, to the building currently
				// shown.
				_CurrentBuildingData._OnBuildingLevelChanged -= OnBuildingLevelChanged;
			}

			// Close all possible info components.
			_MilitaryBaseBuildingInfoSoldier.Close();
			_MilitaryBaseBuildingInfoCover.Close();
			_MilitaryBaseBuildingInfoNonUnit.Close();
		}
		
		//--------------------------------------------------------------------------
		private void OnAfterDataChange()
		{
			if(_CurrentBuildingData != null)
			{
				_CurrentBuildingData._OnBuildingLevelChanged += OnBuildingLevelChanged;
			
				// Soldier is tested before cover, so a handler implementing both interfaces is
				// shown as a soldier; every other handler falls through to the non-unit component.
				if (_CurrentBuildingData is ISoldierBuildingDataHandler)
				{
					_CurrentBuildingInfo = _MilitaryBaseBuildingInfoSoldier;
				}
				else if(_CurrentBuildingData is ICoverBuildingDataHandler)
				{
					_CurrentBuildingInfo = _MilitaryBaseBuildingInfoCover;
				}
				else
				{
					_CurrentBuildingInfo = _MilitaryBaseBuildingInfoNonUnit;
				}

				// Only non-null data opens a component, so SetData(null, null) leaves all three
				// info components closed.
				_CurrentBuildingInfo.Open(_CurrentBuildingData);
			}
		}
		
		//==========================================================================
		// EVENT HANDLING

		//--------------------------------------------------------------------------
		private void OnCloseButtonClicked()
		{
			CloseScreen();
		}
	
		//--------------------------------------------------------------------------
		private void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			// The level arguments are ignored and the whole screen is rebuilt.
			RebuildGUI();
		}
	} // class
}
