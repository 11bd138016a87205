/*
 * Builds and shows the end-of-mission result screen: it collects the outcome from the combat
 * scene, credits the reward to the player and plays an animated summary. When the screen begins
 * opening, the outcome is read into a ResultData, its coins, resources, victory points and star
 * result are applied to player data, and the main and per-star/objective animators are given their
 * parameters. The main animator then drives the sequence through the public Animator_* methods.
 * Each Display method starts a counting animation whose progress handler writes a label and whose
 * stop handler sets an animator bool so the state machine can move on. Fast-forward scales the
 * animator and all counting animations by one shared multiplier.
 */
using System;
using DalviVex;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Quanolix.Utility;

namespace Our.UI
{
/// <summary>
/// A screen held as a single static instance; its UI parts are looked up by string ID rather than
/// by direct references.
/// </summary>
public class ResultScreen : BaseUnityUIScreen
{
    private const string TAG = "ResultScreen: ";
    /// <summary>
    /// Set by the first Awake; any later instance logs an error and keeps this one.
    /// </summary>
    private static ResultScreen _Instance;

    /// <summary>
    /// Each ID below names a component registered in NewComponentsWithID, and the attribute records
    /// the component type expected under it; UpdateComponentsWithID resolves them into the private
    /// fields below.
    /// </summary>
    [SerializeField][RequiredComponentID(typeof(Button), true)]
    private string _RestartButtonComponentID = "restart_button";
    [SerializeField][RequiredComponentID(typeof(Button), true)]
    private string _NextButtonComponentID = "next_button";
    [SerializeField][RequiredComponentID(typeof(Button), true)]
    private string _DoubleRewardButtonComponentID = "double_reward_button";
    [SerializeField][RequiredComponentID(typeof(Button), true)]
    private string _FastForwardButtonComponentID = "fast_forward_button";
    [SerializeField][RequiredComponentID(typeof(Text), true)]
    private string _MissionDurationLabelComponentID = "mission_duration_label";
    [SerializeField][RequiredComponentID(typeof(Text), true)]
    private string _DeployedInjuredSoldiersLabelComponentID = "deployed_injured_soldiers_label";
    [SerializeField][RequiredComponentID(typeof(Text), true)]
    private string _SoftCurrencyGainLabelComponentID = "soft_currency_gain_label";
    [SerializeField][RequiredComponentID(typeof(Text), true)]
    private string _ResourcesGainLabelComponentID = "resources_gain_label";
    [SerializeField][RequiredComponentID(typeof(Text), true)]
    private string _LootedPercentsLabelComponentID = "looted_percets_label";
    [SerializeField][RequiredComponentID(typeof(Text), true)]
    private string _VictoryPointsGainLabelComponentID = "victory_points_gain_label";
    [SerializeField][RequiredComponentID(typeof(Animator), true)]
    private string _PrimaryObjectiveAnimatorComponentID = "primary_objective_animator";
    [SerializeField][RequiredComponentID(typeof(Animator), true)]
    private string _SecondaryObjectiveAnimatorComponentID = "secondary_objective_animator";
    [SerializeField][RequiredComponentID(typeof(Animator), true)]
    private string _FirstStarAnimatorComponentID = "first_star_animator";
    [SerializeField][RequiredComponentID(typeof(Animator), true)]
    private string _SecondStarAnimatorComponentID = "second_star_animator";
    [SerializeField][RequiredComponentID(typeof(Animator), true)]
    private string _ThirdStarAnimatorComponentID = "third_star_animator";
    [SerializeField][RequiredComponentID(typeof(Text), true)]
    private string _FirstObjectiveTextComponentID = "first_objective_text";
    [SerializeField][RequiredComponentID(typeof(Text), true)]
    private string _SecondObjectiveTextComponentID = "second_objective_text";

    /// <summary>
    /// Filled by UpdateComponentsWithID during Awake, so they are unset before Awake has run.
    /// </summary>
    private Button _RestartButton;
    private Button _NextButton;
    private Button _DoubleRewardButton;
    private Button _FastForwardButton;

    private Text _MissionDurationLabel;
    private Text _DeployedInjuredSoldiersLabel;
    private Text _SoftCurrencyGainLabel;
    private Text _ResourcesGainLabel;
    private Text _LootedPercentsLabel;
    private Text _VictoryPointsGainLabel;

    private Animator _PrimaryObjectiveAnimator;
    private Animator _SecondaryObjectiveAnimator;
    private Animator _FirstStarAnimator;
    private Animator _SecondStarAnimator;
    private Animator _ThirdStarAnimator;

    private Text _FirstObjectiveText;
    private Text _SecondObjectiveText;

    private NewRequiredComponentsWithID _NewComponentsWithID;

