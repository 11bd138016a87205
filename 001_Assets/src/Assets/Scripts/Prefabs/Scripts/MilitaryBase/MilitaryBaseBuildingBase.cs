using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Our.UI;

namespace Our
{
	/// <summary>
	/// Start fetches this component with GetComponent and uses it without a null check, so the
	/// requirement has to stay.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
    public abstract class MilitaryBaseBuildingBase : MonoBehaviour
    {
		private const string TAG = "MilitaryBaseBuildingBase: ";

		// Inspector properties
		[SerializeField] protected SpriteRenderer _SelectionHighlight;		// Renderer used to show that the building is selected
		[SerializeField] protected string _SelectionSoundID;				// Sound id in TCSoundManager

		// Public event
		public OnUpgradeStateChangedDelegate _OnUpgradeFinished = () => { };
		/// <summary>
		/// Both start as empty lambdas so they can be invoked without a null check. Assigning null
		/// to either would make the data event handlers throw.
		/// </summary>
		public OnUpgradeStateChangedDelegate _OnUpgradeStarted = () => { };

		// Ids for input components
		[SerializeField] [RequiredComponentIDAttribute(typeof(Component))]		protected string _NotifyComponentID = "BuildingNotifyComponent";	// Notification component root id
		/// <summary>
		/// Resolved in Start, where .gameObject is read straight off the lookup result, so each ID
		/// must be registered on the building.
		/// </summary>
		[SerializeField] [RequiredComponentIDAttribute(typeof(Transform))]		protected string _LevelRestrictedVisualRootID = "LevelRestrictedVisualRootID"; // Building we display when this building is locked because of player level
		[SerializeField] [RequiredComponentIDAttribute(typeof(Transform))]		protected string _BuildingBoostVisualID = "BuildingBoostVisualID"; // Visual we display while a boost is active on this building
		
		// Component references
		protected Component _HUDNotifyObject;		// Notification game object for HUD buildings
		protected GameObject _LevelRestrictedVisual; // Building we display when this building is locked because of player level	
		protected GameObject _BuildingBoostVisual; // Visual we display while a boost is active on this building	
		
        /// <summary>
        /// Indexed by CurrentLevel, so it needs an entry for every level from 0 up to the maximum.
        /// Entry 0 is also used when the commander-level lock lifts.
        /// </summary>
        [SerializeField]
        protected List<BuildingLevelData> _UpgradeLevels = new List<BuildingLevelData>();  // visual data associated with each building level

		// Level data
		protected int _MaximumAllowedUpgradeLevel { get { return BaseBuildingData.MaxBuildingLevel; } }	

		// Class getter
		public List<BuildingLevelData> UpgradeLevels { get { return _UpgradeLevels; } }

        // Delegate
        public delegate void ClickDelegate();
        public delegate void OnUpgradeStateChangedDelegate();

		// States
		[Serializable]
		public enum EBuildingState
		{
			NotAvailable,
			Idle,
			Upgrading
		};

		// Protected members
		protected EBuildingState BuildingState
		{
			get
			{
				EBuildingState Result;
				// A null handler is checked first, so an unavailable building is never reported as
				// upgrading.
				if (BaseBuildingData == null)
					Result = EBuildingState.NotAvailable;
				else if (BaseBuildingData.IsUpgrading)
					Result = EBuildingState.Upgrading;
				else
					Result = EBuildingState.Idle;

				return Result;
			}
		}

        protected GameObject _CurrentVisual;

		/// <summary>
		/// Static and shared by every building type, so at most one building and one actions UI are
		/// active at a time.
		/// </summary>
		protected static MilitaryBaseBuildingBase _CurrentlyActiveBuilding;
		protected static GameObject _CurrentlyActiveBuildingUI;

		protected float _TimeUpgradeStarted;

		// Public common members

        // Hold cuttent building level in int (wrapper for saving)
        public int CurrentLevel { get { return BaseBuildingData.BuildingLevel; } }

		public static MilitaryBaseBuildingBase CurrentlyActiveBuilding { get { return _CurrentlyActiveBuilding; } }

		// Needs to be overriden, holding abstract building data class (main building data)
		abstract public BuildingDataHandlerBase BaseBuildingData { get; }

