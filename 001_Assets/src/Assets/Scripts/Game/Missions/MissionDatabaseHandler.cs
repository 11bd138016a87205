using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using Our.TableEditor;

namespace Our {
    /// <summary>
    /// Database handler (see GameDataHandlerBase) that stores all the data for all mission sets and also for each individual mission.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class MissionDatabaseHandler : GameDataHandlerBase {
        private const string TAG = "MissionDatabaseHandler: ";

        /// <summary>
        /// Which mission is the last one played by user?
        /// </summary>
        private string _LastPlayedMissionID;

        /// <summary>
        /// How many times user has seen recommended level warning before starting a mission.
        /// </summary>
        private int _CurrentRecommendedLevelWarningCount;

        /// <summary>
        /// Missions that are unlocked and already opened manually by user, but not completed yet.
        /// </summary>
        private SaveStringSet _UnlockedOpenedMissions;

        //========Save keys=======================================
        private const string _LastPlayerMissionIDSaveKey = "missions/LastPlayedMissionID";
        private const string _RecommendedLevelWarningCountSaveKey = "missions/RecommendedLevelWarningCount";
        private const string _UnlockedOpenedMissionsSaveKey = "missions/unlocked_opened";


        [SerializeField]
        [Tooltip("How many missions is unlocked at clean save.")]
        [JsonProperty]
        private int _FirstUnlockedMissionsCount = 2;
        
        [SerializeField]
        [JsonProperty]
        [Tooltip("How many times user can be shown warning about recommended level before starting a mission. Zero means that user won't be never warning and negative number means infinity times.")]
        private int _MaxRecommendedLevelWarningCount = 10;

        [Tooltip("How should be rewards distributed according number of stars user obtained.")]
        [SerializeField]
        [JsonProperty]
        public RewardPoolSplitConfiguration _RewardPoolSplitConfiguration;

        [JsonProperty]
        [RowDataContainer]
        [SerializeField]
        public List<MissionConfigurationSet> _MissionSets;

        /// <summary>
        /// Raised only from OpenMission, and only when the mission is unlocked and was not yet
        /// opened or completed.
        /// </summary>
        public Action<MissionConfiguration> _OnMissionUnlockedOpened;

        public MissionDatabaseHandler()
            :base() {
            _LastPlayedMissionID = string.Empty;
            // The set is bound to its save key here, but its contents are loaded only in
            // Initialize.
            _UnlockedOpenedMissions = new SaveStringSet(_UnlockedOpenedMissionsSaveKey);

            _FirstUnlockedMissionsCount = 2;
            _MaxRecommendedLevelWarningCount = 10;
            _RewardPoolSplitConfiguration = new RewardPoolSplitConfiguration();
            _MissionSets = new List<MissionConfigurationSet>();
        }

        public override string GameDataTypeID { get { return "MissionDatabase"; } }

        public string LastPlayedMissionID { get { return _LastPlayedMissionID; } private set { _LastPlayedMissionID = value; } }

        public override void DeInitialize() {
            base.DeInitialize();
        }