    /// <summary>
    /// Created lazily on first access, using the component already on this GameObject or adding
    /// one, so lookups made from Awake don't depend on component order.
    /// </summary>
    protected NewRequiredComponentsWithID NewComponentsWithID {
        get {
            if(_NewComponentsWithID == null) {
                _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
            }
            return _NewComponentsWithID;
        }
    }

    /// <summary>
    /// Snapshot of one mission outcome, built by GetResultDataFromCombatSceneController and kept in
    /// _ResultData for the whole animation.
    /// </summary>
    [Serializable]
    public class ResultData {
        public bool _IsMultiplayer;
        public int _StarCount;
        public float _MissionDurationSeconds;
        public int _DeployedAllySoldiersCount;
        public int _InjuredAllySoldiersCount;
        public MissionConfiguration.RewardData _Reward;
        public int _VictoryPointsReward;
        public int _LootedPercents;

        /// <summary>
        /// Stars map to objectives: 2 or more stars means the primary objective was met, 3 means
        /// the secondary one was too; with 1 star neither is met.
        /// </summary>
        public bool PrimaryObjectiveGained {
            get { return _StarCount >= 2; }
        }

        public bool SecondaryObjectiveGained {
            get { return _StarCount >= 3; }
        }
    }

    /// <summary>
    /// Parameter names for the main animator and for the objective and star animators; the names
    /// can be edited in the inspector, and Awake turns each into a hash for the Set* calls.
    /// </summary>
    [Serializable]
    class AnimatorConfig {
        [SerializeField] public Animator _Animator;
        [SerializeField] [Tooltip ("Set to true when mission duration final value is displayed (i.e. associated animation finished)." )] public string _MissionDurationDisplayedBoolName = "mission_duration_displayed";
        [SerializeField] [Tooltip ("Set to true when deployed/injured soldiers final value is displayed (i.e. associated animation finished)." )] public string _DeployedInjuredSoldiersDisplayedBoolName = "deployed_injured_soldiers_displayed";
        [SerializeField] [Tooltip ("Set to true when soft currency gain final value is displayed (i.e. associated animation finished)." )] public string _SoftCurrencyGainDisplayedBoolName = "soft_currency_gain_displayed";
        [SerializeField] [Tooltip ("Integer with number of stars user received." )] public string _StarCountIntName = "star_count";
        [SerializeField] [Tooltip ("Set to true, if player gained some resources in this battle, false otherwise." )] public string _ResourcesGainedBoolName = "resources_gained";
        [SerializeField] [Tooltip ("Set to true when resources gain final value is displayed (i.e. associated animation finished)." )] public string _ResourcesGainDisplayedBoolName = "resources_gain_displayed";
        [SerializeField] public string _LootedPercentsDisplayedBoolName = "looted_percents_displayed";
        [SerializeField] [Tooltip ("Triggered when all stars are displayed." )] public string _StarsDisplayedTriggerName = "stars_displayed";
        [SerializeField] [Tooltip ("Triggered when user wants to fast-forward the result screen animation." )] public string _FastForwardTriggerName = "fast_forward";
        [SerializeField] [Tooltip ("Set to true if displaying multiplayer result." )] public string _IsMultiplayerBoolName = "is_multiplayer";
        [SerializeField] [Tooltip ("Applied on objective animator: set to true if given objective was fulfilled." )] public string _ObjectiveResultBoolName = "objective_result";
        [SerializeField] [Tooltip ("Applied on objective animator: triggered when main result screen animator requests to display given objective result." )] public string _DisplayObjectiveTriggerName = "display_result";
        [SerializeField] [Tooltip ("Applied on star animator: set to true if given star was gained." )] public string _StarGainedBoolName = "star_gained";
        [SerializeField] [Tooltip ("Applied on star animator: triggered when main result screen animator request to display given star." )] public string _DisplayStarTriggerName = "display_star";

        /// <summary>
        /// Computed in Awake from the names above; NonSerialized, so they are never stored with the
        /// asset and stay zero until Awake runs.
        /// </summary>
        [NonSerialized] public int _MissionDurationDisplayedBoolNameHash;
        [NonSerialized] public int _DeployedInjuredSoldiersDisplayedBoolNameHash;
        [NonSerialized] public int _SoftCurrencyGainDisplayedBoolNameHash;
        [NonSerialized] public int _StarCountIntNameHash;
        [NonSerialized] public int _ResourcesGainedBoolNameHash;
        [NonSerialized] public int _ResourcesGainDisplayedBoolNameHash;
        [NonSerialized] public int _LootedPercentsDisplayedBoolNameHash;
        [NonSerialized] public int _FastForwardTriggerNameHash;
        [NonSerialized] public int _IsMultiplayerBoolNameHash;
        [NonSerialized] public int _StarsDisplayedTriggerNameHash;
        [NonSerialized] public int _ObjectiveResultBoolNameHash;
        [NonSerialized] public int _DisplayObjectiveTriggerNameHash;
        [NonSerialized] public int _StarGainedBoolNameHash;
        [NonSerialized] public int _DisplayStarTriggerNameHash;
    }