        #region MonoBehaviour

        protected virtual void Awake()
		{

		}

		/// <summary>
		/// Visual references must be resolved before OnBuildingBoostDeactivated and
		/// UpdateVisualState, which use them.
		/// </summary>
		protected virtual void Start()
        {
			CheckUpgradeLevels ();

			NewRequiredComponentsWithID buildingComponent = GetComponent<NewRequiredComponentsWithID> ();
			_HUDNotifyObject = buildingComponent.GetRegisteredComponent<Component>(_NotifyComponentID);
			_LevelRestrictedVisual = NewRequiredComponentsWithID.GetRegisteredComponent<Transform> (this, _LevelRestrictedVisualRootID).gameObject;
			_BuildingBoostVisual = NewRequiredComponentsWithID.GetRegisteredComponent<Transform> (this, _BuildingBoostVisualID).gameObject;

			// Hides the boost visual by default. Buildings with boosts call base.Start first and
			// then show it again if a boost is already running.
			OnBuildingBoostDeactivated ();

			// Hook level changed callback
			BaseBuildingData._OnBuildingLevelChanged += OnBuildingLevelChanged;
			
			// Hook upgrading state change callback
			BaseBuildingData._OnBuildingUpgrading += OnBuildingUpgrading;

            // Disable by default
			DisableSelectionHighlight();

			LoadBuildingState();

			// Update current visual state
			UpdateVisualState();

			// Setup a hook for player level change
			GameData.Get().PlayerDataHandler._OnLevelChanged += OnPlayerLevelChanged;
		}

        /// <summary>
        /// SetActive is only called when the wanted state differs from the current one, so nothing
        /// changes on frames where the state stays the same.
        /// </summary>
        protected virtual void Update()
		{
			// Check if we need to visualise HUD notification
			if (_HUDNotifyObject != null)
			{
				if (ShouldVisualizeNotification())
				{
					if (!_HUDNotifyObject.gameObject.activeSelf)
						_HUDNotifyObject.gameObject.SetActive(true);
				}
				else
				{
					if (_HUDNotifyObject.gameObject.activeSelf)
						_HUDNotifyObject.gameObject.SetActive(false);
				}
			}
		}

        /// <summary>
        /// Must mirror the subscriptions made in Start, otherwise the data handlers keep calling
        /// into a destroyed building.
        /// </summary>
        protected virtual void OnDestroy()
		{
			// Remove hook for player level change
			GameData.Get().PlayerDataHandler._OnLevelChanged -= OnPlayerLevelChanged;

			// Remove callback
			BaseBuildingData._OnBuildingLevelChanged -= OnBuildingLevelChanged;

			// Remove upgrading state change callback
			BaseBuildingData._OnBuildingUpgrading -= OnBuildingUpgrading;
		}

		#endregion

		private void CheckUpgradeLevels()
		{
		}

		#region Commander level change handlers

		// Called when player level changes
		protected virtual void OnPlayerLevelChanged(int newLevel, int oldLevel)
		{
			// Only an exact match triggers. With a first-level requirement of 5, reaching level 5
			// swaps the current visual for the level-0 visual.
			if (newLevel == BaseBuildingData.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel)
				UpdateVisualStateWithTransitions(_CurrentVisual, _UpgradeLevels[0].Visual);
		}

		#endregion

        #region Click handling

        public virtual void OnClick(BaseEventData data) { }
		protected virtual void OnUpgradeFinished() { }
		protected virtual void OnUpgradeStarted() { }

		#endregion

		#region UI controls

        // Removes all click listeners from buttons under the given UI root
        protected static int RemoveAllOnClickCallbacks(GameObject root)
		{
			// The guard checks the static active UI, not root. Returns -1 when no building UI is
			// open and 0 otherwise.
			if (_CurrentlyActiveBuildingUI == null)
				return -1;

            // Inactive children are included so hidden buttons also lose their listeners.
            ComponentWithID[] components = root.GetComponentsInChildren<ComponentWithID>(true);
			// Iterate trough all child elements in the building actions UI root
            foreach (ComponentWithID cwid in components)
            {
                // Try to cast the component to button
                Button button = cwid.Component as Button;
                if (button != null)
                {
                    button.onClick.RemoveAllListeners();
                }
            }

            return 0;
		}


