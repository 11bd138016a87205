/*
 * Turns each gameplay notification declared by GameplayEventLoggerClient into a call on the
 * AnalyticsController singleton. Each call pairs a fixed event name from DELTADNAEVENTKEYS with
 * fixed parameter names and the caller's values. Every override fetches the controller through
 * AnalyticsController.Get() at call time and keeps no state, so the calls can come in any order.
 * Events with no payload use SendSimpleEvent, events with one value use SendSingleParameterEvent,
 * and mission-scoped events use SendMultiParameterEvent with two parallel arrays. Purchases skip
 * the key table and go through SendTransaction, and stopping the app is the one path that also
 * calls ForceUpload.
 */
using UnityEngine;

namespace Our
{
    /// <summary>
    /// Each override is a single forwarding call. The class's own data is only TAG and the nested
    /// table of event-name strings.
    /// </summary>
    public class DDNAGameplayEventLoggerClient : GameplayEventLoggerClient
    {

        private const string TAG = "DDNAGameplayEventLoggerClient: ";
        /// <summary>
        /// Event names sent through AnalyticsController. They are const strings, so their values
        /// are inlined at every use, and editing one changes the name that is sent from the next
        /// build on. The class is protected, so subclasses can reach the same names.
        /// </summary>
        protected static class DELTADNAEVENTKEYS
        {
            //Tutorial
            public const string Tutorial01Started = "tcTutorial01Started";
            /// <summary>
            /// Step keys for the two numbered tutorials. Each suffix names the action the player
            /// completed.
            /// </summary>
            public const string Tutorial01SoldierPlaced = "tcTutorial01SoldierPlaced";
            public const string Tutorial01CoverPlaced = "tcTutorial01CoverPlaced";
            public const string Tutorial01Finished = "tcTutorial01Finished";
            public const string Tutorial02Started = "tcTutorial02Started";
            public const string Tutorial02SoldierPlaced = "tcTutorial02SoldierPlaced";
            public const string Tutorial02CoverPlaced = "tcTutorial02CoverPlaced";
            public const string Tutorial02BatteryDestroyed = "tcTutorial02BatteryDestroyed";
            public const string Tutorial02SoldierMoved = "tcTutorial02SoldierMoved";
            public const string Tutorial02Finished = "tcTutorial02Finished";

            /// <summary>
            /// These keys use a "tcTutorial_m" prefix, unlike the "tcTutorial0" keys above. Code
            /// that matches tutorial events by prefix has to allow for both forms.
            /// </summary>
            public const string TutorialM01HQBuilt = "tcTutorial_m01HQBuilt";
            public const string TutorialM01BarracksBuilt = "tcTutorial_m01BarracksBuilt";
            public const string TutorialM01HQEntered = "tcTutorial_m01HQEntered";
            /// <summary>
            /// The constant name and the sent string differ ("PlayNextMapClicked" in the value).
            /// Search logs by the value, not the constant name.
            /// </summary>
            public const string TutorialM01NextMapClicked = "tcTutorial_m01PlayNextMapClicked";

            public const string TutorialM02CoverLabBuilt = "tcTutorial_m02CoverLabBuilt";
            public const string TutorialM02FactoryBuilt = "tcTutorial_m02FactoryBuilt";
            public const string TutorialM02FactoryEntered = "tcTutorial_m02FactoryEntered";
            public const string TutorialM02CoversConstructed = "tcTutorial_m02CoversConstructed";
            public const string TutorialM02HQEntered = "tcTutorial_m02HQEntered";
            public const string TutorialM02Mission03Started = "tcTutorial_m02Mission03Started";


            // default events
            public const string LevelUp = "tcLevelUp";
            public const string GameStopped = "tcGameStopped";
            public const string MissionStarted = "tcMissionStarted";
            public const string MissionAbandoned = "tcMissionAbandoned";
            /// <summary>
            /// Several keys send a string that differs from the constant name: this one sends
            /// "tcMissionSucceeded", and others send "tcAdvertViewed" or
            /// "tcDefenseEditorFindNewOpponent". Go by the values when matching received events.
            /// </summary>
            public const string MissionSuccess = "tcMissionSucceeded";
            public const string MissionFailed = "tcMissionFailed";
            public const string DefenseEditorEntered = "tcDefenseEditorEntered";
            public const string DefenseEditorEmplacementUsed = "tcDefenseEditorEmplacementUsed";
            public const string DefenseEditorFindMatchmakingOpponent = "tcDefenseEditorFindNewOpponent";
            public const string DefenseEditorEvaluationStarted = "tcDefenseEditorEvaluationStarted";
            public const string AdvertWatched = "tcAdvertViewed";
            public const string PremiumSlotPurchased = "tcPremiumSlotPurchased";
            public const string EliteStatusPurchased = "tcEliteStatusPurchased";
            public const string ScrapyardMissionStarted = "tcScrapyardMissionStarted ";

