using UnityEngine;

namespace Our
{
    public class DailyQuestsServerDataHander : DailyQuestsDataHandlerBase
    {
        private const string TAG = "DailyQuestsServerDataHander: ";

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

        }

        public override void Deinitialize()
        {

        }

        protected override void ClaimQuestRewardImpl(int questID)
        {
            GameplayEventLogger.Get().SendClaimDailyQuestReward(questID);
        }
        protected override void ClaimFinalRewardImpl(DailyQuestsData.FinalRewardIndex finalRewardIndex)
        {
            GameplayEventLogger.Get().SendClaimFinalQuestReward(finalRewardIndex);
        }

        protected override void EnableDoubleFinalRewardImpl()
        {
            GameplayEventLogger.Get().SendEnabledDailyQuestsDoubleFinalReward();
        }
    }
}
