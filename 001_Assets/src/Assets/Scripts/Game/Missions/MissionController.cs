using System;
using UnityEngine;
using Quanolix.Utility;

namespace Our {
    /// <summary>
    /// Class that is designed to control all mission-related actions and objects.
    /// </summary>
    public class MissionController : MonoBehaviour {
        private const string TAG = "MissionController: ";

        /// <summary>
        /// Instance of MissionController is always only just ONE object.
        /// </summary>
        private static MissionController _Instance;

        [Tooltip("Scene with base - default scene to be loaded when leaving a mission.")]
        [SerializeField]
        private string _BaseSceneName = "military_base";

        /// <summary>
        /// What is the data of current mission that is now played by the user?<para/>
        /// This property is only specified when user loads ANY of the mission scenes, so any other scene counts as no mission data.<para/>
        /// Is set by StartMission() method.
        /// </summary>
        public MissionConfiguration CurrentMissionData { get; private set; }

        /// <summary>
        /// States, if user was playing mission before.<para/>
        /// Use ClearWasInMissionFlag() method to change to 'false'.
        /// </summary>
        public bool WasInMission { get; private set; }

        public Action<MissionConfiguration> OnMissionStarted;
        public Action<MissionConfiguration> OnMissionLeft;

        //=======================================================
        public static MissionController Get() {
            return _Instance;
        }

        /// <summary>
        /// Start mission with specified missionID.
        /// </summary>
        public void StartMission(string missionID) {
            MissionConfiguration missionData = GameData.Get().MissionDatabaseHandler.FindMissionData(missionID);
            if (missionData == null) {
                Debug.Log(TAG + "MissionID " + missionID + " not found, loading map: " + _BaseSceneName);

                LeaveMission();
                return;
            }

            // OnMissionStarted fires before the fade starts, and only from this overload. Calling
            // StartMission(MissionConfiguration) directly never raises it.
            if (OnMissionStarted != null) OnMissionStarted(missionData);

            StartMission(missionData);
        }

        public void StartMission(MissionConfiguration missionData) {
            // The last played ID is stored before the scene load is queued.
            GameData.Get().MissionDatabaseHandler.SetLastPlayedMissionID(missionData.MissionID);
            CurrentMissionData = missionData;
            // WasInMission stays true through LeaveMission. Only ClearWasInMissionFlag resets it.
            WasInMission = true;
            UI.FadeScreen.StartFade();
            UI.FadeScreen.LoadSceneWhenFadedOut(CurrentMissionData.SceneName);
        }

        /// <summary>
        /// Leave current mission and return to base scene.
        /// </summary>
        public void LeaveMission() {
            // Listeners get the data before it is nulled below. It is null when no mission was
            // active.
            if (OnMissionLeft != null) OnMissionLeft(CurrentMissionData);

            LeaveMission(_BaseSceneName);
        }

        /// <summary>
        /// This overload clears the mission data without raising OnMissionLeft.
        /// </summary>
        public void LeaveMission(string nextSceneName) {
            CurrentMissionData = null;
            UI.FadeScreen.StartFade();
            UI.FadeScreen.LoadSceneWhenFadedOut(nextSceneName);
        }

        /// <summary>
        /// Clears the flag, if user played mission before. Next time once is level is loaded, game must know whether user played mission and must act accordingly.
        /// </summary>
        public void ClearWasInMissionFlag() {
            // A clear with the flag already false is only logged; the flag is still set to false.
            if (!WasInMission) Debug.LogError(TAG + "Cannot clear 'was in mission' flag!");

            WasInMission = false;
        }

        protected void Awake() {
            if (_Instance == null) {
                _Instance = this;
            }
            else {
                // The duplicate is not destroyed. It stays unregistered and never runs RunChecks.
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }

            RunChecks();
        }

        /// <summary>
        /// Mission data is re-validated against every newly loaded scene.
        /// </summary>
        protected void OnLevelWasLoaded(int level) { RunChecks(); }

        private void RunChecks() {
            // Only the registered instance, or any instance while none is registered, performs the
            // checks.
            if (_Instance == this || _Instance == null) {
                if (Application.isPlaying) {
                    CombatSceneController combatSceneController = CombatSceneController.Get();

                    // Invasion or DefenseEditor => make sure that mission data is not set (use after game loaded scene that was IN mission => reset mission flag)
                    if (combatSceneController == null || combatSceneController is DefenseEditorController || combatSceneController is MultiplayerCombatSceneController) {
                        // This is only logged; the stale data is kept.
                        if (CurrentMissionData != null) Debug.LogError(TAG + "No mission data should be stored for this scene!", gameObject);
                    }
                    // Mission
                    else {
                        // Make sure that only right mission data is set
                        if (CurrentMissionData != null && CurrentMissionData.SceneName != App.ActiveSceneName) {
                            // A mismatch drops the data, so the scene-name lookup below replaces
                            // it.
                            Debug.LogError(TAG + "Current scene name {0} and the one stored in current mission data {1} are different!".Format_(App.ActiveSceneName, CurrentMissionData.SceneName));

                            CurrentMissionData = null;
                        }

                        // After scene is leaded, make sure that info about current mission is properly setted (also to report back why didn't something be awarded after mission when progres is not being tracked).
                        if (CurrentMissionData == null) {
                            // This recovers mission data for a mission scene reached without
                            // StartMission, by matching the active scene name.
                            MissionDatabaseHandler mdh = GameData.Get().MissionDatabaseHandler;
                            CurrentMissionData = mdh.FindMissionData(m => {
                                // Level ID is entered in Unity editor and it depends on build order configuration (there may be other scene loaded before this one - this gives us problems)
                                return m.SceneName == App.ActiveSceneName;
                            }
                            );
                        }

                        // Without mission data no rewards can be calculated for this scene.
                        if (CurrentMissionData == null) Debug.LogError(TAG + "There is no mission data! Cannot calculate rewards!", gameObject);
                    }
                }
            }
        }
    }
}