            public const string HardCurrencyGain = "tcHardCurrencyGain";
            public const string HardCurrencyInorganicGain = "tcHardCurrencyInorganicGain";
            public const string HardCurrencySpent = "tcHardCurrencySpent";
            /// <summary>
            /// The three selection-screen keys send "...SelectedForMission" names, not the
            /// "SelectionScreen" wording of the constants.
            /// </summary>
            public const string SelectionScreenSoldier = "tcSoldierSelectedForMission";
            public const string SelectionScreenCover = "tcCoverSelectedForMission";
            public const string SelectionScreenCommanderAbility = "tcCommanderAbilitySelectedForMission";
            public const string SoldierDeployed = "tcSoldierDeployed";
            public const string SoldierKilled = "tcSoldierKilled";
            public const string CoverDeployed = "tcCoverDeployed";
            public const string CoverDestroyed = "tcCoverDestroyed";
            public const string SpecialAbilityUsed = "tcSoldierAbilityUsed";
            public const string CommanderAbilityUsed = "tcCommanderAbilityUsed";
            public const string EmplacementDestroyedByPrimaryAttack = "tcEmplacementDestroyedByPrimaryAttack";
            /// <summary>
            /// The power-outage cause goes out as "NoPower" in the event name.
            /// </summary>
            public const string EmplacementDestroyedByPowerOutage = "tcEmplacementDestroyedByNoPower";
            public const string EmplacementDestroyedBySpecialAbility = "tcEmplacementDestroyedBySpecialAbility";
            public const string EmplacementDestroyedByCommanderSpecialAbility = "tcEmplacementDestroyedByCommanderAbility";

        }
        #region GameplayEventLoggerClient

        /// <summary>
        /// The stop event is queued through SendSimpleEvent before ForceUpload is called. Reversing
        /// the two calls would start the upload before the stop event had been handed to the
        /// controller.
        /// </summary>
        public override void SendAppStopped()
        {
            AnalyticsController.Get().SendSimpleEvent(DELTADNAEVENTKEYS.GameStopped);
            AnalyticsController.Get().ForceUpload();
        }

        /// <summary>
        /// Only newLevel is sent; oldLevel is accepted to match the base signature but is not part
        /// of the event. For example, going from level 4 to 5 sends tcLevelUp with
        /// tcParamNewLevelUp = 5.
        /// </summary>
        public override void SendPlayerLevelChanged(int newLevel, int oldLevel)
        {
            AnalyticsController.Get().SendSingleParameterEvent(DELTADNAEVENTKEYS.LevelUp, "tcParamNewLevelUp", newLevel);
        }

        public override void SendDefenseEditorEntered()
        {
            AnalyticsController.Get().SendSimpleEvent(DELTADNAEVENTKEYS.DefenseEditorEntered);
        }

        /// <summary>
        /// Sends the emplacement name as a single string parameter. The same parameter name,
        /// tcParamEmplacementName, also appears in the four emplacement-destroyed events below.
        /// </summary>
        public override void SendDefenseEditorEmplacementUsed(string emplacementName)
        {
            AnalyticsController.Get().SendSingleParameterEvent(DELTADNAEVENTKEYS.DefenseEditorEmplacementUsed, "tcParamEmplacementName", emplacementName);
        }

        public override void SendDefenseEditorFindNewOpponent()
        {
            AnalyticsController.Get().SendSimpleEvent(DELTADNAEVENTKEYS.DefenseEditorFindMatchmakingOpponent);
        }

        public override void SendDefenseEditorEvaluationStarted()
        {
            AnalyticsController.Get().SendSimpleEvent(DELTADNAEVENTKEYS.DefenseEditorEvaluationStarted);
        }

        public override void SendAdvertWatched()
        {
            AnalyticsController.Get().SendSimpleEvent(DELTADNAEVENTKEYS.AdvertWatched);
        }

        public override void SendPremiumSlotPurchased()
        {
            AnalyticsController.Get().SendSimpleEvent(DELTADNAEVENTKEYS.PremiumSlotPurchased);
        }

