/*
 * Button that opens the daily quests screen and shows a badge with the number of rewards ready to
 * collect. Awake resolves the button, the count text and the badge object by ID, then hooks the
 * click. Start subscribes to DailyQuests updates and draws once; OnDestroy removes that
 * subscription. Each rebuild shows the button only while quest data is available and rewrites the
 * badge only when the reward count changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class OpenDailyQuestsScreenButton : MonoBehaviour
    {
        private const string TAG = "OpenDailyQuestsScreenButton: ";

        private Button _OpenDailyQuestsScreenButton;
        [SerializeField]
        [RequiredComponentIDAttribute(typeof(Button), true)]
        private string _OpenDailyQuestsScreenButtonComponentID = "open_daily_quests_screen_button";

        private Text _AvailableRewardsCountText;
        [RequiredComponentIDAttribute(typeof(Text), true)]
        [SerializeField]
        private string _AvailableRewardsCountTextComponentID = "available_rewards_count_text";

        private Transform _EnableOnAvailableRewards;
        [RequiredComponentIDAttribute(typeof(Transform), true)]
        [SerializeField]
        private string _EnableOnAvailableRewardsComponentID = "enable_on_available_rewards";

        private NewRequiredComponentsWithID _NewComponentsWithID;
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();

                return _NewComponentsWithID;
            }
        }

        private void UpdateComponentsWithID()
        {
            // None of these lookups is null-checked later, so all three IDs must resolve to
            // components.
            _OpenDailyQuestsScreenButton = NewComponentsWithID.GetRegisteredComponent<Button>(_OpenDailyQuestsScreenButtonComponentID);
            _AvailableRewardsCountText = NewComponentsWithID.GetRegisteredComponent<Text>(_AvailableRewardsCountTextComponentID);
            _EnableOnAvailableRewards = NewComponentsWithID.GetRegisteredComponent<Transform>(_EnableOnAvailableRewardsComponentID);
        }

        protected void Awake()
        {
            UpdateComponentsWithID();

            _OpenDailyQuestsScreenButton.onClick.AddListener(OnOpenDailyQuestsScreenButtonClicked);
        }

        protected void Start()
        {
            // Subscribed in Start and removed in OnDestroy, so each subscription has a matching
            // removal.
            DailyQuests.Get()._OnDailyQuestsUpdate += OnDailyQuestsUpdate;

            RebuildGUI();
        }

        protected void OnDestroy()
        {
            DailyQuests.Get()._OnDailyQuestsUpdate -= OnDailyQuestsUpdate;
        }

        private void RebuildGUI()
        {
            // Button visibility is recalculated on every rebuild, apart from the change check
            // below.
            _OpenDailyQuestsScreenButton.gameObject.SetActive(DailyQuests.Get().IsDailyQuestDataAvailable());

            int availableRewardsCount = DailyQuests.Get().AvailableRewardsCount;
            // Skips label and badge writes when the count matches the last drawn value.
            if (_LastAvailableRewardsCount != availableRewardsCount)
            {
                _AvailableRewardsCountText.text = availableRewardsCount.ToString();
                // The badge object is active only for a non-zero reward count.
                _EnableOnAvailableRewards.gameObject.SetActive(availableRewardsCount != 0);

                _LastAvailableRewardsCount = availableRewardsCount;
            }
        }

        /// <summary>
        /// Starts at int.MinValue so the first rebuild writes the text and badge for any count
        /// other than that value.
        /// </summary>
        private int _LastAvailableRewardsCount = int.MinValue;

        private void OnOpenDailyQuestsScreenButtonClicked()
        {
            // Prevents a second open request while the screen is already open or opening.
            if (!DailyQuestsScreen.Get().IsOpenedOrOpening)
                DailyQuestsScreen.Get().OpenScreen();
        }

        private void OnDailyQuestsUpdate()
        {
            RebuildGUI();
        }
    }
}