        /// <summary>
        /// The saved warning count and opened set are loaded before locks are recomputed, so every
        /// query after Initialize sees the saved state.
        /// </summary>
        public override void Initialize() {
            base.Initialize();

            Initialize_RecommendedLevelWarningCount();
            Initialize_UnlockedOpenedMissions();

            LastPlayedMissionID = GameSaveController.Get().GetString(_LastPlayerMissionIDSaveKey, string.Empty);
            UpdateMissionLocks(); // Must be run only after all of the mission configuration already have their state set.
            
            // With no saved ID, fall back to the mission before the first one with zero stars.
            // Stars 3, 2, 0 pick the second mission. If the very first mission or every mission is
            // starless, the ID stays empty. The fallback is not written to the save.
            string prevMissionID = string.Empty;
            if (LastPlayedMissionID.IsEmptyOrNull()) {
                for (int i = 0; LastPlayedMissionID.IsEmptyOrNull() && i < _MissionSets.Count; ++i) // First mission SET missions
                {
                    MissionConfigurationSet missionSet = _MissionSets[i];
                    for (int j = 0; LastPlayedMissionID.IsEmptyOrNull() && j < missionSet._MissionConfigurationList.Count; ++j) // First mission's of _MissionSets[i] set missions
                    {
                        MissionConfiguration mission = missionSet._MissionConfigurationList[j];
                        if (mission.GetPlayerStarResult() > 0) {
                            prevMissionID = mission.MissionID;
                            continue;
                        } else {
                            LastPlayedMissionID = prevMissionID;
                            return;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Sets the last played mission to one with specified mission ID.
        /// </summary>
        public void SetLastPlayedMissionID(string missionID) {
            LastPlayedMissionID = missionID;
            GameSaveController.Get().SetString(_LastPlayerMissionIDSaveKey, LastPlayedMissionID);
        }

        /// <summary>
        /// Finds mission data for mission with specified last played missionID (null if not found).
        /// </summary>
        public MissionConfiguration FindLastPlayedMissionData() {
            return FindMissionData(LastPlayedMissionID);
        }

        /// <summary>
        /// Walks in list order and returns null when every mission has a star or there are no
        /// missions.
        /// </summary>
        public MissionConfiguration FindFirstNotCompletedMission() {
            MissionConfiguration missionData = null;

            for (int i = 0; missionData == null && i < _MissionSets.Count; ++i) {
                MissionConfigurationSet missionSet = _MissionSets[i];
                for (int j = 0; missionData == null && j < missionSet._MissionConfigurationList.Count; ++j) {
                    MissionConfiguration mission = missionSet._MissionConfigurationList[j];

                    if (mission.GetPlayerStarResult() == 0) {
                        missionData = mission;
                    }
                }

            }
            return missionData;
        }

        /// <summary>
        /// Find mission (and it's set) data that match given predicate.
        /// </summary>
        public MissionConfiguration FindMissionData(Predicate<MissionConfiguration> match, out MissionConfigurationSet missionSet) {
            MissionConfiguration matched_missionData = null;
            missionSet = null;

            for (int i = 0; matched_missionData == null && i < _MissionSets.Count; ++i) {
                MissionConfigurationSet current_set = _MissionSets[i];
                matched_missionData = current_set._MissionConfigurationList.Find(match);

                if (matched_missionData != null) {
                    missionSet = current_set;
                }
            }
            return matched_missionData;
        }

        public MissionConfiguration FindMissionData(Predicate<MissionConfiguration> match){
            MissionConfigurationSet missionSet;
            return FindMissionData(match, out missionSet);
        }

        public MissionConfigurationSet FindMissionSetData(MissionConfiguration missionConfiguration) {
            MissionConfigurationSet missionSet;
            // Matches by MissionID, not by reference, so a copy with the same ID finds the set of
            // the first mission carrying that ID.
            FindMissionData(m => m.MissionID == missionConfiguration.MissionID, out missionSet);

            return missionSet;
        }

        public MissionConfiguration FindMissionData(string missionID) {
            return FindMissionData(m => m.MissionID == missionID);
        }

        private int CalcAllGainedMissionStars() {
            int starCount = 0;
            for (int i = 0; i < _MissionSets.Count; ++i) {
                MissionConfigurationSet missionSet = _MissionSets[i];
                for (int j = 0; j < missionSet._MissionConfigurationList.Count; ++j) {
                    MissionConfiguration mission = missionSet._MissionConfigurationList[j];
                    starCount += mission.GetPlayerStarResult();
                }
            }
            return starCount;
        }

        /// <summary>
        /// Handlers receive the total stars summed over every mission in every set.
        /// </summary>
        public event Action<int> _OnMissionStarsUpdated;
        public void OnMissionStarsUpdated(MissionConfiguration mission) {
            // The opened set is trimmed before handlers run, so they already see the mission as
            // opened through its stars.
            OnMissionStarsUpdated_UnlockedOpenedMissions(mission);

            if (_OnMissionStarsUpdated != null) {
                _OnMissionStarsUpdated(CalcAllGainedMissionStars());
            }
        }

        /// <summary>
        /// A mission is unlocked when the mission before it in the whole chain has at least one
        /// star, or when it is among the first _FirstUnlockedMissionsCount missions. The chain
        /// crosses set boundaries. Count 2 with stars 3, 0, 0, 0 unlocks missions one and two and
        /// locks three and four. A count of zero or less still unlocks the first mission.
        /// </summary>
        public void UpdateMissionLocks() {
            bool prevWasUnlocked = true; // First mission is always unlocked.
            int firstUnlockedMissionsToFormCount = _FirstUnlockedMissionsCount;

            for (int i = 0; i < _MissionSets.Count; ++i) {
                MissionConfigurationSet missionSet = _MissionSets[i];
                for (int j = 0; j < missionSet._MissionConfigurationList.Count; ++j) {
                    MissionConfiguration mission = missionSet._MissionConfigurationList[j];

                    bool isLocked = !(prevWasUnlocked || firstUnlockedMissionsToFormCount > 0); // "Unlock " all first configurable numbert of missions event when previous mission is not completed.

                    // This overwrite must come after isLocked is computed, because isLocked has to
                    // use the previous mission's stars.
                    prevWasUnlocked = mission.GetPlayerStarResult() > 0;

                    mission.SetLocked(isLocked);

                    // The counter keeps going negative past zero. Only its sign matters.
                    --firstUnlockedMissionsToFormCount;
                }
            }
        }

        //+===============================================================================+

        /// <summary>
        /// Should warning about recommended level be shown to the user?
        /// </summary>
        public bool CanShowRecommendedLevelWarning() {
            bool canShow;
            if (_MaxRecommendedLevelWarningCount < 0) { // If -1 or lower then zero infinity warnings are being shown
                canShow = true;
            } else if (_MaxRecommendedLevelWarningCount == 0) { // If 0, then warning is never showed
                canShow = false;
            } else {
                // With a limit of 10, counts 0 through 9 allow the warning.
                canShow = _CurrentRecommendedLevelWarningCount < _MaxRecommendedLevelWarningCount;
            }

            return canShow;
        }

        public void OnShowRecommendedLevelWarning() {
            // The count is incremented and saved without checking the limit, so callers ask
            // CanShowRecommendedLevelWarning first.
            _CurrentRecommendedLevelWarningCount++;

            GameSaveController.Get().SetInt(_RecommendedLevelWarningCountSaveKey, _CurrentRecommendedLevelWarningCount);
        }

        private void Initialize_RecommendedLevelWarningCount() {
            _CurrentRecommendedLevelWarningCount = GameSaveController.Get().GetInt(_RecommendedLevelWarningCountSaveKey, 0);
        }

        /// <summary>
        /// Is the mission with given missionID visible to the player, that means whether player has completed the mission or it is unlocked and player has manually opened it
        /// </summary>
        public bool IsMissionOpened(MissionConfiguration mission) {
            // A completed mission counts as opened even while locked. A manual open counts only
            // while the mission is unlocked.
            return mission.GetPlayerStarResult() > 0 || (!mission.IsLocked && _UnlockedOpenedMissions.Contains(mission.MissionID));
        }

        /// <summary>
        /// Is the mission with given missionID available to be played by the user? This means mission is available and yet didn't gained a single star.
        /// </summary>
        public bool CanBeMissionOpened(MissionConfiguration mission) {
            return !IsMissionOpened(mission) && !mission.IsLocked;
        }

        /// <summary>
        /// Open mission for playing when mission with given missionID isn't locked, otherwise doesn't modify data.
        /// </summary>
        public void OpenMission(MissionConfiguration mission) {
            // A mission already opened or completed is skipped, so the callback fires at most once
            // per mission while its ID stays in the set.
            if (CanBeMissionOpened(mission)) {
                _UnlockedOpenedMissions.Add(mission.MissionID);
                if (_OnMissionUnlockedOpened != null) _OnMissionUnlockedOpened(mission);
            }
        }

        //=====================Private===================================

        private void OnMissionStarsUpdated_UnlockedOpenedMissions(MissionConfiguration mission) {
            // After its first star a mission counts as opened through its stars. Dropping its ID
            // keeps the set limited to unlocked but uncompleted missions.
            if (mission.GetPlayerStarResult() > 0 && _UnlockedOpenedMissions.Contains(mission.MissionID)) {
                _UnlockedOpenedMissions.Remove(mission.MissionID);
            }
        }

        private void Initialize_UnlockedOpenedMissions() {
            _UnlockedOpenedMissions.Load();
        }

        //===================Sub-datas=====================

        [System.Serializable]
        public class RewardPoolSplitConfiguration {
            [SerializeField]
            [JsonProperty]
            public float _FirstStar = 0.2f;
            [SerializeField]
            [JsonProperty]
            public float _SecondStar = 0.35f;
        }
    }
}