        public override void SendEliteStatusPurchased()
        {
            AnalyticsController.Get().SendSimpleEvent(DELTADNAEVENTKEYS.EliteStatusPurchased);
        }

        /// <summary>
        /// missionType goes out as the int the caller passes, not as a mission name.
        /// </summary>
        public override void SendScrapyardMissionStarted(int missionType)
        {
            AnalyticsController.Get().SendSingleParameterEvent(DELTADNAEVENTKEYS.ScrapyardMissionStarted, "tcParamScrapyardMissionType", missionType);
        }

        /// <summary>
        /// All four mission outcome methods use the same parameter name, tcParamMissionResultName,
        /// including the start event. Reports can tell them apart only by event name.
        /// </summary>
        public override void SendMissionSuccess(string missionName)
        {
            AnalyticsController.Get().SendSingleParameterEvent(DELTADNAEVENTKEYS.MissionSuccess, "tcParamMissionResultName", missionName);
        }

        public override void SendMissionStarted(string missionName)
        {
            AnalyticsController.Get().SendSingleParameterEvent(DELTADNAEVENTKEYS.MissionStarted, "tcParamMissionResultName", missionName);
        }

        public override void SendMissionFailed(string missionName)
        {
            AnalyticsController.Get().SendSingleParameterEvent(DELTADNAEVENTKEYS.MissionFailed, "tcParamMissionResultName", missionName);
        }

        public override void SendMissionAbandoned(string missionName)
        {
            AnalyticsController.Get().SendSingleParameterEvent(DELTADNAEVENTKEYS.MissionAbandoned, "tcParamMissionResultName", missionName);
        }

        /// <summary>
        /// The three hard-currency methods share tcParamHardCurrencyCount. Whether a gain counts as
        /// organic or inorganic depends on which method the caller picks, not on any check here.
        /// </summary>
        public override void SendHardCurrencyAcquired(int count)
        {
            AnalyticsController.Get().SendSingleParameterEvent(DELTADNAEVENTKEYS.HardCurrencyGain, "tcParamHardCurrencyCount", count);
        }

        public override void SendHardCurrencyAcquiredInorganically(int count)
        {
            AnalyticsController.Get().SendSingleParameterEvent(DELTADNAEVENTKEYS.HardCurrencyInorganicGain, "tcParamHardCurrencyCount", count);
        }

        public override void SendHardCurrencySpent(int count)
        {
            AnalyticsController.Get().SendSingleParameterEvent(DELTADNAEVENTKEYS.HardCurrencySpent, "tcParamHardCurrencyCount", count);
        }

        /// <summary>
        /// All five arguments are forwarded in the same order, with no key from DELTADNAEVENTKEYS.
        /// Both amounts are int and three arguments are string, so swapping two of the same type at
        /// a call site would still compile.
        /// </summary>
        public override void SendRealMoneySpent(string transactionName, int RCAmmount, string RCCurrencyType, string VCName, int VCAmmount)
        {
            AnalyticsController.Get().SendTransaction(transactionName, RCAmmount, RCCurrencyType, VCName, VCAmmount);
            
        }
      
        /// <summary>
        /// The name array and value array are paired by index: tcParamSoldierName takes
        /// soldierName, and tcParamMissionID takes missionName. Both arrays must keep the same
        /// length and order. The parameter named MissionID receives whatever string the caller
        /// passes as missionName.
        /// </summary>
        public override void SendSoldierSelectedForCombat(string soldierName, string missionName)
        {
            AnalyticsController.Get().SendMultiParameterEvent(DELTADNAEVENTKEYS.SelectionScreenSoldier, new string[]{ "tcParamSoldierName", "tcParamMissionID" }, new string[] { soldierName, missionName });
        }

        public override void SendCoverSelectedForCombat(string coverName, string missionName)
        {
            AnalyticsController.Get().SendMultiParameterEvent(DELTADNAEVENTKEYS.SelectionScreenCover, new string[] { "tcParamCoverName", "tcParamMissionID" }, new string[] { coverName, missionName });
        }

        /// <summary>
        /// The commander-ability name parameter matches the one in SendCommanderAbilityUsed, so
        /// selection and use can be joined on it.
        /// </summary>
        public override void SendCommanderAbilitySelectedForCombat(string commanderAbilityName, string missionName)
        {
            AnalyticsController.Get().SendMultiParameterEvent(DELTADNAEVENTKEYS.SelectionScreenCommanderAbility, new string[] { "tcParamCommanderAbilityName", "tcParamMissionID" }, new string[] { commanderAbilityName, missionName });
        }