    /// <summary>
    /// One counting animation per animated label, each built with useUnscaledTimer set; Awake wires
    /// their progress and stop events to the handlers further down.
    /// </summary>
    [Serializable]
    class Animations {
        public LinearAnimation _MissionDurationValueAnimation = new LinearAnimation (useUnscaledTimer: true);
        public LinearAnimation _DeployedInjuredSoldiersValueAnimation = new LinearAnimation (useUnscaledTimer: true);
        public LinearAnimation _SoftCurrencyGainValueAnimation = new LinearAnimation (useUnscaledTimer: true);
        public LinearAnimation _ResourcesGainValueAnimation = new LinearAnimation (useUnscaledTimer: true);
        public LinearAnimation _LootedPercentValueAnimation = new LinearAnimation (useUnscaledTimer: true);
        public LinearAnimation _VictoryPointsGainValueAnimation = new LinearAnimation (useUnscaledTimer: true);
    }

    /// <summary>
    /// Text shown on the screen; FormerlySerializedAs makes Unity load values saved under the older
    /// field names into these fields.
    /// </summary>
    [Serializable]
    class Strings {
        [FormerlySerializedAs ("_SingleplayerFirstObjectiveString")] [SerializeField] public LocalisedString _FirstObjectiveString = new LocalisedString ();
        [FormerlySerializedAs ("_SingleplayerSecondObjectiveString")] [SerializeField] public LocalisedString _SecondObjectiveString = new LocalisedString ();
        /// <summary>
        /// Format with two slots: {0} takes the deployed count and {1} the injured count, e.g.
        /// "20/5".
        /// </summary>
        [SerializeField] public string _DeployedInjuredSoliders = "{0}/{1}";
    }

    [SerializeField] AnimatorConfig _AnimatorConfig = new AnimatorConfig ();
    [SerializeField] Animations _Animations = new Animations ();
    [SerializeField] Strings _Strings = new Strings ();

    /// <summary>
    /// Factor applied to every animation speed when fast-forward turns on, and whose inverse is
    /// applied when it turns off.
    /// </summary>
    [SerializeField] float _FastForwardSpeedMultiplier = 10f;

    private ResultData _ResultData;


    /// <summary>
    /// Returns null until some ResultScreen has run Awake.
    /// </summary>
    public static ResultScreen Get() {
        return _Instance;
    }

