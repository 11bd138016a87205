/*
 * Defines the shared flow for changing daily quest state: each public action edits the in-memory
 * DailyQuestsData, then calls a subclass hook, then raises _OnDailyQuestsUpdate with the data.
 * Subclasses decide where the data comes from and what follows each change, such as storing it.
 * The hook and the callback run even when nothing changed, for example when the quest was not
 * found or was already claimed.
 */
using System;

using UnityEngine;

namespace Our
{
    public abstract class DailyQuestsDataHandlerBase
    {
        private const string TAG = "DailyQuestsDataHandlerBase: ";

        /// <summary>
        /// May be null; it is invoked with whatever DailyQuestsData currently holds, which can
        /// itself be null.
        /// </summary>
        public Action<DailyQuestsData> _OnDailyQuestsUpdate;

        public abstract DailyQuestsData DailyQuestsData{ get; }

        public abstract void Initialize();
        public abstract void Deinitialize();

        protected abstract void ClaimQuestRewardImpl(int questID);
        protected abstract void ClaimFinalRewardImpl(DailyQuestsData.FinalRewardIndex finalRewardIndex);
        protected abstract void EnableDoubleFinalRewardImpl();

        public SoftCurrency ClaimQuestReward(int questID)
        {
            SoftCurrency rewardValue = SoftCurrency._Zero;
            if (DailyQuestsData != null && DailyQuestsData._Quests != null)
            {
                // The reward is granted only when a quest with this ID is found and is finished
                // but unclaimed.
                int index = DailyQuestsData._Quests.FindIndex(qd => qd._ID == questID);
                if(index.IsValidIndex())
                {
                    // A struct copy, so the changes are written back into the array below; without
                    // that step they would be lost.
                    DailyQuestsData.QuestData quest = DailyQuestsData._Quests[index];
                    if(quest.IsFinishedUnclaimedReward())
                    {
                        rewardValue = quest.GetReward();
                        quest._ClaimedReward = true;
                        quest._LastUpdateTimestamp = GameDataTimer.GetServerTimestamp();
                        DailyQuestsData._Quests[index] = quest;

                        // The method returns whatever AddSoftCurrency gives back, not the value
                        // read from the quest.
                        rewardValue = GameData.Get().PlayerDataHandler.AddSoftCurrency(rewardValue);
                    }
                }
            }

            ClaimQuestRewardImpl(questID);

            if (_OnDailyQuestsUpdate != null)
            {
                _OnDailyQuestsUpdate(DailyQuestsData);
            }

            return rewardValue;
        }

        public int ClaimFinalReward(DailyQuestsData.FinalRewardIndex finalRewardIndex)
        {
            int finalRewardValue = 0;
            if (DailyQuestsData != null && DailyQuestsData.CanClaimFinalReward(finalRewardIndex))
            {
                // Both final rewards pay the same _FinalRewardHC amount.
                finalRewardValue = DailyQuestsData._FinalRewardHC;
                // Sets the bit for this index, so Second turns a mask of 1 into 3 and a repeat
                // claim then fails CanClaimFinalReward.
                DailyQuestsData._ClaimedFinalRewardsMask |= (short)(1 << (int)finalRewardIndex);

                GameData.Get().PlayerDataHandler.AddHardCurrency(finalRewardValue);
            }

            ClaimFinalRewardImpl(finalRewardIndex);

            if (_OnDailyQuestsUpdate != null)
            {
                _OnDailyQuestsUpdate(DailyQuestsData);
            }

            return finalRewardValue;
        }

        public void EnableDoubleFinalReward()
        {
            if(DailyQuestsData != null)
            {
                DailyQuestsData._IsDoubleFinalRewardEnabled = true;
            }

            EnableDoubleFinalRewardImpl();

            if (_OnDailyQuestsUpdate != null)
            {
                _OnDailyQuestsUpdate(DailyQuestsData);
            }
        }
    }
}
