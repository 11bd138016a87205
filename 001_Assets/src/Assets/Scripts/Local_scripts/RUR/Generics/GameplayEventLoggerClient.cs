/*
 * Abstract base component for gameplay event reporters: every Send method is an empty virtual, so
 * a subclass overrides only the events it reports and the rest stay silent. Each subclass also
 * needs a GameplayEventLogger on the same GameObject. The component keeps one enabled flag that
 * follows its own Unity enabled state through OnEnable and OnDisable. Every change of that flag
 * calls _OnClientStatusChanged, so other code can react when a client turns logging on or off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
	/// <summary>
	/// Unity adds a GameplayEventLogger to the GameObject when a subclass is added, and will not
	/// remove it while this component is there.
	/// </summary>
	[RequireComponent(typeof(GameplayEventLogger))]
	public abstract class GameplayEventLoggerClient :
		MonoBehaviour
	{
		private const string TAG = "GameplayEventLoggerClient: ";

		public delegate void OnClientStatusChangedDelegate();
		/// <summary>
		/// It starts as an empty lambda so SetClientLoggingEnabled can call it without a null
		/// check. Assigning null to this public field would make that call throw. Plain = replaces
		/// existing listeners; += adds one.
		/// </summary>
		public OnClientStatusChangedDelegate _OnClientStatusChanged = () => { };

		/// <summary>
		/// Starts true, but OnEnable sets it again before the component is active.
		/// </summary>
		private bool _LoggingEnabled = true;

		public bool LoggingEnabled
		{ get { return _LoggingEnabled; } }

		/// <summary>
		/// Fires the status callback on every call, even when the value does not change, so
		/// listeners may get repeated notices with the same state.
		/// </summary>
		public virtual void SetClientLoggingEnabled(bool enabled)
		{
			_LoggingEnabled = enabled;
			_OnClientStatusChanged();
		}

		/// <summary>
		/// Links the flag to the component: enabling it turns logging on, and disabling or
		/// destroying it turns logging off.
		/// </summary>
		protected virtual void OnEnable()
		{
			SetClientLoggingEnabled(true);
		}

		protected virtual void OnDisable()
		{
			SetClientLoggingEnabled(false);
		}

		/// <summary>
		/// Every Send method below does nothing here. The base never checks LoggingEnabled, so an
		/// override must check the flag itself if it should respect it.
		/// </summary>
		public virtual void SendAppStopped() { }

		public virtual void SendPlayerLevelChanged(int newLevel, int oldLevel) { }

		public virtual void SendDefenseEditorEntered() { }

		public virtual void SendDefenseEditorEmplacementUsed(string emplacementName) { }

		public virtual void SendDefenseEditorFindNewOpponent() { }

		public virtual void SendDefenseEditorEvaluationStarted() { }

		public virtual void SendAdvertWatched() { }

		public virtual void SendPremiumSlotPurchased() { }

		public virtual void SendEliteStatusPurchased() { }

		public virtual void SendScrapyardMissionStarted(int missionType) { }
		public virtual void SendScrapyardMissionFinished(int missionType) { }

		public virtual void SendMissionSuccess(string missionName) { }

		public virtual void SendMissionStarted(string missionName) { }

		public virtual void SendMissionFailed(string missionName) { }

		public virtual void SendMissionAbandoned(string missionName) { }

		public virtual void SendHardCurrencyAcquired(int count) { }

		public virtual void SendHardCurrencyAcquiredInorganically(int count) { }

		public virtual void SendHardCurrencySpent(int count) { }

		public virtual void SendRealMoneySpent(string transactionName, int RCAmmount, string RCCurrencyType, string VCName, int VCAmmount) { }

		public virtual void SendSoldierSelectedForCombat(string soldierName, string missionName) { }

		public virtual void SendCoverSelectedForCombat(string coverName, string missionName) { }

		public virtual void SendCommanderAbilitySelectedForCombat(string commanderAbilityName, string missionName) { }

		public virtual void SendSoldierDeployed(string soldierName, string missionName) { }

		public virtual void SendCoverDeployed(string coverName, string missionName) { }

		public virtual void SendSoldierKilled(string soldierName, string missionName) { }

		public virtual void SendCoverDestroyed(string coverName, string missionName) { }

		public virtual void SendSoldierAbilityUsed(string abilityName, string missionName) { }

		public virtual void SendCommanderAbilityUsed(string abilityName, string missionName) { }

		public virtual void SendEmplacementDestroyedByPrimary(string emplacementName, string missionName) { }
		public virtual void SendEmplacementDestroyedByPowerOutage(string emplacementName, string missionName) { }
		public virtual void SendEmplacementDestroyedBySpecialAbility(string emplacementName, string missionName) { }
		public virtual void SendEmplacementDestroyedByCommanderAbility(string emplacementName, string missionName) { }

		public virtual void SendTutorialEvent(string eventName) { }

		/// <summary>
		/// The all-time counts come from the caller; this class keeps no totals of its own.
		/// </summary>
		public virtual void SendCoverConstructed(int allTimeCoversConstructed, string coverName) { }

		public virtual void SendSoldierHealed(int allTimeHealedSoldiers, string soldierName) { }

		public virtual void SendSoldierInstantHealed(int allTimeInstantHealedSoldiers) { }

		/// <summary>
		/// Receives the building handler together with both levels, so an override can work out the
		/// step, for example old 2 to new 3.
		/// </summary>
		public virtual void SendBuildingUpgraded(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel) { }

		public virtual void SendSingleplayerStarsAcquired(int numStarsAllTime)
		{

		}

		public virtual void SendGoldAcquired(int numGoldAcquired, int numGoldAllTime)
		{

		}

		public virtual void SendScrapAcquired(int numScrapAcquired, int numScrapAllTime)
		{

		}

		public virtual void SendVaultLooted(int allTimeLootedCount) { }
	}
}
