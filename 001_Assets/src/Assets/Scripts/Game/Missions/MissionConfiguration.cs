using Newtonsoft.Json;
using Our.TableEditor;
using UnityEngine;
using UnityEngine.Serialization;

namespace Our {
    /// <summary>
    /// Mission configuration. Stores data about mission, it's scene, reward type, recommended level, etc.
    /// </summary>
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    [TableEditorRowLevelData]
    public class MissionConfiguration {
        private const string TAG = "MissionConfiguration: ";

        /// <summary>
        /// Star counts from CalcStarCountForTime range from 1 to this value.
        /// </summary>
        public const int _MaxStars = 3;

        /// <summary>
        /// Save key (formatable) with idx reference for player's best result on this mission.
        /// {0}-&gt;MissionID|
        /// </summary>
        private const string _PlayerStarResultSaveKeyBase = "missions/{0}/player_best_result";

        /// <summary>
        /// Reference in language dictionary for mission name.
        /// </summary>
        [JsonIgnore]
        [SerializeField]
        private LocalisedString _MissionName = new LocalisedString();
        /// <summary>
        /// Reference in language dictionary for mission description.
        /// </summary>
        [JsonIgnore]
        [SerializeField]
        private LocalisedString _MissionDescription = new LocalisedString();

        /// <summary>
        /// Unique mission identifier.
        /// </summary>
        [JsonProperty]
        [SerializeField]
        private string _MissionID = string.Empty;

        /// <summary>
        /// Reference to the scene (by name, without extension) that is rendered when playing this mission.
        /// </summary>
        [JsonProperty]
        [SerializeField]
        private string _SceneName = string.Empty;

        /// <summary>
        /// The time (in seconds) for completing this mission to gain 2nd star.<para/>
        /// (TIP: Find out how much time it took you to complete this mission in NON debug mode. Set this amount and go for 3rd star!)
        /// </summary>
        [JsonProperty]
        [SerializeField]
        [TimeAttribute(TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Minutes)]
        [Tooltip("Time in which mission must be finished for first objective (second star). [s]")]
        private int _TimeForFirstObjective = 70;
        /// <summary>
        /// The time (in seconds) for completing this mission to gain 3rd star.<para/>
        /// (TIP: Find out how much time it took you to complete this mission in NON debug mode. Set this amount and go for 3rd star!)
        /// </summary>
        [JsonProperty]
        [SerializeField]
        [TimeAttribute(TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Minutes)]
        [Tooltip("Time in which mission must be finished for second objective (third star). [s]")]
        private int _TimeForSecondObjective = 30;

        /// <summary>
        /// Health of the objective (in % of max health), that player has to not loose or loose at least N % of it to gain 1std star.
        /// </summary>
        [JsonProperty]
        [SerializeField]
        private float _ObjectiveHealth = 100.0f; // 0.0f stands for max health loose, 100.f stands for not loosing health at all

        /// <summary>
        /// Mission reward (what player gains when success).
        /// </summary>
        [JsonProperty]
        [SerializeField]
        [ExpandColumn]
        private RewardData _RewardPool = new RewardData();

        /// <summary>
        /// Should player be allways gained all missions objectives?
        /// </summary>
        [JsonProperty]
        [SerializeField]
        private bool _AllwaysGainAllObjectives = false;

        /// <summary>
        /// Recommended level of player to be able to reasonably complete this mission.
        /// </summary>
        [JsonProperty]
        [SerializeField]
        private int _RecommendedPlayerLevel = 0;

        // For TableEditor
        public LocalisedString MissionName { get { return _MissionName; } }
        public LocalisedString MissionDescription { get { return _MissionDescription; } }
        public string MissionID { get { return _MissionID; } }
        public string SceneName { get { return _SceneName; } }
        public int TimeForFirstObjective { get { return _TimeForFirstObjective; } }
        public int TimeForSecondObjective { get { return _TimeForSecondObjective; } }
        public bool AllwaysGainAllObjectives { get { return _AllwaysGainAllObjectives; } }
        public float ObjectiveHealth { get { return _ObjectiveHealth; } }
        public RewardData RewardPool { get { return _RewardPool; } }
        public int RecommendedPlayerLevel { get { return _RecommendedPlayerLevel; } }

        /// <summary>
        /// Is this mission locked - can be played by the user?
        /// Is updated by mission database every time some mission is completed.
        /// </summary>
        public bool IsLocked { get; private set; }