        /// <summary>
        /// Uses the same parameter names as the selection event. Deployment, selection and death of
        /// a soldier differ only by event key.
        /// </summary>
        public override void SendSoldierDeployed(string soldierName, string missionName)
        {
            AnalyticsController.Get().SendMultiParameterEvent(DELTADNAEVENTKEYS.SoldierDeployed, new string[] { "tcParamSoldierName", "tcParamMissionID" }, new string[] { soldierName, missionName });
        }

        public override void SendCoverDeployed(string coverName, string missionName)
        {
            AnalyticsController.Get().SendMultiParameterEvent(DELTADNAEVENTKEYS.CoverDeployed, new string[] { "tcParamCoverName", "tcParamMissionID" }, new string[] { coverName, missionName });
        }

        public override void SendSoldierKilled(string soldierName, string missionName)
        {
            AnalyticsController.Get().SendMultiParameterEvent(DELTADNAEVENTKEYS.SoldierKilled, new string[] { "tcParamSoldierName", "tcParamMissionID" }, new string[] { soldierName, missionName });
        }

        public override void SendCoverDestroyed(string coverName, string missionName)
        {
            AnalyticsController.Get().SendMultiParameterEvent(DELTADNAEVENTKEYS.CoverDestroyed, new string[] { "tcParamCoverName", "tcParamMissionID" }, new string[] { coverName, missionName });
        }

        /// <summary>
        /// Soldier abilities report under tcParamAbilityName, while commander abilities use
        /// tcParamCommanderAbilityName.
        /// </summary>
        public override void SendSoldierAbilityUsed(string abilityName, string missionName)
        {

            AnalyticsController.Get().SendMultiParameterEvent(DELTADNAEVENTKEYS.SpecialAbilityUsed, new string[] { "tcParamAbilityName", "tcParamMissionID" }, new string[] { abilityName, missionName });
        }

        public override void SendCommanderAbilityUsed(string abilityName, string missionName)
        {
            AnalyticsController.Get().SendMultiParameterEvent(DELTADNAEVENTKEYS.CommanderAbilityUsed, new string[] { "tcParamCommanderAbilityName", "tcParamMissionID" }, new string[] { abilityName, missionName });
        }

        /// <summary>
        /// The four emplacement-destroyed methods differ only in their event key. The cause of
        /// destruction is carried by the event name, not by a parameter.
        /// </summary>
        public override void SendEmplacementDestroyedByPrimary(string emplacementName, string missionName)
        {
            AnalyticsController.Get().SendMultiParameterEvent(DELTADNAEVENTKEYS.EmplacementDestroyedByPrimaryAttack, new string[] { "tcParamEmplacementName", "tcParamMissionID" }, new string[] { emplacementName, missionName });
        }

        public override void SendEmplacementDestroyedByPowerOutage(string emplacementName, string missionName)
        {
            AnalyticsController.Get().SendMultiParameterEvent(DELTADNAEVENTKEYS.EmplacementDestroyedByPowerOutage, new string[] { "tcParamEmplacementName", "tcParamMissionID" }, new string[] { emplacementName, missionName });
        }

        public override void SendEmplacementDestroyedBySpecialAbility(string emplacementName, string missionName)
        {
            AnalyticsController.Get().SendMultiParameterEvent(DELTADNAEVENTKEYS.EmplacementDestroyedBySpecialAbility, new string[] { "tcParamEmplacementName", "tcParamMissionID" }, new string[] { emplacementName, missionName });
        }

        public override void SendEmplacementDestroyedByCommanderAbility(string emplacementName, string missionName)
        {
            AnalyticsController.Get().SendMultiParameterEvent(DELTADNAEVENTKEYS.EmplacementDestroyedByCommanderSpecialAbility, new string[] { "tcParamEmplacementName", "tcParamMissionID" }, new string[] { emplacementName, missionName });
        }


        /// <summary>
        /// eventName is sent unchanged rather than mapped through DELTADNAEVENTKEYS, so the caller
        /// supplies the full event string, such as one of the tutorial keys.
        /// </summary>
        public override void SendTutorialEvent(string eventName)
        {
            AnalyticsController.Get().SendSimpleEvent(eventName);
        }
        #endregion
    }
}
