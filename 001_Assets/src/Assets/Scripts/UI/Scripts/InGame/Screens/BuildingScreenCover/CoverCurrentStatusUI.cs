/*
 * Shows the status of one selected cover: health, armor, command point cost, covers in stock,
 * standard or elite status and free capacity. Free capacity is also fed to an animator integer.
 * SetCoverDataHandler moves the skill-tree event subscriptions from the old handler to the new one
 * and remembers the last non-null handler as the previous one. Visibility toggles the
 * building-level and cover-count subscriptions, restores the previous handler on show and falls
 * back to the default handler on hide. Two buttons let the player buy elite status and switch to
 * the cover institute screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	[RequireComponent(typeof(BaseUnityUIScreen))]
	public class CoverCurrentStatusUI : ScreenComponentBase
	{
		private const string TAG = "CoverCurrentStatusUI: ";

		private Animator _Animator = null;

		/// <summary>
		/// Text labels resolved by component ID in Awake. _FreeCapacityText stays null when its ID
		/// is empty.
		/// </summary>
		private Text _CoverHealthValueLabel = null;
		private Text _CoverDamageReductionValueLabel = null;
		private Text _CoverCommandPointsValueText = null;
		private Text _CoversInStockCountValueLabel = null;
		private Text _StatusLabel = null;
		private Text _FreeCapacityText = null;
		
		/// <summary>
		/// _OpenCoverInstituteScreenButton is optional and stays null when its ID is empty, so it
		/// is checked before use.
		/// </summary>
		private Button _PurchaseEliteStatusButton = null;
		private Button _OpenCoverInstituteScreenButton = null;
		
		/// <summary>
		/// The handler currently shown. _PreviousCoverDataHandler holds the last non-null handler
		/// that was replaced.
		/// </summary>
		private CoverDataHandlerBase _CurrentCoverDataHandler = null;
		private CoverDataHandlerBase _PreviousCoverDataHandler = null;
		
		[AssetReferenceWithCreateButton]
		[SerializeField]
		private BuildingScreenData _BuildingScreenData = null;
		
		/// <summary>
		/// Taken from a BuildingScreenCoverBase on this object in Awake. It stays null when that
		/// component is absent.
		/// </summary>
		private CoverDataHandlerBase _DefaultCoverDataHandler;

        private BaseUnityUIScreen _Screen = null;
		
		
		[RequiredComponentID(typeof(Animator))]
		[SerializeField]
		private string _AnimatorComponentID = "cover_status_animator";
		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		private string _CoverHealthValueLabelComponentID = "cover_health_value_label";
		[RequiredComponentID(typeof(Text))]
		[SerializeField]
		private string _CoverDamageReductionValueLabelComponentID = "cover_damage_reduction_value_label";
		[RequiredComponentID(typeof(Text))]
		[SerializeField]
		private string _CoverCommandPointsValueTextComponentID = "cover_command_points_value_text";
		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		private string _CoversInStockCountValueLabelComponentID = "covers_in_stock_count_value_label";
		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		private string _StatusLabelComponentID = "status_label";
		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		private string _FreeCapacityTextComponentID = "free_capacity_text";
		
		[RequiredComponentID(typeof(Button))]
		[SerializeField]
		private string _PurchaseEliteStatusButtonComponentID = "purchase_elite_status_button";
		[RequiredComponentID(typeof(Button))]
		[SerializeField]
		private string _OpenCoverInstituteScreenButtonComponentID = "open_cover_institute_screen_button";
		/// <summary>
		/// Wraps the resolved Animator and exposes the free capacity integer parameter.
		/// </summary>
		[SerializeField]
		private AnimatorController _AnimatorController = new AnimatorController();
		
		
		private void UpdateComponentsWithID()
		{
            _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
		    _CoverHealthValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_CoverHealthValueLabelComponentID);
		    _CoverDamageReductionValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_CoverDamageReductionValueLabelComponentID);
			_CoverCommandPointsValueText = NewComponentsWithID.GetRegisteredComponent<Text>(_CoverCommandPointsValueTextComponentID);
			_CoversInStockCountValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_CoversInStockCountValueLabelComponentID);

			// An empty ID skips the lookup, which makes this label optional.
			if (_FreeCapacityTextComponentID.IsEmptyOrNull() == false)
				_FreeCapacityText = NewComponentsWithID.GetRegisteredComponent<Text>(_FreeCapacityTextComponentID);
			
			_StatusLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_StatusLabelComponentID);

			_PurchaseEliteStatusButton = NewComponentsWithID.GetRegisteredComponent<Button>(_PurchaseEliteStatusButtonComponentID);

		    if (_OpenCoverInstituteScreenButtonComponentID.IsEmptyOrNull() == false)
				_OpenCoverInstituteScreenButton = NewComponentsWithID.GetRegisteredComponent<Button>(_OpenCoverInstituteScreenButtonComponentID);
		}
		
		/// <summary>
		/// Shortcut to the global cover building handler.
		/// </summary>
		public CoverInstituteBuildingDataHandler CoverBuildingData { get { return GameData.Get().CoverBuildingDataHandler; } }
		
		
		public void SetCoverDataHandler(CoverDataHandlerBase coverDataHandler)
		{
			// Passing the handler already shown does nothing, so there is no double subscription
			// and no redraw.
			if (_CurrentCoverDataHandler != coverDataHandler)
			{
				if (_CurrentCoverDataHandler != null)
				{
					var skillTree = _CurrentCoverDataHandler.SkillTree;
					skillTree._OnSkillActivated -= OnCoverSkillActivated;
					skillTree._OnEliteStatusUnlocked -= OnEliteStatusUnlocked;

					// Only a non-null handler is remembered. Setting null therefore keeps the last
					// real cover available for OnScreenBecameVisible.
					_PreviousCoverDataHandler = _CurrentCoverDataHandler;
				}
				
				_CurrentCoverDataHandler = coverDataHandler;
				// The labels are redrawn only when the new handler is non-null.
				if (_CurrentCoverDataHandler != null)
				{
					var skillTree = _CurrentCoverDataHandler.SkillTree;
					skillTree._OnSkillActivated += OnCoverSkillActivated;
					skillTree._OnEliteStatusUnlocked += OnEliteStatusUnlocked;

					RebuildGUI();
				}
			}
		}
		
		protected void Awake()
		{
		    // Components are resolved before base.Awake, and _Animator must be set before the
		    // animator controller is initialized below.
		    UpdateComponentsWithID();
			base.Awake();

			_Screen = this.GetComponent<BaseUnityUIScreen>();

		    _AnimatorController.Initialize(_Animator);

		    var buildingScreenCoverBase = this.GetComponent<BuildingScreenCoverBase>();
			if (buildingScreenCoverBase != null)
				_DefaultCoverDataHandler = buildingScreenCoverBase.CoverDataHandler;
		}
		
		protected void Start()
		{
			base.Start();
			
			// Listeners are added in Start, after Awake has resolved both buttons.
			_PurchaseEliteStatusButton.onClick.AddListener(OnPurchaseEliteStatusButtonClicked);

			if (_OpenCoverInstituteScreenButton != null)
				_OpenCoverInstituteScreenButton.onClick.AddListener(OpenCoverInstituteButtonClicked);
		}
		
		/// <summary>
		/// Resets to the default handler, which also moves the skill-tree subscriptions to it.
		/// </summary>
		protected void OnDisable()
		{
			// If changed by screen in edit.
			SetCoverDataHandler(_DefaultCoverDataHandler);
		}
		
		protected void OnDestroy()
		{
			// Setting null unsubscribes from the current skill tree and stores it as the previous
			// handler.
			base.OnDestroy();
			
			// Remove handlers.
			SetCoverDataHandler(null);
		}
		
		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();
			
			GameData.Get().CoverBuildingDataHandler._OnBuildingLevelChanged += OnCoverBuildingLevelChanged;
			GameData.Get().CoverBuildingDataHandler._OnCreatedCoversCountChanged += OnCreatedCoversCountChanged;
			
			// If the previous handler is also null, SetCoverDataHandler sees no change and nothing
			// is drawn.
			if (_CurrentCoverDataHandler == null)
			{
				// Use previous.
				SetCoverDataHandler(_PreviousCoverDataHandler);
			}
			else
			{
				// Needed because SetCoverDataHandler would skip a redraw for a handler that has
				// not changed.
				RebuildGUI();
			}
		}
		
		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();
			
			// Removes exactly the two subscriptions added in OnScreenBecameVisible.
			GameData.Get().CoverBuildingDataHandler._OnBuildingLevelChanged -= OnCoverBuildingLevelChanged;
			GameData.Get().CoverBuildingDataHandler._OnCreatedCoversCountChanged -= OnCreatedCoversCountChanged;
			
			// Default.
			SetCoverDataHandler(_DefaultCoverDataHandler);
		}
		
		protected void RebuildGUI()
		{
			// Expects a non-null current handler. When the cover is not created, the labels keep
			// whatever text they had.
			if (_CurrentCoverDataHandler.IsCoverCreated)
			{
				var skillTree = _CurrentCoverDataHandler.SkillTree;
				var currentCoverProperties = _CurrentCoverDataHandler.CurrentPlayerCoverProperties;
				var maxLevelCoverProperties = _CurrentCoverDataHandler.CalculateMaxCoverProperties();
				
				UpdatePropertyGUI(currentCoverProperties._MaxHealth, maxLevelCoverProperties._MaxHealth, _CoverHealthValueLabel);
				UpdatePropertyGUI(currentCoverProperties._Armor, maxLevelCoverProperties._Armor, _CoverDamageReductionValueLabel);
				UpdatePropertyGUI(currentCoverProperties._CommandPointsCost, maxLevelCoverProperties._CommandPointsCost, _CoverCommandPointsValueText);

				_CoversInStockCountValueLabel.text = _CurrentCoverDataHandler.GetCreatedCoversCount().ToString();

				// The status text comes from the screen data strings, and the purchase button is
				// disabled once elite status is unlocked.
				_StatusLabel.text = !skillTree.EliteStatusUnlocked ? _BuildingScreenData._CoverStatusStrings._Standard : _BuildingScreenData._CoverStatusStrings._Elite;
				_PurchaseEliteStatusButton.interactable = !skillTree.EliteStatusUnlocked;

                // Free capacity is the capacity minus the covers already created. For example, a
                // capacity of 10 with 7 created gives 3.
                var capacity = _CurrentCoverDataHandler.GetCurrentPlayerCreatedCoversCapacity() - _CurrentCoverDataHandler.GetCreatedCoversCount();

				if (_FreeCapacityText != null)
					_FreeCapacityText.text = capacity.ToString();
				
				// The same number goes to the animator parameter "free_capacity_count" whether or
				// not the label exists.
				_AnimatorController._FreeCapacityCount.SetValue(capacity);
			}
		}
		
		private void UpdatePropertyGUI(int currentValue, int maxValue, Text label)
		{
			// Only the current value is written to the label.
			label.text = currentValue.ToString();
		}
		
		private void OnCoverBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			RebuildGUI();
		}
		
		private void OnCreatedCoversCountChanged(CoverDataHandlerBase coverDataHandler, int newCoverCount, int oldCoverCount)
		{
			// Count changes for other covers are ignored.
			if (coverDataHandler == _CurrentCoverDataHandler)
			{
				RebuildGUI();
			}
		}
		
		private void OnPurchaseEliteStatusButtonClicked()
		{
			// Acts on the current handler, so this assumes one is set when the button is clicked.
			var skillTree = _CurrentCoverDataHandler.SkillTree;
			skillTree.UnlockEliteStatus();
		}

		private void OpenCoverInstituteButtonClicked()
		{
			// When the institute is built, this screen closes before the cover screen opens.
			// Otherwise a warning message is shown.
			if (GameData.Get().CoverBuildingDataHandler.IsBuildingBuilt)
			{
				_Screen.CloseScreen();
				BuildingScreenCover.Get().OpenScreen();
			}
			else
			{
				MessageBoxScreen.ShowMessage("Cover Institute is not build!", MessageBoxScreen.MessageIconType.Warning);
			}
		}
		
		private void OnCoverSkillActivated(SkillDataHandlerBase activatedSkill)
		{
			RebuildGUI();
		}
		
		private void OnEliteStatusUnlocked()
		{
			RebuildGUI();
		}

		/// <summary>
		/// Registers its single integer property with the base animator controller.
		/// </summary>
		[Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
		{
			public GUIAnimatorIntProperty _FreeCapacityCount = new GUIAnimatorIntProperty("free_capacity_count");
			
			protected override void RegisterProperties()
			{
				AddProperty(_FreeCapacityCount);
			}
		}
	}
}
