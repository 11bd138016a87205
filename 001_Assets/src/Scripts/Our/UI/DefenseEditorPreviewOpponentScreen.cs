/*
 * Singleton screen that previews a matchmade opponent before a multiplayer battle. OpenScreen
 * fills the labels, loads the opponent's defenses into DefenseGrid, and starts a countdown. Update
 * decreases the countdown in unscaled time and starts the battle itself once it drops below zero.
 * Three buttons are bound in Start and unbound in OnDestroy. Battle starts once, and Start Battle
 * stores the opponent in GameController, asks CloudMultiplayer to start the game, and begins a
 * fade whose WhileFadedOut delegate reports whether a Success response has arrived. It then
 * requests the combat_multiplayer scene load. The next-opponent button buys a new preview with
 * coins, and cancel returns the base to BaseDefense.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Our.UI {
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class DefenseEditorPreviewOpponentScreen : BaseUnityUIScreen, IRestrictiveScreen {
		private const string TAG = "DefenseEditorPreviewOpponentScreen: ";
		/// <summary>
		/// Set by the first instance to run Awake and returned by Get.
		/// </summary>
		private static DefenseEditorPreviewOpponentScreen _Instance;

		private CloudMatchmakingPlayer _CurrentMatchmakingPlayer;

		[RequiredComponentID(typeof(Button))]
		[SerializeField] protected string _CancelPreviewButtonID = "CancelPreviewButton";
		[RequiredComponentID(typeof(Button))]
		[SerializeField] protected string _StartBattleButtonID = "StartBattleButton";
		[RequiredComponentID(typeof(Button))]
		[SerializeField] protected string _NextOpponentButtonID = "NextOpponentButton";

		[RequiredComponentID(typeof(Text))]
		[SerializeField] protected string _OpponentLevelTextID = "OpponentLevelText";
		[RequiredComponentID(typeof(Text))]
		[SerializeField] protected string _OpponentNameTextID = "OpponentNameText";
		[RequiredComponentID(typeof(Text))]
		[SerializeField] protected string _OpponentVictoryPointsTextID = "OpponentVictoryPointsText";
		[RequiredComponentID(typeof(Text))]
		[SerializeField] protected string _NextButtonPriceTextID = "NextButtonPriceText";
		[RequiredComponentID(typeof(Text))]
		[SerializeField] protected string _PreviewTimeRemainingTextID = "PreviewTimeRemainingText";
		[RequiredComponentID(typeof(Text))]
		[SerializeField] protected string _GainedCoinsTextID = "GainedCoinsText";
		[RequiredComponentID(typeof(Text))]
		[SerializeField] protected string _GainedScrapTextID = "GainedScrapText";
		[RequiredComponentID(typeof(Text))]
		[SerializeField] protected string _GainedPointsTextID = "GainedPointsText";

		/// <summary>
		/// Placeholder countdown used until OpenScreen copies the opponent's PreviewTimeOut.
		/// </summary>
		private float _PreviewTimeRemainingSeconds = 1000;
		/// <summary>
		/// Once the countdown is negative, Update calls OnBattleButtonClicked every frame. This
		/// flag turns every call after the first into a no-op.
		/// </summary>
		private bool _BattleButtonClicked;
		/// <summary>
		/// Set only by OnStartGame on a Success code, and read by the fade delegate.
		/// </summary>
		private bool _BattleStartSuccessfulResponse;

		#region Convenience properties
		public int PreviewTimeRemainingSeconds {
			get {
				// Floors, then clamps at zero. For example, 4.7 shows 4 and -0.3 shows 0.
				return Mathf.Max(Mathf.FloorToInt (_PreviewTimeRemainingSeconds), 0);
			}
		}

		private NewRequiredComponentsWithID IDComponents {
			get {
				return GetComponent<NewRequiredComponentsWithID>();
			}
		}
		#endregion
		
		#region Singleton aspect
		public static DefenseEditorPreviewOpponentScreen Get() {
			return _Instance;
		}

		/// <summary>
		/// A second instance logs an error and returns before base.Awake, leaving _Instance on the
		/// first one.
		/// </summary>
		protected override void Awake() {
			if (_Instance == null) {
				_Instance = this;
			}
			else {
				Debug.LogError("DefenseEditorPreviewOpponentScreen: Instance already exists on GameObject: " + gameObject.name);
				return;
			}
			
			base.Awake();
		}
		#endregion
		
		#region MONO
		private void Start() {
			BindButton(_StartBattleButtonID, OnBattleButtonClicked);
			BindButton(_NextOpponentButtonID, OnNextOpponentButtonClicked);
			BindButton(_CancelPreviewButtonID, OnCancelPreviewButtonClicked);
		}

		private void Update() {
			// Unscaled delta keeps the countdown running even when Time.timeScale is 0.
			_PreviewTimeRemainingSeconds -= Time.unscaledDeltaTime;
			SetText(_PreviewTimeRemainingTextID, PreviewTimeRemainingSeconds.ToString());
			if (_PreviewTimeRemainingSeconds < 0) {
				OnBattleButtonClicked();
			}
		}
		#endregion
		
		/// <summary>
		/// Everything is filled before the base OpenScreen() shows the screen, including the
		/// countdown value that Update will decrease.
		/// </summary>
		public void OpenScreen(CloudMatchmakingPlayer currentMatchmakingOpponent) {
			_PreviewTimeRemainingSeconds = currentMatchmakingOpponent.PreviewTimeOut;

			int nextOpponentPrice = GameData.Get().PlayerDataHandler.NextOpponentPriceCoins;
			// The price turns red when the player cannot afford it. For example, a price of 200
			// with 150 coins is red.
			if (nextOpponentPrice > GameData.Get().PlayerDataHandler.Coins) {
				SetText(_NextButtonPriceTextID, nextOpponentPrice.ToString(), Color.red);
			}
			else {
				SetText(_NextButtonPriceTextID, nextOpponentPrice.ToString(), Color.white);
			}

			SetText(_GainedCoinsTextID, currentMatchmakingOpponent.GainedCoins.ToString());
			SetText(_GainedScrapTextID, currentMatchmakingOpponent.GainedScrap.ToString());
			SetText(_GainedPointsTextID, currentMatchmakingOpponent.GainedVictoryPoints.ToString());

			SetText(_PreviewTimeRemainingTextID, PreviewTimeRemainingSeconds.ToString());
			SetText(_OpponentNameTextID, currentMatchmakingOpponent.PlayerName);
			SetText(_OpponentLevelTextID, currentMatchmakingOpponent.PlayerLevel.ToString());
			SetText(_OpponentVictoryPointsTextID, currentMatchmakingOpponent.VictoryPoints.ToString());
			
			DefenseGrid.LoadDefenses(currentMatchmakingOpponent.DefenseGrid, currentMatchmakingOpponent.EmplacementLevels);
			_CurrentMatchmakingPlayer = currentMatchmakingOpponent;
			OpenScreen();
		}

		/// <summary>
		/// RemoveAllListeners clears every listener on these buttons, not only the ones BindButton
		/// added.
		/// </summary>
		protected override void OnDestroy () {
			UnBindButton(_StartBattleButtonID);
			UnBindButton(_NextOpponentButtonID);
			UnBindButton(_CancelPreviewButtonID);
		}

		/// <summary>
		/// IDs that are not registered are skipped without an error.
		/// </summary>
		private void SetText(string ID, string text) {
			Text textField = IDComponents.GetRegisteredComponent<Text>(ID);
			if (textField != null) {
				textField.text = text;
			}
		}

		private void SetText(string ID, string text, Color color) {
			Text textField = IDComponents.GetRegisteredComponent<Text>(ID);
			if (textField != null) {
				textField.text = text;
				textField.color = color;
			}
		}

		private void BindButton(string ID, System.Action callbackDelegate) {
			Button button = IDComponents.GetRegisteredComponent<Button>(ID);
			if (button != null) {
				// Wraps the Action's Invoke as a UnityAction so it fits Button.onClick.
				UnityAction action = callbackDelegate.Invoke;
				button.onClick.AddListener(action);
			}
		}

		private void UnBindButton(string ID) {
			Button button = IDComponents.GetRegisteredComponent<Button>(ID);
			if (button != null) {
				button.onClick.RemoveAllListeners();
			}
		}
		
		private void OnNextOpponentButtonClicked() {
			// The cost comes from NextOpponentPriceCoins at click time, so it can differ from the
			// price shown when the screen opened.
			SoftCurrency cost = new SoftCurrency(GameData.Get().PlayerDataHandler.NextOpponentPriceCoins, 0);
			GamePurchaseManager.Get().PurchaseForSoftCurrency(cost, OnNextOpponentPurchaseFinished);
		}
		
		/// <summary>
		/// The event log and the mode change to OpponentDefensePreview happen only when the
		/// purchase reports true.
		/// </summary>
		private void OnNextOpponentPurchaseFinished(bool result) {
			if (result) {
				GameplayEventLogger.Get().SendDefenseEditorFindNewOpponent();
				MilitaryBaseController.Get().BaseMode = MilitaryBaseController.MilitaryBaseMode.OpponentDefensePreview;
			}
		}
		
		private void OnBattleButtonClicked() {
			if (_BattleButtonClicked) {
				return;
			}
			_BattleButtonClicked = true;

			// Stored first because StartGame is passed the value read back from GameController.
			GameController.Get().CurrentMatchmakingPlayer = _CurrentMatchmakingPlayer;
			CloudMultiplayer.Get().StartGame(GameController.Get().CurrentMatchmakingPlayer, OnStartGame);
			
			// fade to battle
			FadeScreen.FadeDelegates d = new FadeScreen.FadeDelegates();
			// Evaluated lazily, so it returns false until OnStartGame has set the flag.
			d.WhileFadedOut = () => _BattleStartSuccessfulResponse;
			FadeScreen.StartFade(d);

			// The scene load is requested right after the fade starts, without waiting for the
			// start-game response.
			FadeScreen.LoadSceneWhenFadedOut("combat_multiplayer");
		}

		private void OnCancelPreviewButtonClicked() {
			MilitaryBaseController.Get().BaseMode = MilitaryBaseController.MilitaryBaseMode.BaseDefense;
		}

		private void OnStartGame(DalviVex.GCRetCode code) {
			// Any code other than Success leaves the flag false.
			if (code == DalviVex.GCRetCode.Success) {
				_BattleStartSuccessfulResponse = true;
			}
		}
	}
}
