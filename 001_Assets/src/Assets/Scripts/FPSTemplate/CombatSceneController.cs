/*
 * Runs a combat mission's lifecycle and its command-point economy as a scene singleton. Start asks
 * the camera for a flythrough. Its callback leads either straight to StartMission or through the
 * unit selection screen first, and, when commander abilities are available, through the ability
 * selection screen too. Command points start at the headquarters maximum, refill every frame at a
 * rate taken from player data, and are spent or returned through the Decrease and Increase
 * methods; each change is announced through OnCommandPointsChanged. The mission ends when a
 * MissionEndAction reaches OnAction, which fires the won or lost callbacks, freezes the mission
 * time and opens the result screen two seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Quanolix.Utility;
using Our.UI;

namespace Our
{
    [RequireComponent(typeof(EffectsManager))]
    [RequireComponent(typeof(SoldierManager))]
    [RequireComponent(typeof(PowerGeneratorManager))]
    [RequireComponent(typeof(ObjectiveManager))]
    [RequireComponent(typeof(CoverManager))]
    [RequireComponent(typeof(TurretManager))]
    [RequireComponent(typeof(SpawnPointManager))]
    public class CombatSceneController : MonoBehaviour
    {
        /// <summary>
        /// The state is Preparing until StartMission, Running until OnMissionEnd, and Finished
        /// after that. GetCurrentMissionTimeSeconds depends on it.
        /// </summary>
        public enum MissionState { Preparing, Running, Finished };

        private const string TAG = "CombatSceneController: ";

        public delegate void OnMissionStartedDelegate();
        public OnMissionStartedDelegate _OnMissionStarted = () => { /* Empty by default */ };

        [SerializeField]
        protected bool _UseSelectionScreen = false;
        [HideInInspector]
        protected int _CommandPointsSpent = 0;

        [HideInInspector]
        protected float _CurrentCommandPoints = 20.0f;
        /// <summary>
        /// These defaults are overwritten in Start from game data.
        /// </summary>
        protected float _CommandPointsReplenishRate = 0.25f;
        protected int _MaximumCommandPoints = 20;

        [SerializeField]
        protected GameObject _CommandPointsEffectPrefab = null;

        private bool _GUIPlacingInProgress = false; // if drag and drop sequence is in progres, do not allow using ui

        protected Grid _ActiveGrid = null;
        protected SoldierSpecialAbilityHandler _ActiveSpecialAbility = null;

        public OnSpecialAbilityChangedDelegate OnSpecialAbilityChanged = (a) => { /* Empty by default */ };

        public OnCommandPointsChangedDelegate OnCommandPointsChanged = (a) => { /* Empty by default */ };

        private EndGameResult _CurrentEndGameResult = null;

        public int _SoldiersDeployed = 0;
        public int _SoldiersKilled = 0;

        /// <summary>
        /// Frozen in OnMissionEnd so the Finished state reports a fixed duration.
        /// </summary>
        private float _MissionTime;

        // Public API
        public MissionState CurrentMissionState { get; private set; }

        public bool UseSelectionScreen
        {
            get { return _UseSelectionScreen; }
            set { _UseSelectionScreen = value;  }
        }
        
        public float CurrentCommandPoints
        {
            get { return _CurrentCommandPoints;}
        }

        public float CommandPointsReplenishRate
        {
            get { return _CommandPointsReplenishRate; }
        }

        public int MaximumCommandPoints
        {
            get { return _MaximumCommandPoints; }
        }
        
        public bool GUIPlacingInProgress
        {
            get { return _GUIPlacingInProgress;}
            set { _GUIPlacingInProgress = value; }
        }

        public Grid ActiveGrid
        {
            get { return _ActiveGrid; }
            set { _ActiveGrid = value; }
        }

        public SoldierSpecialAbilityHandler ActiveSpecialAbility
        {
            get { return _ActiveSpecialAbility; }
            // Notifies on every assignment, including assigning the same ability again or
            // assigning null.
            set 
            { 
                _ActiveSpecialAbility = value;
                OnSpecialAbilityChanged(_ActiveSpecialAbility);
            }
        }

        public EndGameResult CurrentEndGameResult
        {
            get { return _CurrentEndGameResult; }
        }

        public float MissionStartTime { get; private set; }

        protected static CombatSceneController _Instance = null;

        public System.Action<MissionConfiguration> OnMissionLost;
        public System.Action<MissionConfiguration> OnMissionWon;
        

        // Public static API
        public static CombatSceneController Get()
        {
            return _Instance;
        }
        
        // Unity callbacks
        void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists!");
                // Returning here also skips the action listener, so a duplicate controller never
                // reacts to mission-end actions.
                return;
            }

            ActionCentral actionCentral = GetComponent<ActionCentral>();
            if (actionCentral != null)
            {
                actionCentral.AddListener(OnAction);
            }
        }

        protected virtual void Start()
        {
            // start camera flythrough and wait for it to finish, then continue
            if (CombatCameraController.Get() != null)
            {
                // The flythrough calls OnFlythroughEnded before returning, so the selection screen
                // or StartMission runs before the command-point fields below are set. Without a
                // camera controller this call is skipped, and nothing in Start leads to the
                // mission starting.
                CombatCameraController.Get().StartFlythrough(OnFlythroughEnded);
            }

            _MaximumCommandPoints = GameData.Get().HeadquartersBuildingDataHandler.CurrentPlayerCommandPoints;

            // Keeps the maximum in step with headquarters upgrades for the rest of the scene.
            GameData.Get().HeadquartersBuildingDataHandler._OnBuildingLevelChanged += OnHeadquartersBuildingLevelChanged;

            // Each mission starts with a full pool.
            _CurrentCommandPoints = MaximumCommandPoints;
            _CommandPointsReplenishRate = GameData.Get().PlayerDataHandler.CommandPointsReplenishRate;

            _SoldiersDeployed = 0;
            _SoldiersKilled = 0;
        }

        private void OnHeadquartersBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            // Only the cap changes here. If it drops below the current points, the next
            // ReplenishCommandPoints pulls them down through its Mathf.Min.
            _MaximumCommandPoints = GameData.Get().HeadquartersBuildingDataHandler.CurrentPlayerCommandPoints;
        }

        public bool CanWinMission()
        {
            // Returns true whenever the player may still act: during preparation, during a
            // tutorial, or while any soldier is alive.
            if (CurrentMissionState == MissionState.Preparing ||
                TutorialFlowController.TutorialRunning == true ||
                GameObjectManager<Soldier, SoldierManager>.Get().AllSoldiers.Count > 0)
            {
                return true;
            }

            // && binds tighter than ||, so the running-ability and running-effect checks count
            // even when there is no gameplay screen. Example: 7.6 points against a cheapest
            // soldier costing 8 fails the first group, and with nothing running the method returns
            // false.
            if (GameplayScreen.Get() != null &&
                GameplayScreen.Get().GetNumAvailableSoldiers() > 0 &&
                GameplayScreen.Get().GetCheapestSpawnableSoldier() <= _CurrentCommandPoints ||
                CommanderSpecialAbilityBase.IsAnyAbilityRunning ||
                CommandPointsEffect.IsAnyEffectInProgress)
            {
                return true;
            }

            return false;
        }

        // Update is called once per frame
        protected virtual void Update()
        {
            // Runs every frame in every mission state, including preparation and after the mission
            // has ended.
            ReplenishCommandPoints();
        }

        // Func which is called after camera flythrough finishes
        protected void OnFlythroughEnded()
        {
            // The serialized _UseSelectionScreen flag decides which path is taken.
            if (_UseSelectionScreen)
            {
                EnableSoldierSelectionScreen();
            }
            else
            {
                StartMission();
            }
        }

        // inheritance; called from selection screen
        public virtual void OnSelectionScreenClose()
        {
            UnitSelectionScreen selectionScreen = UnitSelectionScreen.Get();
            if (selectionScreen != null)
            {
                // The selected prefabs rebuild the gameplay screen's spawn buttons before the
                // screen opens.
                List<GameObject> selectedSoldiers = selectionScreen.GetSelectedUnitsPrefabs();
                GameplayScreen gameplay = GameplayScreen.Get();
                if (gameplay != null)
                {
                    gameplay.ResetSpawnButtons(selectedSoldiers);
                    gameplay.OpenScreen();
                }
                else
                {
                    Debug.LogError(TAG + "Gameplay screen not found!");
                }
                selectionScreen.CloseScreen();
            }
            else
            {
                Debug.LogError(TAG + "SoldierSelection screen not found!");
            }
            // This check runs even when a screen was missing above, so the flow still moves on to
            // the ability screen or StartMission.
            if (GameData.Get().ArsenalBuildingDataHandler.ContainsAvailableCommanderAbilities())
            {
                EnableCommanderSpecialAbilitySelectionScreen();
            }
            else
            {
                StartMission();
            }
        }

        public virtual void OnCommanderSpecialAbilitySelectionScreenClose()
        {
            // Closing the ability screen is the last step before the mission starts.
            CommanderSpecialAbilitySelectionScreen.Get().CloseScreen();
            StartMission();
        }
        
        // these are public because we need them from editor
        public virtual void EnableSoldierSelectionScreen()
        {
            UnitSelectionScreen selectionScreen = UnitSelectionScreen.Get();
            if (selectionScreen != null)
            {
                selectionScreen.OpenScreen();
            }
            else
            {
                Debug.LogError(TAG + "SoldierSelection screen not found!");
            }
        }

        public virtual void EnableCommanderSpecialAbilitySelectionScreen()
        {
            CommanderSpecialAbilitySelectionScreen.Get().OpenScreen();
        }

        // Inheritance
        public virtual void DecreaseCommandPoints(int ammount)
        {
            // Overdrawing is logged but still allowed: the full amount goes into the spent tally
            // while the pool stops at zero. Example: taking 5 from 3.5 points logs a warning, adds
            // 5 to the spent tally and leaves 0.
            if (ammount > _CurrentCommandPoints)
            {
                Log.PrintAndLogWarning(TAG + "Decreasing Commnad Points to negative value!");
            }
            _CommandPointsSpent += ammount;
            _CurrentCommandPoints = Mathf.Max(_CurrentCommandPoints - ammount, 0);
            OnCommandPointsChanged(this);
        }

        public virtual void IncreaseCommandPoints(int ammount)
        {
            // Returns points without going over the cap. Example: 18.2 plus 5 with a maximum of 20
            // gives 20. The spent tally never drops below zero.
            _CommandPointsSpent = Mathf.Max(_CommandPointsSpent - ammount, 0);
            _CurrentCommandPoints = Mathf.Min(_CurrentCommandPoints + ammount, MaximumCommandPoints);
            OnCommandPointsChanged(this);
        }


        public void IncreaseCommandPoints(Vector3 effectWorldPos, int ammount)
        {
            // This overload changes no points itself. It spawns the effect prefab at the given
            // world position and hands the amount to the prefab's CommandPointsEffect component,
            // so the prefab must be assigned and must carry that component.
            GameObject pointsEffect = Instantiate(_CommandPointsEffectPrefab) as GameObject;
            pointsEffect.transform.position = effectWorldPos;
            pointsEffect.GetComponent<CommandPointsEffect>().StartEffect(ammount);
        }

        protected virtual void ReplenishCommandPoints()
        {
            // Comparing whole-number parts limits notifications: at 0.25 points per second, one
            // event fires about every four seconds however many frames pass.
            int oldCommandPoints = (int)_CurrentCommandPoints;
            _CurrentCommandPoints = Mathf.Min(_CurrentCommandPoints + CommandPointsReplenishRate * Time.deltaTime, MaximumCommandPoints);
            if (oldCommandPoints != (int)_CurrentCommandPoints)
            {
                OnCommandPointsChanged(this);
            }
        }

        public void SetGUIPlacing(bool placingInProgress)
        {
            _GUIPlacingInProgress = placingInProgress;
        }

        public float GetCurrentMissionTimeSeconds()
        {
            // NaN is returned only if the state matches none of the three cases.
            float time = float.NaN;
            switch (CurrentMissionState)
            {
                case MissionState.Preparing:
                    time = 0.0f;
                    break;
                case MissionState.Running:
                    // Unscaled time keeps pauses and slow motion from changing the reported
                    // mission length.
                    time = Time.unscaledTime - MissionStartTime;
                    break;
                case MissionState.Finished:
                    time = _MissionTime;
                    break;
            }
            return time;
        }

        public void OnAction(ActionCentral actionCentral, Action action)
        {
            // All other action types are ignored.
            MissionEndAction missionEnd = action as MissionEndAction;
            if (missionEnd != null)
            {
                OnMissionEnd(missionEnd);
            }
        }

        protected virtual void OnMissionEnd(MissionEndAction action)
        {
            _CurrentEndGameResult = action.Result;

            // Any end state other than PlayerWon counts as a loss.
            bool won = _CurrentEndGameResult.EndState == EndGameResult.EndGameState.PlayerWon;
            MissionConfiguration currentMission = MissionController.Get().CurrentMissionData;

            if (won && OnMissionWon != null)
            {
                OnMissionWon(currentMission);
            }
            if (!won && OnMissionLost != null)
            {
                OnMissionLost(currentMission);
            }

            if (won)
            {
                GameplayEventLogger.Get().SendMissionSuccess();
            }
            else
            {
                GameplayEventLogger.Get().SendMissionFailed();
            }

            // play sound
            if (TCSoundManager.Get() != null)
            {
                if (TCSoundManager.Get().Music != null)
                {
                    // When scene audio settings exist, the music fades out over 0.1 seconds;
                    // otherwise it stops at once.
                    if ( SceneAudioSettings.Get() == null )
                    {
                        TCSoundManager.Get().Music.Stop();
                    } else
                    {
                        TCSoundManager.Get().Music.FadeOut(0.1f);
                    }
                }

                if ( won )
                {
                    TCSoundManager.Get().Play("snd_victory_03");
                }
                else
                {
                    TCSoundManager.Get().PlayRandom("snd_defeat_01", "snd_defeat_02");
                }
            }

            // This must be read before the state becomes Finished, because after that the method
            // returns the stored _MissionTime instead of the elapsed time.
            _MissionTime = GetCurrentMissionTimeSeconds();
            CurrentMissionState = MissionState.Finished;
            
            action.Finish(this);
            CloudGameController.Get().KeepSessionAlive(false);

            StartCoroutine(TriggerGameEnd());
        }

        /// <summary>
        /// OnMissionEnd starts this coroutine. WaitForSeconds follows Time.timeScale, so while the
        /// game is paused the result screen keeps waiting.
        /// </summary>
        protected virtual IEnumerator TriggerGameEnd()
        {
            // show result screen after some time, first we need to make some animations
            yield return new WaitForSeconds(2.0f);
            // close game screen
            GameplayScreen.Get().CloseScreen();
            // open result screen
            ResultScreen rs = ResultScreen.Get();
            // The gameplay screen is closed even when no result screen exists.
            if (rs != null)
            {
                rs.OpenScreen();
            }
            yield return null;
        }

        public virtual void ClearEndGameResult()
        {
            // Resets only the spent tally and the result; the current points, mission state and
            // mission time stay as they are.
            _CommandPointsSpent = 0;
            _CurrentEndGameResult = null;
        }

        private void StartMission()
        {
            // The unscaled start time pairs with the unscaled elapsed time in
            // GetCurrentMissionTimeSeconds.
            MissionStartTime = Time.unscaledTime;
            CurrentMissionState = MissionState.Running;

            if (_OnMissionStarted != null)
            {
                _OnMissionStarted();
            }

            GameplayEventLogger.Get().SendSelectionScreenEvents();
            GameplayEventLogger.Get().SendMissionStarted();
            CloudGameController.Get().KeepSessionAlive(true);

            // Cloud writes and the save timer are switched off while the mission runs.
            GameSaveController.Get().SetWriteToCloudStorageEnabled(false);
            GameSaveController.Get().StopSaveTimer();
        }
    }
}