		// Helper method for setting up UI buttons
		protected int SetOnClickCallback(string buttonID, ClickDelegate del)
		{
			// Like the other Set helpers, returns -1 when no building UI is open and 0 otherwise.
			if (_CurrentlyActiveBuildingUI == null)
				return -1;
			
			// The button is used without a null check, so buttonID must exist under the active UI.
			Button button = UnityGuiUtils.GetComponentWithID<Button>(_CurrentlyActiveBuildingUI, buttonID);

            // First remove any prior listeners
            button.onClick.RemoveAllListeners();

            // Add another listener
            if (del != null)
            {
                // The existing listeners were cleared above, so calling this again for the same
                // button replaces the handler instead of stacking a second one.
                UnityEngine.Events.UnityAction unityDel = new UnityEngine.Events.UnityAction(del);
                button.onClick.AddListener(unityDel);
            } 

            // Additionaly check if the button has transitions enabled, if so start transition
            TutorialUITransitionsBase buttonTransitions = button.GetComponent<TutorialUITransitionsBase>();
            if (buttonTransitions != null)
                buttonTransitions.StartTransition();

            return 0;
		}
		
		// Sets title of the building
		protected int SetBuildingActionsUITitle()
		{
			if (_CurrentlyActiveBuildingUI == null)
				return -1;

            Text i_Text = UnityGuiUtils.GetComponentWithID<Text>(_CurrentlyActiveBuildingUI, "text_building_name");
            if (i_Text != null)
                i_Text.text = BaseBuildingData.BuildingName.ToString();

			// The level is written here as a bare number. SetBuildingActionsLevel formats it
			// differently.
			i_Text = UnityGuiUtils.GetComponentWithID<Text>(_CurrentlyActiveBuildingUI, "building_level_text");
            if (i_Text != null)
                i_Text.text = BaseBuildingData.BuildingLevel.ToString();
			
			return 0;
		}
		
		// Sets level text of the building
		protected int SetBuildingActionsLevel(string textID)
		{
			if (_CurrentlyActiveBuildingUI == null)
				return -1;
			
			Text buildingName = UnityGuiUtils.GetComponentWithID<Text>(_CurrentlyActiveBuildingUI, textID);
			if (buildingName != null)
				buildingName.text = "LEVEL " + BaseBuildingData.BuildingLevel;

			return 0;
		}
		
		protected int SetBuildingActionsUIGameObjectActive(string componentID, bool active)
		{
			if (_CurrentlyActiveBuildingUI == null)
				return -1;
			
			Component textComponent = UnityGuiUtils.GetComponentWithID<Component>(_CurrentlyActiveBuildingUI, componentID);
			if (textComponent != null)
				textComponent.gameObject.SetActive(active);

			return 0;
		}

		protected int SetBuildingActionsButtonInteractable(string componentID, bool interactable)
		{
			if (_CurrentlyActiveBuildingUI == null)
				return -1;

			Button button = UnityGuiUtils.GetComponentWithID<Button>(_CurrentlyActiveBuildingUI, componentID);
			if (button != null)
				button.interactable = interactable;
			
			return 0;
		}
		
		// Sets text of a text component in the building actions UI
		protected int SetBuildingActionsUIText(string componentID, string text)
		{
			if (_CurrentlyActiveBuildingUI == null)
				return -1;
			
			Text deployMultiplierText = UnityGuiUtils.GetComponentWithID<Text>(_CurrentlyActiveBuildingUI, componentID);
			if (deployMultiplierText != null)
				deployMultiplierText.text = text;

			return 0;
		}

		// Method is called by derived buildings that can be actived by clicks, this is base part that needs to be called on all of them.
		public static void DeactivateBuildingUI()
		{
			// Listeners are removed before the field is cleared because RemoveAllOnClickCallbacks
			// returns early when no active UI is set.
			if (_CurrentlyActiveBuildingUI != null)
			{
                // Remove all listeners before destroying the UI
                RemoveAllOnClickCallbacks(_CurrentlyActiveBuildingUI);

                UIRoot.CloseScreen(_CurrentlyActiveBuildingUI.gameObject);
				// Cleared so that later Set helper calls return -1 until another building opens
				// its UI.
				_CurrentlyActiveBuildingUI = null;
			}

			if (_CurrentlyActiveBuilding != null)
			{
				_CurrentlyActiveBuilding.DisableSelectionHighlight();
				_CurrentlyActiveBuilding = null;
			}
		}

