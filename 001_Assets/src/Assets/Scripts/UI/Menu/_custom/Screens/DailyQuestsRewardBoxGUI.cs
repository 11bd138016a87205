/*
 * Shows one final reward of the daily quests and lets the player claim it. Initialize stores the
 * reward index and wires the button and the update event once, and RebuildGUI reads DailyQuests
 * state into the text, button and marker each time that event fires.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    /// <summary>
    /// One final-reward box of the daily quests screen: HC amount, claim button, claimed marker.
    /// </summary>
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class DailyQuestsRewardBoxGUI : MonoBehaviour
    {
        private const string TAG = "DailyQuestsRewardBoxGUI: ";

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        protected string _RewardTextComponentID = "reward_text";

        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        protected string _ClaimButtonComponentID = "claim_button";

        [SerializeField]
        [RequiredComponentID(typeof(RectTransform))]
        protected string _ClaimedMarkerComponentID = "claimed_marker";

        private DailyQuestsData.FinalRewardIndex _RewardIndex;
        private bool _Initialized = false;

        public void Initialize(DailyQuestsData.FinalRewardIndex rewardIndex)
        {
            _RewardIndex = rewardIndex;

            // Initialize may run again with another index; this guard keeps the click handler and
            // the update subscription from being added twice, while the index and the GUI still
            // refresh.
            if (!_Initialized)
            {
                _Initialized = true;
                this.BindButton(_ClaimButtonComponentID, OnClaimButtonClicked);
                DailyQuests.Get()._OnDailyQuestsUpdate += RebuildGUI;
            }

            RebuildGUI();
        }

        protected void OnDestroy()
        {
            // Unsubscribes only if Initialize subscribed and the DailyQuests instance still
            // exists.
            if (_Initialized && DailyQuests.Get() != null)
            {
                DailyQuests.Get()._OnDailyQuestsUpdate -= RebuildGUI;
            }
        }

        private void RebuildGUI()
        {
            DailyQuests dailyQuests = DailyQuests.Get();
            DailyQuestsData data = dailyQuests.GetDailyQuestsData();
            bool claimed = dailyQuests.ClaimedFinalReward(_RewardIndex);

            // Shows 0 while no quest data is loaded.
            NewRequiredComponentsWithID.GetRegisteredComponent<Text>(this, _RewardTextComponentID).text = (data != null ? data._FinalRewardHC : 0).ToString();
            // The button can be pressed only after every quest reward is claimed and this final
            // reward is not; once it is claimed the button locks and the marker shows.
            NewRequiredComponentsWithID.GetRegisteredComponent<Button>(this, _ClaimButtonComponentID).interactable = dailyQuests.ClaimedAllQuestRewards && !claimed;
            NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _ClaimedMarkerComponentID).gameObject.SetActive(claimed);
        }

        private void OnClaimButtonClicked()
        {
            DailyQuests.Get().ClaimFinalReward(_RewardIndex);
        }
    }
}
