/*
 * Holds the player's daily quest state as a JSON-serializable object: an array of quest records
 * with progress and rewards, plus a flag and a bit mask for the two final rewards. Only fields
 * marked JsonProperty are written, and loading fills an existing instance, so fields missing from
 * the JSON keep their initial values. The query methods derive progress and reward availability
 * from the quest array and the mask; callers change state by writing the public fields directly.
 */
using System;

using Newtonsoft.Json;

using UnityEngine;

namespace Our
{
    [JsonObject(MemberSerialization.OptIn)]
    [Serializable]
    public class DailyQuestsData
    {
        #region Types and Constants
        private const string TAG = "DailyQuestsData: ";

        /// <summary>
        /// A value type, so code that changes a quest taken from the array must write the changed
        /// copy back to its slot.
        /// </summary>
        [Serializable][JsonObject(MemberSerialization.OptIn)]
        public struct QuestData
        {
            public enum Type
            {
                Destroy,
                Heal,
                Construct,
                Upgrade,
                Multiplayer,
                Finish,
                Retrain,
                Speed,
                SpecialAbility
            }

            [SerializeField]
            [JsonProperty]
            public int _ID;
            [JsonProperty]
            [SerializeField]
            public bool _ClaimedReward;

            [JsonProperty]
            [SerializeField]
            public double _LastUpdateTimestamp;

            [JsonProperty]
            [SerializeField]
            public Type _Type;
            [JsonProperty]
            [LocalisedString]
            [SerializeField]
            public string _DescriptionLocKey;

            [SerializeField]
            [JsonProperty]
            public int _ActionCount;
            [SerializeField]
            [JsonProperty]
            public int _ActionCountTotal;

            [JsonProperty]
            [SerializeField]
            public SoftCurrencyType _RewardType;
            [JsonProperty]
            [SerializeField]
            public int _RewardValue;

            public SoftCurrency GetReward()
            {
                SoftCurrency toReturn = new SoftCurrency();
                toReturn[_RewardType] = _RewardValue;
                return toReturn;
            }

            /// <summary>
            /// Example: 3 of 5 actions is in progress and 5 of 5 is finished; a total of 0 is never
            /// in progress, so such a quest counts as finished at once.
            /// </summary>
            public bool IsInProgress()
            {
                return _ActionCount < _ActionCountTotal;
            }

            /// <summary>
            /// True once progress has reached the total and the reward has not been taken; claiming
            /// a quest reward is gated on this.
            /// </summary>
            public bool IsFinishedUnclaimedReward()
            {
                return !IsInProgress() && !_ClaimedReward;
            }

            #region IEquatable members
            public bool Equals(QuestData other)
            {
                return
                    _ID == other._ID
                    && _ClaimedReward == other._ClaimedReward
                    && _LastUpdateTimestamp == other._LastUpdateTimestamp
                    && _Type == other._Type
                    && _DescriptionLocKey == other._DescriptionLocKey
                    && _ActionCount == other._ActionCount
                    && _ActionCountTotal == other._ActionCountTotal
                    && _RewardType == other._RewardType
                    && _RewardValue == other._RewardValue;
            }

            public override bool Equals(object obj)
            {
                // Goes through a nullable so that a null or non-QuestData argument gives false
                // instead of throwing.
                QuestData? other = obj as QuestData?;
                return other != null && Equals((QuestData)other);
            }

            /// <summary>
            /// Hashes only the ID, which stays consistent with Equals because equal quests share an
            /// ID; quests that differ only in progress share a hash.
            /// </summary>
            public override int GetHashCode()
            {
                return _ID.GetHashCode();
            }

            public static bool operator ==(QuestData lhs, QuestData rhs)
            {
                // Equality operator
                return lhs.Equals(rhs);
            }

            public static bool operator !=(QuestData lhs, QuestData rhs)
            {
                // Inequality operator
                return !lhs.Equals(rhs);
            }
            #endregion
        }

        public enum FinalRewardIndex
        {
            First,
            Second
        }

        /// <summary>
        /// Bit 0 for First and bit 1 for Second, giving 3.
        /// </summary>
        public const short _AllFinalRewardsMask = (short)(1 << (int)FinalRewardIndex.First | 1 << (int)FinalRewardIndex.Second);
        #endregion