		// Defines how building actions UI should be activated, default action is to put in on the special MilitaryBaseScreen
        protected bool ActivateBuildingUI()
        {
			// Enabled even when the actions screen is missing, in which case the method returns
			// false with the highlight on.
			EnableSelectionHighlight();

			bool Result = false;
			if (MilitaryBaseBuildingActions.Get () == null)
			{
				Debug.LogError (TAG + "doesn't exist in scene please check UI prefabs in scene.");
			}
			else
			{
				ActivateBuildingUI(MilitaryBaseBuildingActions.Get ().gameObject);
				Result = true;
				// Set after the overload because its DeactivateBuildingUI call clears the active
				// building.
				_CurrentlyActiveBuilding = this;

				// Enable selection highlight (rings around the building)
				_SelectionHighlight.enabled = true;	
		
				// Play selection sound
				if (!string.IsNullOrEmpty(_SelectionSoundID))
					TCSoundManager.Get().GuiAudioSource.PlayClip(_SelectionSoundID);
			}

			return Result;
        }

		// Actual UI activation method where we can specify which building type we want to set up
        protected void ActivateBuildingUI(GameObject BuildingTypeUIRoot)
        {
			// Deactivate all building UIs
			DeactivateBuildingUI();

			// The previous UI is already closed at this point, so a null root still leaves no
			// building UI open.
			if (BuildingTypeUIRoot == null)
			{
				Debug.LogError(TAG + "Building type UI root not found: " + gameObject.name);
				return;
			}

            // Must be assigned before SetBuildingActionsUITitle, which does nothing without it.
            _CurrentlyActiveBuildingUI = BuildingTypeUIRoot;
            UIRoot.OpenScreen(BuildingTypeUIRoot);

            // Set all building specific data
            SetBuildingActionsUITitle();
        }

		#endregion

        #region Visuals management

        protected Animator GetCurrentAnimator()
		{
			// Get current visual
			GameObject visualObj;
			// Uses the level visuals only. The level-restricted visual is never considered here.
			if (BuildingState == EBuildingState.Upgrading)
			{
				visualObj = _UpgradeLevels[CurrentLevel].UpgradeVisual;
			}
			else 
			{
				visualObj = _UpgradeLevels[CurrentLevel].Visual;
			}

			Animator animator = visualObj.GetComponent<Animator>();
			if (animator == null)
			{
				Debug.LogError(TAG + "Animator not found on visual: " + visualObj.name);
			}

			return animator;
		}

		#endregion

		#region Building level logic and player resources operations

		public virtual bool CanBeUpgraded()
		{
			return BaseBuildingData.CanUpgradeBuildingLevel();
		}

		protected void StartUpgrade()
		{
			// Start upgrade of the building
			BaseBuildingData.UpgradeBuilingLevel();
		}

		protected bool ShouldVisualizeNotification()
		{
			// The HUD notification depends only on whether the upgrade is affordable with the
			// current soft currency.
			if (BaseBuildingData.CanUpgradeBuildingLevelWithCurrSoftCurrency())
				return true;

			return false;
		}

		public bool IsLockedByCommanderLevel()
		{
			// Only the first level's requirement counts. A player level equal to it already
			// unlocks the building.
			int levelReq = BaseBuildingData.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel;

			int playerLevel = GameData.Get().PlayerDataHandler.Level;
			if (playerLevel < levelReq)
				return true;

			return false;
		}

		protected void OnBuildingBoostActivated()
		{
			if (_BuildingBoostVisual != null)
				_BuildingBoostVisual.SetActive(true);
		}

		protected void OnBuildingBoostDeactivated()
		{
			if (_BuildingBoostVisual != null)
				_BuildingBoostVisual.SetActive(false);
		}
		
		#endregion

		#region Visual updating

