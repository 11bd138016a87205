/*
 * Daily quest handler that keeps the data in per-user cloud storage under a single key. Initialize
 * starts an asynchronous read, and until its callback succeeds the data stays null, so the base
 * class actions change nothing. After each claim or double reward change it logs a gameplay event
 * and uploads the whole object as JSON.
 */
using UnityEngine;

namespace Our
{
    public class DailyQuestsServerDataHander : DailyQuestsDataHandlerBase
    {
        private const string TAG = "DailyQuestsServerDataHander: ";
        private const string _UserDataKey = "DailyQuests";

        private DailyQuestsData _DailyQuestsData;

        public override DailyQuestsData DailyQuestsData
        {
            get
            {
                return _DailyQuestsData;
            }
        }

        public override void Initialize()
        {
            CloudDataRequest.GetUserData(_UserDataKey, OnGetUserData);
        }

        public override void Deinitialize()
        {

        }

        protected override void ClaimQuestRewardImpl(int questID)
        {
            GameplayEventLogger.Get().SendClaimDailyQuestReward(questID);
            StoreData();
        }
        protected override void ClaimFinalRewardImpl(DailyQuestsData.FinalRewardIndex finalRewardIndex)
        {
            GameplayEventLogger.Get().SendClaimFinalQuestReward(finalRewardIndex);
            StoreData();
        }

        protected override void EnableDoubleFinalRewardImpl()
        {
            GameplayEventLogger.Get().SendEnabledDailyQuestsDoubleFinalReward();
            StoreData();
        }

        private void StoreData()
        {
            // Nothing is uploaded before a successful load.
            if (_DailyQuestsData != null)
            {
                CloudDataRequest.SetUserData(_UserDataKey, _DailyQuestsData.ToJson(), OnSetUserData);
            }
        }

        private void OnGetUserData(DalviVex.GCRetCode code, string key, string data)
        {
            if (code != DalviVex.GCRetCode.Ok)
            {
                // The data stays null and listeners are not notified on a failed read.
                Debug.LogWarning(TAG + "No daily quests loaded: " + code);
                return;
            }

            // A parse failure leaves the data null, and listeners are still notified with that
            // null.
            _DailyQuestsData = DailyQuestsData.CreateFromJson(data);

            if (_OnDailyQuestsUpdate != null)
            {
                _OnDailyQuestsUpdate(_DailyQuestsData);
            }
        }

        private void OnSetUserData(string key, DalviVex.GCRetCode code)
        {
            if (code != DalviVex.GCRetCode.Ok)
            {
                // Failure is only logged; the local data keeps the change and no retry is made
                // here.
                Debug.LogWarning(TAG + "Daily quests not stored: " + code);
            }
        }
    }
}
