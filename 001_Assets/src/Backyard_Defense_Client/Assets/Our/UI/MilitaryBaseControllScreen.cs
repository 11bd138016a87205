/*
 * Drives the military base HUD, showing either the base-mode buttons (shop, defense map) or the
 * defense-editor buttons (base map, save, clear, evaluate, start battle) according to the mode
 * MilitaryBaseController reports. Buttons, texts and panels are looked up by string ID through the
 * NewRequiredComponentsWithID component on the same GameObject. Enabling a button replaces its
 * click listener and shows it, and disabling removes listeners and hides it. Start subscribes to
 * mode changes, restrictive-screen changes and, while the workshop is unbuilt, workshop level
 * changes, and OnDestroy removes these subscriptions. Leaving the editor, starting a battle and
 * starting an evaluation all go through ConfirmDefenseEditorChanges, which offers to save only
 * when the defenses differ from the last loaded or saved snapshot.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Image = UnityEngine.UI.Image;
using Quanolix.Utility;

namespace Our.UI
{
	using Action = System.Action;
	/// <summary>
	/// Every component lookup below goes through this ID registry, so it must sit on the same
	/// GameObject.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class MilitaryBaseControllScreen : BaseUnityUIScreen
	{
		private const string TAG = "MilitaryBaseControllScreen: ";
		/// <summary>
		/// Set by the first screen to run Awake and returned by Get; a later duplicate logs an
		/// error and leaves this pointing at the first one.
		/// </summary>
		private static MilitaryBaseControllScreen _Instance;
		/// <summary>
		/// Each ID field names a registered component, and the attribute states the component type
		/// that ID is expected to resolve to.
		/// </summary>
		[SerializeField, RequiredComponentIDAttribute(typeof(UnityEngine.UI.Button))]
		protected string _DefenseMapButtonID = "DefenseMapButton";
		[SerializeField, RequiredComponentIDAttribute(typeof(UnityEngine.UI.Button))]
		protected string _ShopButtonID = "ShopButton";
		[SerializeField, RequiredComponentIDAttribute(typeof(UnityEngine.UI.Button))]
		protected string _BaseMapButtonID = "BaseMapButton";
		[SerializeField, RequiredComponentIDAttribute(typeof(UnityEngine.UI.Button))]
		protected string _SaveButtonID = "SaveButton";
		[SerializeField, RequiredComponentIDAttribute(typeof(UnityEngine.UI.Button))]
		protected string _ClearButtonID = "ClearButton";
		[SerializeField, RequiredComponentIDAttribute(typeof(UnityEngine.UI.Button))]
		protected string _EvaluateButtonID = "EvaluateButton";
		[SerializeField, RequiredComponentIDAttribute(typeof(UnityEngine.UI.Button))]
		protected string _StartBattleButtonID = "StartBattleButton";
		[SerializeField, RequiredComponentIDAttribute(typeof(UnityEngine.UI.Text))]
		protected string _StartBattleButtonTextID = "StartBattleButtonPrice";
		[SerializeField, RequiredComponentIDAttribute(typeof(UnityEngine.UI.Text))]
		protected string _EvaluateBattleButtonTextID = "EvaluateBattleButtonPrice";
		[SerializeField, RequiredComponentIDAttribute(typeof(RectTransform))]
		protected string _DefenseEditorUIParent = "DefenseEditorUIParent";
		[SerializeField, RequiredComponentIDAttribute(typeof(AlphaScreenTransition))]
		protected string _BaseControlsAlphaTransition = "BaseControlsAlphaTransition";
		/// <summary>
		/// Serialized defenses as last loaded on entering the editor or last saved;
		/// ConfirmDefenseEditorChanges compares against it, and returning to base mode resets it to
		/// empty.
		/// </summary>
		private string _LastPlayerSerializedDefenses = string.Empty;

		/// <summary>
		/// Fetched with GetComponent on every access rather than cached.
		/// </summary>
		private NewRequiredComponentsWithID IDComponents
		{
			get
			{
				return GetComponent<NewRequiredComponentsWithID>();
			}
		}

		public static MilitaryBaseControllScreen Get()
		{
			return _Instance;
		}

		protected override void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
                Debug.LogError("MilitaryBaseControllScreen: Instance already exists on GameObject: " + this.gameObject.name);
				// Returning here skips base.Awake for the duplicate screen.
				return;
			}

			base.Awake();
		}

		void Start()
		{
			EnableButton(_ShopButtonID, OnShopButtonClicked);
			// The defense map button appears only once the workshop is built; otherwise the screen
			// waits for a workshop level change to enable it.
			if (GameData.Get().WorkshopBuildingDataHandler.IsBuildingBuilt)
            {
				EnableButton(_DefenseMapButtonID, OnDefenseMapButtonClicked);
            }
            else
            {
				DisableButton(_DefenseMapButtonID);
				GameData.Get().WorkshopBuildingDataHandler._OnBuildingLevelChanged += OnWorkshopBuilt;
            }
			DisableButton(_BaseMapButtonID);
			DisableButton(_SaveButtonID);
            DisableButton(_ClearButtonID);
            DisableButton(_EvaluateButtonID);
			DisableButton(_StartBattleButtonID);

			// The screen starts in the base-mode layout: editor panel hidden, base controls faded
			// in.
			EnableDefenseControlsUIParent(false);
			EnableMilitaryBaseControlUI(true);

            // These singletons must already exist by Start, because Get() is dereferenced
            // directly.
            MilitaryBaseController.Get().OnBaseModeChanged += OnBaseModeChanged;
			RestrictiveScreensWatcher.Get()._OnStateChanged += HandleRestrictions;
		}

		protected override void OnDestroy()
        {
			RestrictiveScreensWatcher.Get()._OnStateChanged -= HandleRestrictions;

			MilitaryBaseController.Get().OnBaseModeChanged -= OnBaseModeChanged;
			// Removing a handler that was never added, when the workshop was already built at
			// Start, leaves a C# event unchanged.
			GameData.Get().WorkshopBuildingDataHandler._OnBuildingLevelChanged -= OnWorkshopBuilt;
			// DisableButton also strips the click listeners that EnableButton added.
			DisableButton(_ShopButtonID);
			DisableButton(_DefenseMapButtonID);
			DisableButton(_BaseMapButtonID);
			DisableButton(_SaveButtonID);
			DisableButton(_ClearButtonID);
			DisableButton(_EvaluateButtonID);
			DisableButton(_StartBattleButtonID);
        }

		/// <summary>
		/// Stays subscribed after the button is enabled; later level changes re-enable it, and
		/// EnableButton clears old listeners so callbacks do not stack.
		/// </summary>
		private void OnWorkshopBuilt(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
			if (GameData.Get().WorkshopBuildingDataHandler.IsBuildingBuilt)
            {
				EnableButton(_DefenseMapButtonID, OnDefenseMapButtonClicked);
			}
		}

		private void EnableMilitaryBaseControlUI(bool enable)
		{
            // Input is cut off at once via the CanvasGroup, so clicks are blocked during the
            // fade-out, and the object is deactivated only when the reverse transition finishes.
            AlphaScreenTransition ast = IDComponents.GetRegisteredComponent<AlphaScreenTransition>(_BaseControlsAlphaTransition);
            CanvasGroup cg = ast.GetComponent<CanvasGroup>();
            cg.interactable = enable;
            cg.blocksRaycasts = enable;
			if (enable)
			{
				ast.gameObject.SetActive(true);
				ast.PlayForward();                
			}
			else
			{
				ast.PlayReverse(() => ast.gameObject.SetActive(false));
			}
		}

		private void EnableDefenseControlsUIParent(bool enable)
		{
			RectTransform defenseControlsGO = IDComponents.GetRegisteredComponent<RectTransform>(_DefenseEditorUIParent);
			defenseControlsGO.gameObject.SetActive(enable);
		}

		/// <summary>
		/// A missing text component is skipped silently.
		/// </summary>
		private void SetText(string ID, string text, Color color)
		{
			Text textComp = IDComponents.GetRegisteredComponent<Text>(ID);
			if (textComp != null)
			{
				textComp.text = text;
				textComp.color = color;
			}
		}

		/// <summary>
		/// Removing runtime listeners before adding means repeated enables for the same ID leave
		/// exactly one callback from this method.
		/// </summary>
		private void EnableButton(string ID, Action callbackDelegate)
		{
            Button requestedButton = IDComponents.GetRegisteredComponent<Button>(ID);
			if(requestedButton != null)
			{
                UnityAction callback = new UnityAction(callbackDelegate);
                requestedButton.onClick.RemoveAllListeners();
                requestedButton.onClick.AddListener(callback);
				requestedButton.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Activate and Deactivate change only interactable, whereas Enable and Disable show or
		/// hide the button and manage its listener.
		/// </summary>
		private void ActivateButton(string ID)
		{
			Button requestedButton = IDComponents.GetRegisteredComponent<Button>(ID);
			if (requestedButton != null)
			{
				requestedButton.interactable = true;
			}
		}

		private void DeactivateButton(string ID)
		{
			Button requestedButton = IDComponents.GetRegisteredComponent<Button>(ID);
			if (requestedButton != null)
			{
				requestedButton.interactable = false;
			}
		}

		private void DisableButton(string ID)
		{
            Button requestedButton = IDComponents.GetRegisteredComponent<Button>(ID);
			if (requestedButton != null)
			{
                requestedButton.onClick.RemoveAllListeners();
				requestedButton.gameObject.SetActive(false);
			}
		}

        /// <summary>
        /// Only base mode reacts; in the editor or other modes the base controls stay as they are
        /// while a restrictive screen opens or closes.
        /// </summary>
        private void HandleRestrictions(bool isRestrictiveScreenOpened)
        {
			if (MilitaryBaseController.Get().BaseMode != MilitaryBaseController.MilitaryBaseMode.MilitaryBase)
            {
				return;
            }

			if (isRestrictiveScreenOpened)
			{
				EnableMilitaryBaseControlUI(false);
			}
			else
			{
				EnableMilitaryBaseControlUI(true);
			}
		}

        private void OnSaveButtonClicked()
        {
            // The out parameter refreshes the snapshot, so a following confirmation sees no
            // unsaved changes.
            DefenseGrid.SavePlayerDefenses(out _LastPlayerSerializedDefenses);
			GameplayEventLogger.Get().SendDefenseEditorEmplacementsUsed(_LastPlayerSerializedDefenses);
        }

        private void OnClearButtonClicked()
        {
			DefenseGrid.ClearGridEmplacements();
			// Cleared emplacements give their command points back through a top-up.
			ReplenishCommandPoints();
        }

		private void ReplenishCommandPoints()
        {
			// Adds ten times the maximum; with a maximum of 20 the increase is 200.
			CombatSceneController.Get().IncreaseCommandPoints(CombatSceneController.Get().MaximumCommandPoints * 10);
		}

		private void OnShopButtonClicked()
		{
			if (ShopScreen.Get() != null)
			{
				ShopScreen.Get().OpenScreen();
			}
		}

		private void OnDefenseMapButtonClicked()
		{
			// The button layout switch itself happens in OnBaseModeChanged, which Start subscribed
			// to this controller's mode event.
			MilitaryBaseController.Get().BaseMode = MilitaryBaseController.MilitaryBaseMode.BaseDefense;
			GameplayEventLogger.Get().SendDefenseEditorEntered();
		}

		private void OnBaseMapButtonClicked()
		{
			ConfirmDefenseEditorChanges(SwitchToBaseMap);
		}

        private void OnBaseModeChanged(MilitaryBaseController.MilitaryBaseMode newMode)
        {
            // Entering the editor: base buttons are hidden and the editor panel and its buttons
            // are shown.
            if (newMode == MilitaryBaseController.MilitaryBaseMode.BaseDefense)
            {
				DisableButton(_ShopButtonID);
				DisableButton(_DefenseMapButtonID);
				EnableDefenseControlsUIParent(true);
				EnableButton(_BaseMapButtonID, OnBaseMapButtonClicked);
                EnableButton(_SaveButtonID, OnSaveButtonClicked);
                EnableButton(_ClearButtonID, OnClearButtonClicked);
                EnableButton(_StartBattleButtonID, OnStartBattleButtonClicked);
                EnableButton(_EvaluateButtonID, OnEvaluateButtonClicked);
                ActivateButton(_StartBattleButtonID);

				// The start battle price turns red only when it exceeds the coins; for example, a
				// price of 500 with 300 coins is red, and an equal amount stays white. The button
				// stays clickable either way, and the purchase decides.
				if (GameData.Get().PlayerDataHandler.NextOpponentPriceCoins > GameData.Get().PlayerDataHandler.Coins)
				{
                    SetText(_StartBattleButtonTextID, GameData.Get().PlayerDataHandler.NextOpponentPriceCoins.ToString(), Color.red);
				}
				else
				{
					SetText(_StartBattleButtonTextID, GameData.Get().PlayerDataHandler.NextOpponentPriceCoins.ToString(), Color.white);
				}             

                ActivateButton(_EvaluateButtonID);
                // The evaluation price is coloured by whether the player can spend that much hard
                // currency.
                if (CanStartDefensesEvaluation())
                {
					SetText(_EvaluateBattleButtonTextID, GameData.Get().PlayerDataHandler.DefenseEvaluationHardCurrencyPrice.ToString(), Color.white);
				}
                else
                {
					SetText(_EvaluateBattleButtonTextID, GameData.Get().PlayerDataHandler.DefenseEvaluationHardCurrencyPrice.ToString(), Color.red);
				}
					

				// Command points are topped up before the saved layout is placed.
				ReplenishCommandPoints();

				// Loading also records the loaded defenses as the snapshot for change detection.
				DefenseGrid.LoadPlayerDefenses(out _LastPlayerSerializedDefenses);
			}
			else if (newMode == MilitaryBaseController.MilitaryBaseMode.MilitaryBase)
            {
				// Leaving the editor drops the snapshot so the next entry starts from a fresh
				// load.
				_LastPlayerSerializedDefenses = string.Empty;
				EnableButton(_ShopButtonID, OnShopButtonClicked);
				if (GameData.Get().WorkshopBuildingDataHandler.IsBuildingBuilt)
				{
					EnableButton(_DefenseMapButtonID, OnDefenseMapButtonClicked);
				}
				DisableButton(_BaseMapButtonID);
				DisableButton(_SaveButtonID);
				DisableButton(_ClearButtonID);
                DisableButton(_EvaluateButtonID);
				DisableButton(_StartBattleButtonID);
				EnableDefenseControlsUIParent(false);
			}
		}

		/// <summary>
		/// The battle costs NextOpponentPriceCoins, read at click time rather than from the
		/// displayed text.
		/// </summary>
		private void OnStartBattleButtonClicked()
		{
			SoftCurrency cost = new SoftCurrency(GameData.Get().PlayerDataHandler.NextOpponentPriceCoins, 0);
            GamePurchaseManager.Get().PurchaseForSoftCurrency(cost, OnStartBattlePurchaseFinished);
        }

        /// <summary>
        /// A failed purchase does nothing, and the screen stays in the editor.
        /// </summary>
        private void OnStartBattlePurchaseFinished(bool purchaseResult)
        {
            if (purchaseResult)
            {
				GameplayEventLogger.Get().SendDefenseEditorFindNewOpponent();
				// The purchase completes before the save prompt appears.
				ConfirmDefenseEditorChanges(StartBattle);
            }
        }

		private void OnEvaluateButtonClicked()
		{
			GamePurchaseManager.Get().PurchaseForHardCurrency(GameData.Get().PlayerDataHandler.DefenseEvaluationHardCurrencyPrice, OnDefensesEvaluationPurchaseFinished);
		}

		private void OnDefensesEvaluationPurchaseFinished(bool result)
		{
			if (result)
			{
				GameplayEventLogger.Get().SendDefenseEditorEvaluationStarted();
				ConfirmDefenseEditorChanges(EvaluateDefense);
			}
		}

		private void ConfirmDefenseEditorChanges(Action action)
		{
			// Ask whether to save the defenses only if they were changed
			bool saveChanges = DefenseGrid.SerializeCurrentDefensesToString() != _LastPlayerSerializedDefenses;
			if (saveChanges)
			{
                // Choosing to save stores the defenses first; declining runs the action without
                // saving, so the action runs in both cases.
                MessageBoxScreen.Ask(Our.Localisation.Get().GetString("SAVE_CHANGED_DEFENSE_DATA"), MessageBoxScreen.MessageIconType.Warning, () =>
                    {
                        SaveChangesAndRunAction(action);
                    },
                    () =>
                    {
                        action.Invoke();
                    });
			}
            else
            {
                action.Invoke();
            }
		}

        /// <summary>
        /// Saving first updates the snapshot before the action changes mode or loads a level.
        /// </summary>
        private void SaveChangesAndRunAction(Action action)
        {
			OnSaveButtonClicked();
			action.Invoke();
        }

        private void SwitchToBaseMap()
        {
			MilitaryBaseController.Get().BaseMode = MilitaryBaseController.MilitaryBaseMode.MilitaryBase;
		}

		private void StartBattle()
		{
			// Without cloud authentication the mode is not changed; a not-signed-in warning is
			// shown instead, and its cancel callback does nothing.
			if (Cloud.Get().IsAuthenticated())
			{
				MilitaryBaseController.Get().BaseMode = MilitaryBaseController.MilitaryBaseMode.OpponentDefensePreview;
			}
			else
			{
				CloudBusyPopupScreen.Get().ShowNotSignedInWarning(OnNotSignedInWarningCanceled);
			}
		}

		private void OnNotSignedInWarningCanceled()
		{
		}

        /// <summary>
        /// Mirrors CanSpendHardCurrency for the evaluation price and only selects the price text
        /// colour in OnBaseModeChanged.
        /// </summary>
        private bool CanStartDefensesEvaluation()
        {
			if (GameData.Get().PlayerDataHandler.CanSpendHardCurrency(GameData.Get().PlayerDataHandler.DefenseEvaluationHardCurrencyPrice))
			{
				return true;
			}
			return false;
        }

        private void EvaluateDefense()
        {
            // Evaluation leaves this scene by loading the multiplayer combat level by name.
            App.Get().LoadLevel("combat_multiplayer");
        }
    }
}