        /// <summary>
        /// Calculates star count (possible values are 1, 2 and 3) for given time.
        /// </summary>
        public static int CalcStarCountForTime(float seconds, int timeForFirstObjective, int timeForSecondObjective) { return CalcStarCountForTime(Mathf.RoundToInt(seconds), timeForFirstObjective, timeForSecondObjective); }

        /// <summary>
        /// Calculates star count (possible values are 1, 2 and 3) for given time.
        /// </summary>
        protected static int CalcStarCountForTime(int seconds, int timeForFirstObjective, int timeForSecondObjective) {
            // One star is always given, plus one for each threshold met, inclusive. With
            // thresholds 70 and 30: 25 s gives 3, 50 s gives 2, 80 s gives 1. Float times arrive
            // rounded to whole seconds.
            return 1 
                + (seconds <= timeForFirstObjective ? 1 : 0)
                + (seconds <= timeForSecondObjective ? 1 : 0);
        }
        /// <summary>
        /// Calculates the value of how much time is left before player will loose next star based on currently elapsed time.<para/>
        /// NaN is return, when there is already 1 star.
        /// </summary>
        public static float CalcTimeToLoseNextStar(float currentTimeSeconds, int timeForFirstObjective, int timeForSecondObjective) {
            // Checks the tighter threshold first, which assumes timeForSecondObjective <=
            // timeForFirstObjective. With 70/30: 20 s returns 10, 50 s returns 20, 80 s returns
            // NaN, and every comparison with NaN is false.
            if (currentTimeSeconds <= timeForSecondObjective) // It is less than 3rd star...
            {
                return timeForSecondObjective - currentTimeSeconds; // This amount of time is left before player will downgrade to 2 star.
            }
            else if (currentTimeSeconds <= timeForFirstObjective) {
                return timeForFirstObjective - currentTimeSeconds; // This amount of time is left before player will downgrade to 1 star.
            }
            else {
                return float.NaN; // No star can be gained by player.
            }
        }

        /// <summary>
        /// Calculates reward for gaining given number of stars.
        /// </summary>
        public RewardData CalculateRewardForStars(int numStars) {
            RewardData reward = new RewardData();

            // Zero or negative star counts give nothing.
            if (numStars < 1) {
                reward._Coins = 0;
                reward._Resources = 0;
            }
            else if (numStars < 3) // If number of new stars is greather then 0 but less then 3, we are possibly giving partial reward, otherwise give full reward.
            {
                MissionDatabaseHandler missionDatabaseHandler = GameData.Get().MissionDatabaseHandler;
                // Partial rewards are floored. With a pool of 1000 coins and coefficients 0.3 and
                // 0.3, one star gives 300 and two stars give 600.
                float rewardCoef = missionDatabaseHandler._RewardPoolSplitConfiguration._FirstStar;
                if (numStars == 2) rewardCoef += missionDatabaseHandler._RewardPoolSplitConfiguration._SecondStar; // If 2 stars are achieved we have both first and second star coefs included. (Yeah, I know this is hard-coded. I've tried to generalize it, but every idea is leading to lot worse solution.)

                reward._Coins = Mathf.FloorToInt(RewardPool._Coins * rewardCoef);
                reward._Resources = Mathf.FloorToInt(RewardPool._Resources * rewardCoef);
            }
            else // 3
            {
                // Three or more stars give the full pool unscaled, so the last star also collects
                // what flooring dropped earlier.
                reward._Coins = RewardPool._Coins;
                reward._Resources = RewardPool._Resources;
            }

            return reward;
        }

        /// <summary>
        /// Calculates new-previous reward difference recieved when new number of stars is achieved, instead of previous amount.<para/>
        /// If previousStarsCount is geather or same as newStarsCount, result 0 reward will be retuned.
        /// </summary>
        public RewardData CalculateRewardForStarsDifference(int previousStarsCount, int newStarsCount) {
            RewardData reward = new RewardData();

            // A new count at or below the previous one gives zero, never a negative amount.
            // Example: going from 1 to 3 stars with the pool above gives 1000 - 300 = 700.
            if (newStarsCount > previousStarsCount) {
                RewardData rewardOld = CalculateRewardForStars(previousStarsCount);
                RewardData rewardNew = CalculateRewardForStars(newStarsCount);

                reward._Coins = rewardNew._Coins - rewardOld._Coins;
                reward._Resources = rewardNew._Resources - rewardOld._Resources;
            }
            else {
                reward._Coins = 0;
                reward._Resources = 0;
            }

            return reward;
        }

