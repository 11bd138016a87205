/*
 * Implements every GameplayEventLoggerClient notification with an empty body. A client built on
 * this type accepts the same calls as the analytics-backed logger, but sends, stores and uploads
 * nothing. It holds no state besides the TAG constant, so calls can come in any order and return
 * at once.
 */
using UnityEngine;

namespace Our
{
    /// <summary>
    /// Every override here discards its arguments, so choosing this subclass switches off all
    /// gameplay analytics without changing any caller.
    /// </summary>
    public class QuanolixCloudGameplayEventLoggerClient : GameplayEventLoggerClient
    {
        /// <summary>
        /// Prefix string, the same pattern as the TAG in the analytics-backed logger.
        /// </summary>
        private const string TAG = "QuanolixCloudGameplayEventLoggerClient: ";

        #region GameplayEventLoggerClient

        /// <summary>
        /// Unlike the analytics-backed version, stopping the app triggers no event and no forced
        /// upload.
        /// </summary>
        public override void SendAppStopped()
        {            
        }

        /// <summary>
        /// Neither level value is read.
        /// </summary>
        public override void SendPlayerLevelChanged(int newLevel, int oldLevel)
        {            
        }

        public override void SendDefenseEditorEntered()
        {            
        }

        public override void SendDefenseEditorEmplacementUsed(string emplacementName)
        {            
        }

        public override void SendDefenseEditorFindNewOpponent()
        {            
        }

        public override void SendDefenseEditorEvaluationStarted()
        {            
        }

        public override void SendAdvertWatched()
        {            
        }

        public override void SendPremiumSlotPurchased()
        {            
        }

        public override void SendEliteStatusPurchased()
        {            
        }

        /// <summary>
        /// missionType is ignored, like the arguments of the other overrides.
        /// </summary>
        public override void SendScrapyardMissionStarted(int missionType)
        {            
        }

        public override void SendMissionSuccess(string missionName)
        {            
        }

        public override void SendMissionStarted(string missionName)
        {            
        }

        public override void SendMissionFailed(string missionName)
        {
        }

        public override void SendMissionAbandoned(string missionName)
        {
        }

        public override void SendHardCurrencyAcquired(int count)
        {            
        }

        public override void SendHardCurrencyAcquiredInorganically(int count)
        {            
        }

        public override void SendHardCurrencySpent(int count)
        {            
        }

        /// <summary>
        /// No transaction is recorded; all five purchase values are dropped.
        /// </summary>
        public override void SendRealMoneySpent(string transactionName, int RCAmmount, string RCCurrencyType, string VCName, int VCAmmount)
        {
        }
       
        /// <summary>
        /// Each mission-scoped override takes a name and a mission name and drops both.
        /// </summary>
        public override void SendSoldierSelectedForCombat(string soldierName, string missionName)
        {            
        }

        public override void SendCoverSelectedForCombat(string coverName, string missionName)
        {            
        }

        public override void SendCommanderAbilitySelectedForCombat(string commanderAbilityName, string missionName)
        {            
        }

        public override void SendSoldierDeployed(string soldierName, string missionName)
        {            
        }

        public override void SendCoverDeployed(string coverName, string missionName)
        {            
        }

        public override void SendSoldierKilled(string soldierName, string missionName)
        {            
        }

        public override void SendCoverDestroyed(string coverName, string missionName)
        {            
        }

        public override void SendSoldierAbilityUsed(string abilityName, string missionName)
        {
           }

        public override void SendCommanderAbilityUsed(string abilityName, string missionName)
        {           
        }

        /// <summary>
        /// The four emplacement-destroyed causes all reach the same empty behaviour.
        /// </summary>
        public override void SendEmplacementDestroyedByPrimary(string emplacementName, string missionName)
        {            
        }

        public override void SendEmplacementDestroyedByPowerOutage(string emplacementName, string missionName)
        {            
        }

        public override void SendEmplacementDestroyedBySpecialAbility(string emplacementName, string missionName)
        {   
        }

        public override void SendEmplacementDestroyedByCommanderAbility(string emplacementName, string missionName)
        {            
        }

        /// <summary>
        /// The caller's event name is not forwarded anywhere.
        /// </summary>
        public override void SendTutorialEvent(string eventName)
        {            
        }
        #endregion
    }
}