        #region Member Variables
        [SerializeField][JsonProperty]
        public QuestData[] _Quests = new QuestData[0];
        [JsonProperty][SerializeField]
        public bool _IsDoubleFinalRewardEnabled = false;
        [SerializeField][JsonProperty]
        public double _NextQuestsTimestamp = 0.0;
        /// <summary>
        /// Starts with every final reward marked claimed, so a new instance, or loaded JSON without
        /// this field, offers no final reward until bits are cleared.
        /// </summary>
        [SerializeField][JsonProperty][EnumMask(typeof(FinalRewardIndex))]
        public short _ClaimedFinalRewardsMask = _AllFinalRewardsMask;
        [SerializeField][JsonProperty]
        public int _FinalRewardHC = 0;
        #endregion

        #region Public Members
        /// <summary>
        /// Returns null instead of throwing when serialization fails.
        /// </summary>
        public string ToJson()
        {
            try
            {
                return JsonConvert.SerializeObject(this, Formatting.Indented);
            }
            catch (Exception e)
            {
                Debug.LogError(TAG + "Failed to serialize Daily Quests Data;\n {0}".Format_(e));
                return null;
            }
        }

        public bool FromJson(string jsonData)
        {
            try
            {
                // Replace makes the serializer build new member objects such as the quest array
                // instead of reusing the ones already held.
                JsonSerializerSettings serializerSettings = new JsonSerializerSettings
                {
                    ObjectCreationHandling = ObjectCreationHandling.Replace
                };
                // Fills this instance in place; if it throws partway, some fields may already have
                // been overwritten.
                JsonConvert.PopulateObject(jsonData, this, serializerSettings);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(TAG + "Failed to deserialize Daily Quests Data;\n {0}".Format_(e));
                return false;
            }
        }

        public static DailyQuestsData CreateFromJson(string jsonData)
        {
            DailyQuestsData instance = new DailyQuestsData();
            // A parse failure discards the partly filled instance and yields null.
            if(!instance.FromJson(jsonData))
            {
                instance = null;
            }
            return instance;
        }

        public DailyQuestsData Clone()
        {
            // Deep copy by a JSON round trip; only JsonProperty fields carry over, and the result
            // is null when deserialization fails.
            return CreateFromJson(ToJson());
        }

        public bool FinishedAllQuests()
        {
            bool finishedAllQuests = true;
            // Stops at the first quest still in progress; an empty array counts as all finished.
            for(int i = 0; finishedAllQuests && i < _Quests.Length; ++i)
            {
                finishedAllQuests = !_Quests[i].IsInProgress();
            }

            return finishedAllQuests;
        }

        public bool ClaimedAllQuestRewards()
        {
            bool claimedAllQuestRewards = true;
            // Stops at the first unclaimed quest; an empty array returns true.
            for (int i = 0; claimedAllQuestRewards && i < _Quests.Length; ++i)
            {
                claimedAllQuestRewards = _Quests[i]._ClaimedReward;
            }

            return claimedAllQuestRewards;
        }

        public bool ClaimedFinalReward(FinalRewardIndex finalRewardIndex)
        {
            // Example: a mask of 1 means First is claimed and Second is not.
            return (_ClaimedFinalRewardsMask & (1 << (int)finalRewardIndex)) != 0;
        }

        public bool CanClaimFinalReward(FinalRewardIndex finalRewardIndex)
        {
            // An index outside the two cases falls through and stays false.
            bool canClaimReward = false;
            switch (finalRewardIndex)
            {
                case FinalRewardIndex.First:
                    canClaimReward = !ClaimedFinalReward(finalRewardIndex);
                    break;
                case FinalRewardIndex.Second:
                    // The second final reward also needs the double reward flag; neither case
                    // looks at quest progress.
                    canClaimReward = !ClaimedFinalReward(finalRewardIndex) && _IsDoubleFinalRewardEnabled;
                    break;
            }

            return canClaimReward;
        }

        public int CalculateAvialableQuestRewards()
        {
            int questsAvialableForRewards = 0;

            // A null quest array counts as no available rewards.
            if(_Quests != null)
            {
                for (int i = 0; i < _Quests.Length; ++i)
                {
                    // Counts the quests that IsFinishedUnclaimedReward would accept.
                    if (!_Quests[i].IsInProgress() && !_Quests[i]._ClaimedReward)
                    {
                        ++questsAvialableForRewards;
                    }
                }
            }

            return questsAvialableForRewards;
        }
        #endregion
    }
}
