/*
 * Drives the daily quests screen as a single registered instance. It shows the time left until
 * quests reset, sets animator states from quest progress and offers a double-final-reward button.
 * Awake resolves components, wires the buttons and clones the reward box so that two final rewards
 * are shown. While visible, the screen listens to DailyQuests updates and rebuilds its animator
 * flags and button state; when hidden, it unsubscribes and clears those flags. Update runs every
 * frame to refresh the countdown text.
 */
using Quanolix.Utility;

namespace Our.UI
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;    
    using UnityEngine.UI;

    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class DailyQuestsScreen : BaseUnityUIScreen, IRestrictiveScreen
    {
        private const string TAG = "DailyQuestsScreen: ";

        /// <summary>
        /// Set by the first instance to wake; until then Get returns null and GetQuestTypeIcon
        /// fails.
        /// </summary>
        private static DailyQuestsScreen _Instance;



        [SerializeField]
        [RequiredComponentID(typeof(Button), true)]
        protected string _CloseButtonComponentID = "close_button";

        [RequiredComponentID(typeof(Animator), true)]
        [SerializeField]
        protected string _AnimatorComponentID = "animator";

        [RequiredComponentID(typeof(Button), true)]
        [SerializeField]
        protected string _DoubleRewardButtonComponentID = "double_reward_button";

        [RequiredComponentID(typeof(DailyQuestsRewardBoxGUI), true)]
        [SerializeField]
        protected string _RewardBoxComponentID = "reward_box";

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _RemainingTimeToResetTextComponentID = "remaining_time_to_reset";

        [SerializeField]
        private TimeFormatter _RemainingTimeFormatter = new TimeFormatter();
        [SerializeField]
        private AnimatorController _AnimatorController = new AnimatorController();
        [SerializeField]
        [EnumBasedArray(typeof(DailyQuestsData.QuestData.Type))]
        private SpriteArrayWrapper _QuestTypeIcons = new SpriteArrayWrapper();

        List<Button> _CloseButtons;
        Animator _Animator;
        Button _DoubleRewardButton;
        DailyQuestsRewardBoxGUI _RewardBox;
        List<Text> _RemainingTimeToResetTexts;
        NewRequiredComponentsWithID _NewComponentsWithID;

        /// <summary>
        /// Last string written to the texts; it starts empty, so the first non-empty formatted
        /// value gets written.
        /// </summary>
        private string _RemainingTimeString = string.Empty;





        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();

                return _NewComponentsWithID;
            }
        }



        void UpdateComponentsWithID()
        {
            // Several buttons and texts may share one ID, which is why these lookups return lists.
            _CloseButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_CloseButtonComponentID);
            _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
            _DoubleRewardButton = NewComponentsWithID.GetRegisteredComponent<Button>(_DoubleRewardButtonComponentID);
            _RewardBox = NewComponentsWithID.GetRegisteredComponent<DailyQuestsRewardBoxGUI>(_RewardBoxComponentID);
            _RemainingTimeToResetTexts = NewComponentsWithID.GetRegisteredComponents<Text>(_RemainingTimeToResetTextComponentID);
        }



        public static DailyQuestsScreen Get()
        {
            return _Instance;
        }

        public static Sprite GetQuestTypeIcon(DailyQuestsData.QuestData.Type questType)
        {
            // Casts the enum to an index, so the array order has to match the enum's values.
            return Get()._QuestTypeIcons[(int)questType];
        }



        protected override void Awake()
        {
            // A second instance logs an error and returns before base.Awake, so it gets no
            // component lookup, listeners or reward boxes.
            if (_Instance == null)
                _Instance = this;
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }


            // The lookup comes first because every step below uses the resolved components.
            UpdateComponentsWithID();

            base.Awake();


            _CloseButtons.ForEach((Button b) =>
                {
                    b.onClick.AddListener(OnCloseButtonClicked);
                }
            );


            _AnimatorController.Initialize(_Animator);


            _DoubleRewardButton.onClick.AddListener(OnDoubleRewardButtonClicked);


            InitializeRewardBoxes();
        }



        protected void Update()
        {
            // Calculate remaining time.

            float remainingTimeToReset;

            // Example: a next-quests timestamp of 1000 and a server time of 400 give 600 seconds;
            // a timestamp already in the past clamps to 0.
            if (DailyQuests.Get().IsDailyQuestDataAvailable())
            {
                double nextQuestsTimestamp = DailyQuests.Get().GetDailyQuestsData()._NextQuestsTimestamp;
                double serverTimestamp = GameDataTimer.GetServerTimestamp();

                remainingTimeToReset = Mathf.Max(0.0f, (float)(nextQuestsTimestamp - serverTimestamp));
            }
            else
                remainingTimeToReset = 86400.0f;

            string remainingTimeString = _RemainingTimeFormatter.Format(remainingTimeToReset);


            // Update GUI.

            if (remainingTimeString != _RemainingTimeString)
            {
                _RemainingTimeString = remainingTimeString;

                for (int i = 0; i < _RemainingTimeToResetTexts.Count; ++i)
                {
                    Text remainingTimeGOT = _RemainingTimeToResetTexts[i];

                    // Disabled texts are skipped and keep the older string until the next change
                    // after they are enabled.
                    if (remainingTimeGOT.enabled)
                        remainingTimeGOT.text = _RemainingTimeString;
                }
            }
        }



        protected override void OnBecameVisible()
        {
            base.OnBecameVisible();


            // Rebuilds happen only while the screen is shown; the matching removal is in
            // OnBecameInvisible.
            DailyQuests.Get()._OnDailyQuestsUpdate += OnDailyQuestsUpdate;

            RebuildGUI();
        }

        protected override void OnBecameInvisible()
        {
            base.OnBecameInvisible();


            DailyQuests.Get()._OnDailyQuestsUpdate -= OnDailyQuestsUpdate;

            // Hiding sets all four animator flags to false, but this step is skipped during app
            // shutdown.
            if (!App.IsShuttingDown)
                UpdateAnimator(false);
        }



        void InitializeRewardBoxes()
        {
            // The clone goes directly after the original; for example, an original at sibling
            // index 2 puts the clone at 3. SetParent with false keeps the clone's local layout
            // values.
            int toSiblingIndex = _RewardBox.transform.GetSiblingIndex() + 1;
            GameObject newRewardBox = OurPrefabUtils.Instatiate(_RewardBox.gameObject) as GameObject;
            newRewardBox.transform.SetParent(_RewardBox.transform.parent, false);
            newRewardBox.transform.SetSiblingIndex(toSiblingIndex);

            DailyQuestsRewardBoxGUI rewardBox = _RewardBox;
            DailyQuestsRewardBoxGUI newRewardBoxGUI = newRewardBox.GetOrAddComponent<DailyQuestsRewardBoxGUI>();

            // The original box shows the first final reward and the clone shows the second.
            rewardBox.Initialize(DailyQuestsData.FinalRewardIndex.First);
            newRewardBoxGUI.Initialize(DailyQuestsData.FinalRewardIndex.Second);
        }

        private void RebuildGUI()
        {
            UpdateAnimator(true);


            // The Button component is enabled only when DailyQuests allows doubling, and a
            // disabled Button takes no clicks.
            _DoubleRewardButton.enabled = DailyQuests.Get().CanEnableDoubleFinalReward();
        }

        void UpdateAnimator(bool enable)
        {
            DailyQuests dailyQuests = DailyQuests.Get();

            // With enable true, the flags are: in progress until all quest rewards are claimed,
            // finished once they are but final rewards remain, and claimed once all final rewards
            // are. The double-rewards flag follows DoubleFinalRewardEnabled on its own. With
            // enable false, all four flags are false.
            _AnimatorController._IsInProgress.SetValue(enable && !dailyQuests.ClaimedAllQuestRewards);
            _AnimatorController._IsFinished.SetValue(enable && dailyQuests.ClaimedAllQuestRewards && !dailyQuests.ClaimedAllFinalRewards);
            _AnimatorController._ClaimedRewards.SetValue(enable && dailyQuests.ClaimedAllFinalRewards);
            _AnimatorController._EnabledDoubleRewards.SetValue(enable && dailyQuests.DoubleFinalRewardEnabled);
        }



        private void OnDailyQuestsUpdate()
        {
            RebuildGUI();
        }

        private void OnCloseButtonClicked()
        {
            CloseScreen();
        }

        private void OnDoubleRewardButtonClicked()
        {
            // Only asks DailyQuests to double the reward; the screen's state changes through
            // RebuildGUI when an update event arrives.
            DailyQuests.Get().EnableDoubleFinalReward();
        }



        /// <summary>
        /// Animator bool parameters set by UpdateAnimator; RegisterProperties adds each one to the
        /// base controller.
        /// </summary>
        [Serializable]
        class AnimatorController : GUIAnimatorControllerBase
        {
            public GUIAnimatorBoolProperty _IsInProgress = new GUIAnimatorBoolProperty("is_in_progress");
            public GUIAnimatorBoolProperty _IsFinished = new GUIAnimatorBoolProperty("is_finished");
            public GUIAnimatorBoolProperty _ClaimedRewards = new GUIAnimatorBoolProperty("claimed_rewards");
            public GUIAnimatorBoolProperty _EnabledDoubleRewards = new GUIAnimatorBoolProperty("enabled_double_rewards");



            protected override void RegisterProperties()
            {
                AddProperty(_IsInProgress);
                AddProperty(_IsFinished);
                AddProperty(_ClaimedRewards);
                AddProperty(_EnabledDoubleRewards);
            }
        }
    }
}