        /// <summary>
        /// Calculates reward for stars that are yet to gained if given number of stars are currently gained.
        /// </summary>
        public RewardData CalculateRemainingRewardForStars(int currentNumStars) { return CalculateRewardForStarsDifference(currentNumStars, _MaxStars); }

        /// <summary>
        /// Calculates reward for gaining given (using current star count as previous) star count.
        /// </summary>
        public RewardData CalculateRewardForNewStarsCount(int newStarsCount)
        {
            // Reads the stored best result, so call this before SetPlayerStarResult; afterwards
            // the difference is zero.
            return CalculateRewardForStarsDifference(GetPlayerStarResult(), newStarsCount);
        }

        /// <summary>
        /// Gets the total number of stars user gained while completing this mission.
        /// </summary>
        public int GetPlayerStarResult() {
            // With no saved value the count is 0, so an unplayed mission counts as having no
            // stars.
            return GameSaveController.Get().GetInt(GetPlayerStarResultSaveKey(), 0);
        }
        /// <summary>
        /// Sets the total number of stars user gained while completing this mission. Only greater results can be set.
        /// </summary>
        public void SetPlayerStarResult(int numStars)
        {
            // Keeps the maximum, so a worse result never overwrites. The count is stored first so
            // the lock update and the notification see it.
            GameSaveController.Get().SetInt(GetPlayerStarResultSaveKey(), Mathf.Max(numStars, GetPlayerStarResult()));
            GameData.Get().MissionDatabaseHandler.UpdateMissionLocks(); // After star count is updated, it can influence which missions are locked/unlocked.
            GameData.Get().MissionDatabaseHandler.OnMissionStarsUpdated(this);
        }

        public void SetLocked(bool locked) { IsLocked = locked; }

        public string GetPlayerStarResultSaveKey() {
            // The saved result is keyed by MissionID, so renaming an ID loses the stars saved
            // under the old one.
            return _PlayerStarResultSaveKeyBase.Format_(MissionID);
        }

        /// <summary>
        /// Calculates star count (possible values are 1, 2 and 3) for given time.
        /// </summary>
        public int CalcStarCountForTime(float seconds)
        {
            if (AllwaysGainAllObjectives)
            {
                // Time is ignored entirely here.
                return _MaxStars; // Always _MaxStars (3), because player is gained all objectives.
            }

            return CalcStarCountForTime(seconds, _TimeForFirstObjective, _TimeForSecondObjective);
        }
        /// <summary>
        /// Calculates the value of how much time is left before player will loose next star based on currently elapsed time.<para/>
        /// NaN is return, when there is already 1 star.
        /// </summary>
        public float CalcTimeToLoseNextStar(float currentTimeSeconds) { return CalcTimeToLoseNextStar(currentTimeSeconds, _TimeForFirstObjective, _TimeForSecondObjective); }


        public bool IsOpened() { return GameData.Get().MissionDatabaseHandler.IsMissionOpened(this); }
        public bool CanBeOpened() { return GameData.Get().MissionDatabaseHandler.CanBeMissionOpened(this); }
        /// <summary>
        /// Open mission for playing (IF locked).
        /// </summary>
        public void Open() { GameData.Get().MissionDatabaseHandler.OpenMission(this); }

        // +================================Sub-datas===============================+

        /// <summary>
        /// Reward recieving after completing mission with some accuracy.
        /// </summary>
        [System.Serializable]
        [JsonObject(MemberSerialization.OptIn)]
        public class RewardData {
            /// <summary>
            /// Soft currency, reward for completing this mission.
            /// </summary>
            [JsonProperty]
            [FormerlySerializedAs("_SoftCurrency")]
            [SerializeField]
            public int _Coins;

            /// <summary>
            /// Hard currency, reward for completing this mission.
            /// </summary>
            [JsonProperty]
            [SerializeField]
            public int _Resources;

            //========================Operations========================

            public static RewardData operator *(RewardData reward, float c) {
                RewardData rews_new = new RewardData();
                // Rounds to the nearest integer, unlike the flooring in CalculateRewardForStars.
                // For example, 9 × 0.3 = 2.7 becomes 3 here but 2 there.
                rews_new._Coins = Mathf.RoundToInt(reward._Coins * c);
                rews_new._Resources = Mathf.RoundToInt(reward._Resources * c);
                return rews_new;
            }

            /// <summary>
            /// Calculate applicable sum for all values in this object converted to values in one currency.
            /// </summary>
            public int CalcSum() { return _Coins + _Resources; }
        }
    }
}