    /// <summary>
    /// Must run before Start and OnBeginOpening, which use these fields directly.
    /// </summary>
    private void UpdateComponentsWithID() {
        _RestartButton = NewComponentsWithID.GetRegisteredComponent<Button>(_RestartButtonComponentID);
        _NextButton = NewComponentsWithID.GetRegisteredComponent<Button>(_NextButtonComponentID);
        _DoubleRewardButton = NewComponentsWithID.GetRegisteredComponent<Button>(_DoubleRewardButtonComponentID);
        _FastForwardButton = NewComponentsWithID.GetRegisteredComponent<Button>(_FastForwardButtonComponentID);
        _MissionDurationLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_MissionDurationLabelComponentID);
        _DeployedInjuredSoldiersLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_DeployedInjuredSoldiersLabelComponentID);
        _SoftCurrencyGainLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_SoftCurrencyGainLabelComponentID);
        _ResourcesGainLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_ResourcesGainLabelComponentID);
        _LootedPercentsLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_LootedPercentsLabelComponentID);
        _VictoryPointsGainLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_VictoryPointsGainLabelComponentID);
        _PrimaryObjectiveAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_PrimaryObjectiveAnimatorComponentID);
        _SecondaryObjectiveAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_SecondaryObjectiveAnimatorComponentID);
        _FirstStarAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_FirstStarAnimatorComponentID);
        _SecondStarAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_SecondStarAnimatorComponentID);
        _ThirdStarAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_ThirdStarAnimatorComponentID);
        _FirstObjectiveText = NewComponentsWithID.GetRegisteredComponent<Text>(_FirstObjectiveTextComponentID);
        _SecondObjectiveText = NewComponentsWithID.GetRegisteredComponent<Text>(_SecondObjectiveTextComponentID);
    }

    /// <summary>
    /// Reads the finished battle from CombatSceneController and picks one of four sources for stars
    /// and rewards: the server battle result, an evaluation-only game, an offline save, or the
    /// single-player mission data. Nothing here changes game state; ApplyResultData does that.
    /// </summary>
    public static ResultData GetResultDataFromCombatSceneController()
    {
        var resultData = new ResultData();
        var combatSceneContoller = CombatSceneController.Get();

        var multiplayerCombatSceneController = combatSceneContoller as MultiplayerCombatSceneController;

        // Only PlayerWon sets this to true; any end state not listed in the switch leaves it
        // false.
        bool hasPlayerWon = false;

        switch(combatSceneContoller.CurrentEndGameResult.EndState) {
        case EndGameResult.EndGameState.PlayerWon:
            hasPlayerWon = true;
            break;
        case EndGameResult.EndGameState.PlayerLost:
            hasPlayerWon = false;
            break;
        }

        resultData._MissionDurationSeconds = combatSceneContoller.GetCurrentMissionTimeSeconds();

        // A multiplayer battle is detected by the controller's runtime type, not by a flag.
        if (multiplayerCombatSceneController != null) {
            resultData._IsMultiplayer = true;

            // The server result takes priority over the evaluation and offline cases that follow;
            // they are consulted only when it is missing.
            if (multiplayerCombatSceneController.ServerBattleResult != null) {
                resultData._VictoryPointsReward = multiplayerCombatSceneController.ServerBattleResult.vpoints;
                resultData._StarCount = multiplayerCombatSceneController.ServerBattleResult.stars;
                resultData._Reward = new MissionConfiguration.RewardData {
                    _Coins = multiplayerCombatSceneController.ServerBattleResult.coins,
                    _Resources = multiplayerCombatSceneController.ServerBattleResult.scrap
                };

                // Looted percent compares the loot gained against the most that could have been
                // gained, both as taken from the server result.
                var totalLootValue = resultData._Reward.CalcSum();
                var maxLootRewardGenerated = multiplayerCombatSceneController.ServerBattleResult.max;

                // avoid division by 0 and 0.0 / 0.0
                if((Mathf.Approximately(maxLootRewardGenerated, 0))) {
                    // A zero maximum counts as fully looted, which also keeps the division below
                    // from ever dividing by zero.
                    resultData._LootedPercents = 100;
                }
                else if(Mathf.Approximately(totalLootValue, maxLootRewardGenerated)) {
                    // Only an (approximately) exact match shows 100.
                    resultData._LootedPercents = 100;
                }
                else {
                    // The rounded ratio is clamped to 0..99, so a partial loot never reads 100: 45
                    // of 60 gives 75, while 59.8 of 60 rounds to 100 and is clamped to 99.
                    resultData._LootedPercents = Mathf.Clamp(Mathf.RoundToInt(totalLootValue / maxLootRewardGenerated * 100f), 0, 99);
                }
            }
            //! Evaluation Multiplayer
            else if (multiplayerCombatSceneController.IsEvaluationOnly) {
                // An evaluation-only game grants nothing and always shows a single star.
                resultData._VictoryPointsReward = 0;
                resultData._StarCount = 1;
                resultData._Reward = new MissionConfiguration.RewardData {
                                    _Coins = 0,
                                    _Resources = 0
                };
                resultData._LootedPercents = 0;
            }
            else if (GameSaveController.Get().UseOfflineSave) {
                // An offline save uses fixed values: a win gives 3 stars and +2 victory points, a
                // loss gives 1 star and -1 victory point, with no coins or resources.
                if(hasPlayerWon) {
                    resultData._VictoryPointsReward = 2;
                    resultData._StarCount = 3;
                    }
                else {
                    resultData._VictoryPointsReward = -1;
                    resultData._StarCount = 1;
                    }

                resultData._Reward = new MissionConfiguration.RewardData {
                    _Coins = 0,
                    _Resources = 0
                };
                resultData._LootedPercents = 0;
            }
        }
        else {
            resultData._IsMultiplayer = false;

            // Single-player never grants victory points or shows a looted percent.
            resultData._VictoryPointsReward = 0;
            resultData._StarCount = 0;

            var currentMissionData = MissionController.Get().CurrentMissionData;

            if (currentMissionData != null) {
                // Stars come from the mission time only on a win; a loss keeps 0 stars, and the
                // reward is still asked for that 0-star count.
                if (hasPlayerWon) {
                    resultData._StarCount = currentMissionData.CalcStarCountForTime(resultData._MissionDurationSeconds);
                }
                resultData._Reward = currentMissionData.CalculateRewardForNewStarsCount(resultData._StarCount);
            }
            else {
                // With no current mission the reward is a fresh RewardData.
                resultData._Reward = new MissionConfiguration.RewardData();
            }
            resultData._LootedPercents = 0;
        }

        // The injured figure is taken from the controller's killed-soldier count.
        resultData._DeployedAllySoldiersCount = combatSceneContoller._SoldiersDeployed;
        resultData._InjuredAllySoldiersCount = combatSceneContoller._SoldiersKilled;

        return resultData;
    }

    /// <summary>
    /// Commits the outcome: it stores the star result on the current mission and reports the
    /// completion to the rating controller, then adds the coins, resources and victory points to
    /// the player. Each call adds the rewards again, so the number of calls decides how many times
    /// the player is paid.
    /// </summary>
    private static void ApplyResultData(ResultData resultData)
    {
        var currentMissionData = MissionController.Get().CurrentMissionData;

        if (currentMissionData != null) {
            // Mission-side bookkeeping is skipped when no mission is current, as in a multiplayer
            // game, but the currency and victory point updates below still run.
            currentMissionData.SetPlayerStarResult(resultData._StarCount);

            RateApplicationController.Get().OnMissionCompleted (currentMissionData);
        }

        var playerDataHandler = GameData.Get().PlayerDataHandler;
        playerDataHandler.AddCoins (resultData._Reward._Coins);
        playerDataHandler.AddResources (resultData._Reward._Resources);
        playerDataHandler.UpdateVictoryPoints (resultData._VictoryPointsReward);

        //propagate changes to cloud storage
        if (Cloud.Get ().IsInitalised ()) {
            // Cloud writes are switched on before the save is serialized, and the completion
            // callback ignores the result code.
            GameSaveController.Get ().SetWriteToCloudStorageEnabled (true);
            GameSaveController.Get ().SerializeToCloudStorage ((DalviVex.GCRetCode result) => {});
        }
    }

    /// <summary>
    /// Registers the singleton, resolves the UI components, hashes every animator parameter name
    /// and hooks the counting animations to their handlers. A duplicate instance returns right
    /// after logging, so it skips base.Awake and all of this setup.
    /// </summary>
    protected override void Awake() {
        if(_Instance == null) {
            _Instance = this;
        }
        else {
            Debug.LogError("ResultScreen: Instance already exists on GameObject: " + gameObject.name);
            return;
        }

        // Runs before base.Awake, so the component fields are already set for anything base.Awake
        // does.
        UpdateComponentsWithID();

        base.Awake();

        _AnimatorConfig._MissionDurationDisplayedBoolNameHash = Animator.StringToHash(_AnimatorConfig._MissionDurationDisplayedBoolName);
        _AnimatorConfig._DeployedInjuredSoldiersDisplayedBoolNameHash = Animator.StringToHash(_AnimatorConfig._DeployedInjuredSoldiersDisplayedBoolName);
        _AnimatorConfig._SoftCurrencyGainDisplayedBoolNameHash = Animator.StringToHash(_AnimatorConfig._SoftCurrencyGainDisplayedBoolName);
        _AnimatorConfig._StarCountIntNameHash = Animator.StringToHash(_AnimatorConfig._StarCountIntName);
        _AnimatorConfig._ObjectiveResultBoolNameHash = Animator.StringToHash(_AnimatorConfig._ObjectiveResultBoolName);
        _AnimatorConfig._ResourcesGainedBoolNameHash = Animator.StringToHash(_AnimatorConfig._ResourcesGainedBoolName);
        _AnimatorConfig._ResourcesGainDisplayedBoolNameHash = Animator.StringToHash(_AnimatorConfig._ResourcesGainDisplayedBoolName);
        _AnimatorConfig._LootedPercentsDisplayedBoolNameHash = Animator.StringToHash(_AnimatorConfig._LootedPercentsDisplayedBoolName);
        _AnimatorConfig._FastForwardTriggerNameHash = Animator.StringToHash(_AnimatorConfig._FastForwardTriggerName);
        _AnimatorConfig._IsMultiplayerBoolNameHash = Animator.StringToHash(_AnimatorConfig._IsMultiplayerBoolName);
        _AnimatorConfig._StarsDisplayedTriggerNameHash = Animator.StringToHash(_AnimatorConfig._StarsDisplayedTriggerName);
        _AnimatorConfig._DisplayObjectiveTriggerNameHash = Animator.StringToHash(_AnimatorConfig._DisplayObjectiveTriggerName);
        _AnimatorConfig._StarGainedBoolNameHash = Animator.StringToHash(_AnimatorConfig._StarGainedBoolName);
        _AnimatorConfig._DisplayStarTriggerNameHash = Animator.StringToHash(_AnimatorConfig._DisplayStarTriggerName);

        _Animations._MissionDurationValueAnimation.OnProgress += UpdateMissionDurationValue;
        _Animations._MissionDurationValueAnimation.OnAnimStop += OnMissionDurationValueDisplayed;
        _Animations._DeployedInjuredSoldiersValueAnimation.OnProgress += UpdateDeployedInjuredSoldiersValue;
        _Animations._DeployedInjuredSoldiersValueAnimation.OnAnimStop += OnDeployedUnjuredSoldiersValueDisplayed;
        _Animations._SoftCurrencyGainValueAnimation.OnProgress += UpdateSoftCurrencyGainValue;
        _Animations._SoftCurrencyGainValueAnimation.OnAnimStop += OnSoftCurrencyValueDisplayed;
        _Animations._ResourcesGainValueAnimation.OnProgress += UpdateResourcesGainValue;
        _Animations._ResourcesGainValueAnimation.OnAnimStop += OnResoucesValueDisplayed;
        _Animations._LootedPercentValueAnimation.OnProgress += UpdateLootedPercentsValue;
        _Animations._LootedPercentValueAnimation.OnAnimStop += OnLootedPercentsValueDisplayed;
        _Animations._VictoryPointsGainValueAnimation.OnProgress += UpdateVictoryPointsGainValue;
        _Animations._VictoryPointsGainValueAnimation.OnAnimStop += OnVictoryPointsValueDisplayed;

        // In a multiplayer scene the restart button is hidden, so only the next button leads out
        // of the screen.
        if (MultiplayerCombatSceneController.Get () != null) {
            _RestartButton.gameObject.SetActive (false);
        }
    }

    /// <summary>
    /// Listeners are added here instead of in Awake, once the components have been resolved; the
    /// labels start at zero until their counting animations run.
    /// </summary>
    protected void Start() {
        _RestartButton.onClick.AddListener(OnRestartButtonClicked);
        _NextButton.onClick.AddListener(OnNextButtonClicked);
        _DoubleRewardButton.onClick.AddListener(OnDoubleRewardButtonClicked);
        _FastForwardButton.onClick.AddListener(OnFastForwardButtonClicked);

        _MissionDurationLabel.text = "0";
        _DeployedInjuredSoldiersLabel.text = "0/0";
        _SoftCurrencyGainLabel.text = "0";
        _ResourcesGainLabel.text = "0";
        _LootedPercentsLabel.text = "0";
    }

    /// <summary>
    /// Rebuilds and applies the result on every opening, then sets the star, objective and main
    /// animator parameters before the main animation starts asking for them. The star and objective
    /// bools must be in place before their display triggers fire, or they would show the previous
    /// state.
    /// </summary>
    protected override void OnBeginOpening() {
        base.OnBeginOpening();

        _ResultData = GetResultDataFromCombatSceneController();
        ApplyResultData(_ResultData);

        _FirstObjectiveText.text = _Strings._FirstObjectiveString;
        _SecondObjectiveText.text = _Strings._SecondObjectiveString;
        // Stars fill in order: with 2 stars the first and second animators get true and the third
        // gets false.
        _FirstStarAnimator.SetBool(_AnimatorConfig._StarGainedBoolNameHash, _ResultData._StarCount >= 1);
        _SecondStarAnimator.SetBool(_AnimatorConfig._StarGainedBoolNameHash, _ResultData._StarCount >= 2);
        _ThirdStarAnimator.SetBool(_AnimatorConfig._StarGainedBoolNameHash, _ResultData._StarCount >= 3);

        _AnimatorConfig._Animator.SetInteger(_AnimatorConfig._StarCountIntNameHash, _ResultData._StarCount);
        _AnimatorConfig._Animator.SetBool(_AnimatorConfig._IsMultiplayerBoolNameHash, _ResultData._IsMultiplayer);
        // The resources bool lets the main animator take a different path when no resources were
        // gained.
        _AnimatorConfig._Animator.SetBool(_AnimatorConfig._ResourcesGainedBoolNameHash, _ResultData._Reward._Resources > 0);

        _PrimaryObjectiveAnimator.SetBool(_AnimatorConfig._ObjectiveResultBoolNameHash, _ResultData.PrimaryObjectiveGained);
        _SecondaryObjectiveAnimator.SetBool(_AnimatorConfig._ObjectiveResultBoolNameHash, _ResultData.SecondaryObjectiveGained);
    }

    /// <summary>
    /// The map reloads only once the fade-out finishes, through the fade's OnFadeOut delegate.
    /// </summary>
    private void RestartMission() {
        FadeScreen.StartFade ();
        FadeScreen.CurrentFadeDelegates.OnFadeOut += App.Get ().ReloadCurrentMap;
    }

    private void LeaveMission() {
        MissionController.Get ().LeaveMission ();
    }

    private void DoubleReward() {
        MessageBoxScreen.ShowMessage ("Double reward is not implemented!", MessageBoxScreen.MessageIconType.Warning);
    }

    /// <summary>
    /// Animator_* methods are public so the animator's animation events can call them by name.
    /// </summary>
    public void Animator_EnableButtons() {
        Animator_SetButtonsEnabled(true);
    }

    public void Animator_DisableButtons() {
        Animator_SetButtonsEnabled(false);
    }

    /// <summary>
    /// Tracks whether the speed multiplier is applied, so repeated enable or disable calls don't
    /// stack it.
    /// </summary>
    private bool _FastForward;

    /// <summary>
    /// Multiplies the animator and every counting animation by the factor when enabling and by its
    /// inverse when disabling, so one round trip with 10 goes 1 → 10 → 1. The change is skipped
    /// when the requested state already holds.
    /// </summary>
    private void SetFastForward(bool enableFastForward) {
        if(_FastForward != enableFastForward) {
            var multiplier = enableFastForward ? _FastForwardSpeedMultiplier : 1f / _FastForwardSpeedMultiplier;

            _AnimatorConfig._Animator.speed *= multiplier;
            _Animations._MissionDurationValueAnimation.Speed *= multiplier;
            _Animations._DeployedInjuredSoldiersValueAnimation.Speed *= multiplier;
            _Animations._SoftCurrencyGainValueAnimation.Speed *= multiplier;
            _Animations._ResourcesGainValueAnimation.Speed *= multiplier;
            _Animations._LootedPercentValueAnimation.Speed *= multiplier;
            _Animations._VictoryPointsGainValueAnimation.Speed *= multiplier;

            _FastForward = enableFastForward;
        }
    }

    public void Animator_DisableFastForward() {
        SetFastForward(false);
    }

    /// <summary>
    /// The fast-forward button is visible only while the other buttons are disabled, and it always
    /// stays interactable.
    /// </summary>
    public void Animator_SetButtonsEnabled(bool enabled) {
        _RestartButton.interactable = enabled;
        _NextButton.interactable = enabled;
        _DoubleRewardButton.interactable = enabled;
        _FastForwardButton.interactable = true;
        _FastForwardButton.gameObject.SetActive(!enabled);
    }

    /// <summary>
    /// Each Display method resets its animation speed from the currency animation config for the
    /// target value and counts from 0 to that value. The progress handler updates the label, and
    /// the stop handler sets the matching animator bool.
    /// </summary>
    public void Animator_DisplayMissionDurationValue() {
        // Setting Speed here replaces any fast-forward factor applied earlier to this animation.
        _Animations._MissionDurationValueAnimation.Speed = CurrencyIconsUIConfiguration.Get()._CurrencyValueAnimationConfig.CalculateSpeed(_ResultData._MissionDurationSeconds);
        _Animations._MissionDurationValueAnimation.Start(0, _ResultData._MissionDurationSeconds);
    }

    public void Animator_DisplayDeployedInjuredSoldiersValue() {
        _Animations._DeployedInjuredSoldiersValueAnimation.Speed = CurrencyIconsUIConfiguration.Get()._CurrencyValueAnimationConfig.CalculateSpeed(_ResultData._DeployedAllySoldiersCount);
        _Animations._DeployedInjuredSoldiersValueAnimation.Start(0, _ResultData._DeployedAllySoldiersCount);
    }

    public void Animator_DisplaySoftCurrencyGainValue() {
        _Animations._SoftCurrencyGainValueAnimation.Speed = CurrencyIconsUIConfiguration.Get()._CurrencyValueAnimationConfig.CalculateSpeed(_ResultData._Reward._Coins);
        _Animations._SoftCurrencyGainValueAnimation.Start(0, _ResultData._Reward._Coins);
    }

    public void Animator_DisplayResourcesCurrencyGainValue() {
        _Animations._ResourcesGainValueAnimation.Speed = CurrencyIconsUIConfiguration.Get()._CurrencyValueAnimationConfig.CalculateSpeed(_ResultData._Reward._Resources);
        _Animations._ResourcesGainValueAnimation.Start(0, _ResultData._Reward._Resources);
    }

    public void Animator_DisplayLootedPercentValue () {
        _Animations._LootedPercentValueAnimation.Speed = CurrencyIconsUIConfiguration.Get ()._CurrencyValueAnimationConfig.CalculateSpeed (_ResultData._LootedPercents);
        _Animations._LootedPercentValueAnimation.Start (0, _ResultData._LootedPercents);
    }

    public void Animator_DisplayVictoryPointsGainValue() {
        _Animations._VictoryPointsGainValueAnimation.Speed = CurrencyIconsUIConfiguration.Get()._CurrencyValueAnimationConfig.CalculateSpeed(_ResultData._VictoryPointsReward);
        // Victory points may be negative, as in an offline loss where the count runs from 0 down
        // to -1.
        _Animations._VictoryPointsGainValueAnimation.Start(0, _ResultData._VictoryPointsReward);
    }

    // Animation Events
    public void Animator_DisplayPrimaryObjectiveResult() {
        _PrimaryObjectiveAnimator.SetTrigger(_AnimatorConfig._DisplayObjectiveTriggerNameHash);
    }

    // Animation Events
    public void Animator_DisplaySecondaryObjectiveResult() {
        _SecondaryObjectiveAnimator.SetTrigger(_AnimatorConfig._DisplayObjectiveTriggerNameHash);
    }

    private int _RemainingStarsToDisplay;

    //Animation Events
    public void Animator_DisplayStars() {
        // Starts a countdown of stars still to finish; each Animator_StarDisplayed call lowers it
        // by one.
        _RemainingStarsToDisplay = _ResultData._StarCount;

        // All three star animators are triggered, and each shows gained or not gained from the
        // bool set in OnBeginOpening.
        _FirstStarAnimator.SetTrigger(_AnimatorConfig._DisplayStarTriggerNameHash);
        _SecondStarAnimator.SetTrigger(_AnimatorConfig._DisplayStarTriggerNameHash);
        _ThirdStarAnimator.SetTrigger(_AnimatorConfig._DisplayStarTriggerNameHash);

        // With 0 stars no star-displayed call will lower the counter to zero, so the
        // stars-displayed parameter is set at once.
        if(_RemainingStarsToDisplay == 0) {
            _AnimatorConfig._Animator.SetBool(_AnimatorConfig._StarsDisplayedTriggerNameHash, true);
        }
    }

    /// <summary>
    /// Only the call that brings the counter to exactly zero sets the parameter; with 2 stars, the
    /// second call sets it.
    /// </summary>
    public void Animator_StarDisplayed() {
        _RemainingStarsToDisplay--;

        if(_RemainingStarsToDisplay == 0) {
            _AnimatorConfig._Animator.SetBool(_AnimatorConfig._StarsDisplayedTriggerNameHash, true);
        }
    }

    private void UpdateMissionDurationValue(float value) {
        _MissionDurationLabel.text = TimeUtils.FormatStaticTime(value);
    }

    private void OnMissionDurationValueDisplayed(AnimationBase finishedAnimation) {
        _AnimatorConfig._Animator.SetBool(_AnimatorConfig._MissionDurationDisplayedBoolNameHash, true);
    }

    /// <summary>
    /// Only the deployed count is animated; the injured count is scaled to the same fraction. With
    /// 20 deployed and 5 injured, progress 8 gives 8/20 = 0.4 and 0.4 * 5 = 2, shown as "8/2".
    /// Max(1, …) keeps the division defined when no soldiers were deployed.
    /// </summary>
    private void UpdateDeployedInjuredSoldiersValue(float deployedSoldiersCount) {
        var failedForSoldierCount = deployedSoldiersCount / (float) Mathf.Max(1, _ResultData._DeployedAllySoldiersCount);
        var injredSoldierCount = failedForSoldierCount * _ResultData._InjuredAllySoldiersCount;
        _DeployedInjuredSoldiersLabel.text = _Strings._DeployedInjuredSoliders.Format_(Mathf.RoundToInt(deployedSoldiersCount), Mathf.RoundToInt(injredSoldierCount));
    }

    private void OnDeployedUnjuredSoldiersValueDisplayed(AnimationBase finishedAnimation) {
        _AnimatorConfig._Animator.SetBool(_AnimatorConfig._DeployedInjuredSoldiersDisplayedBoolNameHash, true);
    }

    private void UpdateSoftCurrencyGainValue(float value) {
        _SoftCurrencyGainLabel.text = Mathf.RoundToInt(value).ToString();
    }

    private void OnSoftCurrencyValueDisplayed(AnimationBase finishedAnimation) {
        _AnimatorConfig._Animator.SetBool(_AnimatorConfig._SoftCurrencyGainDisplayedBoolNameHash, true);
    }

    private void UpdateResourcesGainValue(float value) {
        _ResourcesGainLabel.text = Mathf.RoundToInt(value).ToString();
    }

    private void OnResoucesValueDisplayed(AnimationBase finishedAnimation) {
        _AnimatorConfig._Animator.SetBool(_AnimatorConfig._ResourcesGainDisplayedBoolNameHash, true);
    }

    private void UpdateLootedPercentsValue(float value) {
        _LootedPercentsLabel.text = Mathf.RoundToInt (value).ToString ();
    }

    private void OnLootedPercentsValueDisplayed(AnimationBase finishedAnimation) {
        _AnimatorConfig._Animator.SetBool (_AnimatorConfig._LootedPercentsDisplayedBoolNameHash, true);
    }

    private void UpdateVictoryPointsGainValue(float value) {
        _VictoryPointsGainLabel.text = Mathf.RoundToInt(value).ToString();
    }

    private void OnVictoryPointsValueDisplayed(AnimationBase finishedAnimation) {}

    private void OnRestartButtonClicked() {
        RestartMission();
    }

    private void OnNextButtonClicked() {
        LeaveMission();
    }

    private void OnDoubleRewardButtonClicked() {
        DoubleReward();
    }

    /// <summary>
    /// The flag is set before the animator parameter, so the speed-up is already in place when the
    /// animator reacts to fast-forward.
    /// </summary>
    private void OnFastForwardButtonClicked() {
        SetFastForward(true);
        _AnimatorConfig._Animator.SetBool(_AnimatorConfig._FastForwardTriggerNameHash, true);
    }
}
}