		/// <summary>
		/// Every level visual is turned off first so that at most one stays active.
		/// </summary>
		protected void UpdateVisualState()
		{
			// First set all building GameObjects to disabled
			foreach(BuildingLevelData visualData in _UpgradeLevels)
			{
                if (visualData.UpgradeVisual != null)
				    visualData.UpgradeVisual.gameObject.SetActive(false);
                if (visualData.Visual != null)
                    visualData.Visual.gameObject.SetActive(false);
			}
			
			// Check for player level component on building visual, show special visuals if building is not unlocked with current level
			if (_LevelRestrictedVisual != null)
			{
				// A locked building returns here with all level visuals hidden and the restricted
				// visual current.
				if (IsLockedByCommanderLevel())
				{	
					_LevelRestrictedVisual.SetActive(true);
					_CurrentVisual = _LevelRestrictedVisual;
					
					return ;
				}
				else
				{
					_LevelRestrictedVisual.SetActive(false);
				}
			}

			// Enable only building visual that we need to visualize
			if (BuildingState != EBuildingState.Upgrading)
			{
				_UpgradeLevels[CurrentLevel].Visual.SetActive(true);
				_CurrentVisual = _UpgradeLevels[CurrentLevel].Visual;
			}
			else
			{
				_UpgradeLevels[CurrentLevel].UpgradeVisual.SetActive(true);
				_CurrentVisual = _UpgradeLevels[CurrentLevel].UpgradeVisual;
			}
		}

		/// <summary>
		/// Requires a MilitaryBaseBuildingVisualTransition on this object. _CurrentVisual points to
		/// the new visual as soon as the transition starts, not when it ends.
		/// </summary>
		protected void UpdateVisualStateWithTransitions(GameObject oldBuildingVisual, GameObject newBuildingVisual)
		{
		    // Start transition between two buildings
		    GetComponent<MilitaryBaseBuildingVisualTransition>().RestartTransition(oldBuildingVisual, newBuildingVisual);

			// Change pointer of current visual
			_CurrentVisual = newBuildingVisual;
		}

		[Serializable]
        public class BuildingLevelData
        {
			/// <summary>
			/// One entry per building level, with the idle visual and the visual shown while
			/// upgrading.
			/// </summary>
			[Tooltip("GameObject holding visual for this level of the building.")]
            public GameObject Visual;
            public GameObject UpgradeVisual;
        }

		#endregion

		#region Orientation

		/// <summary>
		/// Copies all of the camera's Euler angles. The runtime controller takes precedence over
		/// the editor one, and with neither present the rotation is zero.
		/// </summary>
		public void RotateToCamera()
		{
			Vector3 cameraRotation = Vector3.zero;

			if (MilitaryBaseCameraController.Get() != null)
				cameraRotation = MilitaryBaseCameraController.Get().transform.eulerAngles;
			else if (MilitaryBaseCameraControllerEditor.Get() != null)
				cameraRotation = MilitaryBaseCameraControllerEditor.Get().transform.eulerAngles;

			transform.eulerAngles = cameraRotation;
		}

		#endregion

		#region Selection Feedback

		protected void EnableSelectionHighlight()
		{
			_SelectionHighlight.enabled = true;
		}

		protected void DisableSelectionHighlight()
		{
			// _SelectionHighlight must be assigned, since Start calls this without a null check.
			_SelectionHighlight.enabled = false;
		}

		#endregion

		#region Serialization

		protected void SaveBuildingState()
		{
			
		}

		protected void LoadBuildingState()
		{

		}

		#endregion

		#region Data event handlers

		// Called when new building level is reached
		private void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
            // Start transition between two buildings
			UpdateVisualStateWithTransitions(_CurrentVisual, _UpgradeLevels[newBuildingLevel].Visual);

			// The subclass hook runs before the public delegate.
			OnUpgradeFinished();
			
			// Call delegate
			_OnUpgradeFinished();
		}

		// Called when upgrading state changes for building
		private void OnBuildingUpgrading(float remainingSeconds)
		{
			// The visuals are rebuilt without a transition, and remainingSeconds is not used.
			UpdateVisualState();

			OnUpgradeStarted();
			
			// Call delegate
			_OnUpgradeStarted();
		}

		#endregion
	}
}
