/*
 * Runs the game's start-up as a set of dependent asynchronous stages and starts the game once
 * every stage has succeeded. Start pauses the splash screen, turns off the cloud's global event
 * handler and cloud save writes, and builds a StageManager whose callback creates the stages and
 * their dependencies. Each frame Update polls the manager, which advances the running stages,
 * starts queued stages whose dependencies have all succeeded, and retries failed ones. The shared
 * Dialog class shows at most one error dialog at a time, and its buttons can retry a stage, reset
 * the whole sequence or quit. StartGame then initialises game data, turns events back on and
 * unpauses the splash screen.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Threading;

using Our.UI;
using Newtonsoft.Json.Linq;

namespace Our
{
public class GameInitalizationHandler : MonoBehaviour
{
    /// <summary>
    /// Prefix for every log line written by the handler and its nested stages.
    /// </summary>
    const string TAG = "GameInitalizationHandler: ";
    
    /// <summary>
    /// Numeric prefixes for the error strings shown in dialogs. For example, a cloud init failure
    /// whose result casts to 7 is shown as "1027": the code 102 followed by the result.
    /// </summary>
    enum ErrorCode
    {
        ComputeGameDataHashes = 101,
        CloudInit = 102,
        CloudAuthenticate = 103,
        CloudSyncGameData = 104,
        CloudPopulateGameData = 105,
        LoadUserDataStage = 107,
        OnConnected = 108,
    }

    /// <summary>
    /// Created in Start and rebuilt in place by Reset; Update ignores it while it is null.
    /// </summary>
    StageManager _StageManager;

    /// <summary>
    /// When set, the social stage falls back to the debug social platform instead of GPGS if no
    /// earlier login type applies.
    /// </summary>
    public bool _UseDebugSocialController;

    /// <summary>
    /// A disabled MonoBehaviour gets neither Start nor Update, so when offline saving is on, the
    /// whole cloud start-up sequence is skipped.
    /// </summary>
    void Awake()
    {
        // The first call is a null check, so the offline flag is read only when a save controller
        // exists.
        if(GameSaveController.Get() && GameSaveController.Get().UseOfflineSave)
            enabled = false;
    }

    /// <summary>
    /// Freezes the things that depend on cloud state until start-up is done. StartGame turns the
    /// cloud events back on and unpauses the splash screen.
    /// </summary>
    private void Start()
    {
        // Kept off until StartGame, so cloud events are not handled while the user and game data
        // are still being loaded.
        Cloud.Get().GlobalEventHandlerEnabled = false;

        // Cloud writes and the save timer are stopped so nothing is written before
        // LoadUserDataStage has read the cloud save.
        if(GameSaveController.Get() != null)
        {
            GameSaveController.Get().SetWriteToCloudStorageEnabled(false);
            GameSaveController.Get().StopSaveTimer();
        }

        UI.SplashScreen.Get().Pause();

        // Stages and dialog callbacks are static or nested, so they reach this component (Reset,
        // _UseDebugSocialController) through this static property. It must be set before Run,
        // because the social stage reads it when it starts.
        Stage.InitalizationHandler = this;

        // The manager only keeps the callback here. Run invokes it to fill the queue, and
        // ResetAndRun invokes it again to build fresh stage objects.
        _StageManager = new StageManager(InitaliseStages);
        _StageManager.Run();
    }

    /// <summary>
    /// Builds the dependency graph that the manager runs. Social login and data hashing have no
    /// dependencies and start on the first update. Cloud init needs social, authentication needs
    /// social and cloud init, the post-auth message needs authentication, and then data sync (which
    /// also needs the hashes) and the user save load both need the post-auth stage.
    /// </summary>
    private void InitaliseStages(StageManager instigator)
    {
        SocialStage social = new SocialStage();
        CloudInitStage cloudInit = new CloudInitStage();
        ComputeGameDataHashesStage computeGameDataHashes = new ComputeGameDataHashesStage();
        CloudAuthenticateStage cloudAuth = new CloudAuthenticateStage();
        OnConnectedStage onConnected = new OnConnectedStage();
        CloudSyncGameDataStage cloudSyncGameData = new CloudSyncGameDataStage();
        LoadUserDataStage loadUserDataStage = new LoadUserDataStage();

        // A stage is only started after every stage in its dependency list reports HasSucceeded.
        // The order of AddStage calls only affects the order in which stages are polled.
        instigator.AddStage(social);

        // CloudInitStage does not read the social stage. The dependency only orders it after
        // social login.
        cloudInit.AddDependancy(social);
        instigator.AddStage(cloudInit);

        instigator.AddStage(computeGameDataHashes);

        // Both dependencies are needed: Start calls FindDependancy<SocialStage>, which throws if
        // the social stage is not in this list.
        cloudAuth.AddDependancy(social);
        cloudAuth.AddDependancy(cloudInit);
        instigator.AddStage(cloudAuth);
        
        onConnected.AddDependancy(cloudAuth);
        instigator.AddStage(onConnected);

        // The hash stage must be a dependency, because CompareHashTables looks it up with
        // FindDependancy.
        cloudSyncGameData.AddDependancy(onConnected);
        cloudSyncGameData.AddDependancy(computeGameDataHashes);
        instigator.AddStage(cloudSyncGameData);

        loadUserDataStage.AddDependancy(onConnected);
        instigator.AddStage(loadUserDataStage);
    }

    // Update is called once per frame
    void Update ()
    {
        // Null only before Start has run.
        if(_StageManager != null)
        {       
            _StageManager.Update();

            // AllDone is recomputed in every UpdateStages pass. Stopping first clears IsRunning,
            // so StartGame runs once per run of the stages and not on every later frame.
            if(_StageManager.IsRunning && _StageManager.AllDone)
            {
                _StageManager.Stop();
                StartGame();
            }
        }
    }

    /// <summary>
    /// Called by the session-expired and session-invalid dialog buttons. It must Stop first,
    /// because ResetAndRun does nothing while the manager is running. A new set of stages is then
    /// built and run from the start.
    /// </summary>
    public void Reset()
    {
        _StageManager.Stop();
        _StageManager.ResetAndRun();
    }

    /// <summary>
    /// Game data is initialised on the first start and reinitialised after a Reset has run the
    /// stages again.
    /// </summary>
    void StartGame()
    {
        Cloud.Get().Log(TAG + "Start game!");

        if(!GameData.Get().DataInitialized)
            GameData.Get().InitializeGameData();
        else
            GameData.Get().ReinitializeGameData();

        // Turn back on events now game is running
        Cloud.Get().GlobalEventHandlerEnabled = true;

        // Lets other systems know that user initialisation has finished, before the splash screen
        // is released.
        GameController.Get()._OnUserInitializationFinished.Invoke();

        UI.SplashScreen.Get().Unpause();
    }

    /// <summary>
    /// Schedules Stage objects through three lists: queued, running and failed. A stage sits in
    /// only one of them at a time, moving queued → running → (removed on success | failed → running
    /// on retry). It does nothing until Update is called each frame.
    /// </summary>
    private class StageManager
    {
        public delegate void InitCallback(StageManager instigator);

        /// <summary>
        /// Supplied by the owner and called by Run to populate the queue. It receives the manager
        /// so it can call AddStage.
        /// </summary>
        InitCallback InitaliseStages;

        /// <summary>
        /// Hidden so that every manager has an initialisation callback.
        /// </summary>
        private StageManager() { }

        public StageManager(InitCallback initaliseCallback)
        {
            InitaliseStages = initaliseCallback;
        }

        /// <summary>
        /// Set by Run only when the callback queued at least one stage, and cleared by Stop. Update
        /// does nothing while this is false.
        /// </summary>
        bool _IsRunning = false;
        public bool IsRunning
        {
            get
            {
                return _IsRunning;
            }
        }

        /// <summary>
        /// True once the running, queued and failed lists are all empty after an update pass.
        /// </summary>
        bool _AllDone = false;
        public bool AllDone
        {
            get
            {
                return _AllDone;
            }
        }

        /// <summary>
        /// Stages that have been started and are polled each frame until IsFinished.
        /// </summary>
        List<Stage> _RunningStages = new List<Stage>();
        /// <summary>
        /// Stages waiting for every dependency to succeed. Each one leaves the queue when it is
        /// started.
        /// </summary>
        List<Stage> _QueuedStages = new List<Stage>();
        /// <summary>
        /// Finished-but-failed stages. They stay here until ShouldRetry moves them back to running.
        /// A stage that never asks to retry keeps AllDone false.
        /// </summary>
        List<Stage> _FailedStages = new List<Stage>();

        /// <summary>
        /// Receives every stage that is added. No scheduling step here reads it.
        /// </summary>
        List<Stage> _AllStages = new List<Stage>();

        /// <summary>
        /// Stages can only be added before the run starts. Once IsRunning is true the stage is
        /// logged as an error and dropped.
        /// </summary>
        public void AddStage(Stage stage)
        {
            if(!_IsRunning)
            {
                _AllStages.Add(stage);
                _QueuedStages.Add(stage);
            }
            else
            {
                Debug.LogError(TAG + "Can't add stage as StageManager is already running!");       
            }
        }

        /// <summary>
        /// Only starts a run when idle and the queue is empty, so calling Run twice does not queue
        /// the stages twice.
        /// </summary>
        public void Run()
        {
            if(!_IsRunning && _QueuedStages.Count == 0)
            {
                // The callback fills _QueuedStages through AddStage. This has to happen while
                // _IsRunning is still false, or AddStage would reject every stage.
                InitaliseStages(this);

                // With no stages the manager never becomes running, so Update never completes and
                // the game never starts.
                if(_QueuedStages.Count > 0)
                    _IsRunning = true;
            }
        }

        /// <summary>
        /// Empties the scheduling lists so that Run's empty-queue check passes and the callback
        /// builds a brand-new set of stages. The old stage objects are no longer polled.
        /// </summary>
        public void ResetAndRun()
        {
            if(!_IsRunning)
            {
                _RunningStages.Clear();
                _QueuedStages.Clear();
                _FailedStages.Clear();

                Run();
            }
        }

        /// <summary>
        /// Only clears the flag. Stage lists and running stages are left as they are, and their
        /// asynchronous work is not cancelled.
        /// </summary>
        public void Stop()
        {
            if(_IsRunning)
            {
                _IsRunning = false;
            }
        }

        public void Update()
        {
            // Early out
            if(!_IsRunning) return;

            UpdateStages();
        }

        /// <summary>
        /// One scheduling pass has three steps: poll running stages, start queued stages whose
        /// dependencies have succeeded, then handle failed stages. Because the steps run in this
        /// order, a stage that finishes in step one releases its dependants in step two of the same
        /// frame.
        /// </summary>
        void UpdateStages()
        {
            // Update our running stages
            for(int i = _RunningStages.Count - 1; i >= 0; --i)
            {
                // Iterating backwards lets RemoveAt(i) drop the current element without skipping
                // the next one.
                Stage stage = _RunningStages[i];
                stage.Update();

                // IsFinished is checked before HasFailed, so a stage's HasFailed is only consulted
                // once it has finished.
                bool stageFinished = stage.IsFinished();
                if(stageFinished)
                {
                    // Failed stages go to the failed list. Successful ones are simply dropped:
                    // their dependants only need HasSucceeded on the object itself.
                    if(stage.HasFailed())
                    {
                        Cloud.Get().Log(TAG + "Stage failed: " + stage.Name());
                        _FailedStages.Add(stage);
                    }
                    else
                    {
                        Cloud.Get().Log(TAG + "Stage succeeded: " + stage.Name());
                    }

                    // The stage is removed from running whether it succeeded or failed.
                    _RunningStages.RemoveAt(i);
                }
            }

            // Fire off any stages that have had depedancies complete
            for(int i = _QueuedStages.Count - 1; i >= 0; --i)
            {
                // Backwards again, for the same RemoveAt reason.
                Stage stage = _QueuedStages[i];
                bool shouldRun = true;

                // A stage with no dependencies keeps shouldRun true and starts on its first pass.
                // One dependency that has not succeeded blocks it.
                foreach(Stage dependant in stage.Dependancies)
                {
                    shouldRun &= dependant.HasSucceeded();
                }

                // Once all dependancies are done, we can run this stage
                if(shouldRun)
                {
                    // The stage is moved to running before Start, so it is polled from the next
                    // update onward even if Start finishes it straight away.
                    _RunningStages.Add(stage);
                    _QueuedStages.RemoveAt(i);

                    Cloud.Get().Log(TAG + "Starting stage: " + stage.Name());

                    // A stage is never started with dependencies that are unfinished or failed. A
                    // failed dependency blocks its dependants until its retry succeeds.
                    stage.Start();
                }
            }

            // Try and retry any failed stages if we want to.
            for(int i = _FailedStages.Count - 1; i >= 0; --i)
            {
                // UpdateFailed is where a stage tries to show its error dialog. It runs every
                // frame while the stage is failed, so a dialog that could not be shown is tried
                // again later.
                Stage failedStage = _FailedStages[i];
                failedStage.UpdateFailed();

                // No stage here overrides ShouldTerminate, so the base version returns false and
                // this branch does not run.
                if(_FailedStages[i].ShouldTerminate())
                {
                    Application.Quit();
                }
                else if(_FailedStages[i].ShouldRetry())
                {
                    // A retried stage goes back to running and is polled from the next pass
                    // onward. Retry usually clears its finished flag through Start.
                    _RunningStages.Add(failedStage);
                    _FailedStages.RemoveAt(i);

                    Cloud.Get().Log(TAG + "Retrying stage: " + failedStage.Name());

                    failedStage.Retry();
                }
            }

            // Example: once the last stage succeeds, all three lists are empty, this becomes true
            // and the owner's Update calls StartGame that frame. A single stage left in the failed
            // list keeps it false.
            _AllDone = _RunningStages.Count == 0 && _QueuedStages.Count == 0 && _FailedStages.Count == 0;
        }
    }

    /// <summary>
    /// Base for every start-up step. StageManager drives a stage only through Start, Update,
    /// IsFinished, HasSucceeded, HasFailed, UpdateFailed, ShouldRetry, ShouldTerminate and Retry.
    /// Dependencies are stage objects, and a stage reads their results directly through
    /// FindDependancy.
    /// </summary>
    private abstract class Stage
    {
        /// <summary>
        /// Static so that nested stages and static dialog callbacks can reach the owning component.
        /// GameInitalizationHandler.Start sets it.
        /// </summary>
        public static GameInitalizationHandler InitalizationHandler
        {
            get;
            set;
        }

        /// <summary>
        /// Wraps DialogManager so that at most one start-up dialog is open, tracked in the static
        /// _OpenDialog. A Show call returns false when it cannot show yet, and stages keep calling
        /// it from UpdateFailed until it returns true.
        /// </summary>
        public class Dialog
        {
            public enum Type
            {
                CloudConnectionError,
                CloudSessionExpired,
                CloudSessionInvalid,
                FatalError,
                SocialLoginError,
                StartNewOrContinue,
                VersionMismatch,
            }

            /// <summary>
            /// Holds the callers' result callbacks for one open dialog, so several stages that hit
            /// the same error share one dialog and are all told the result.
            /// </summary>
            private class DialogActionList : List<System.Action<bool>>
            {
                /// <summary>
                /// Callbacks run in the order they were added, each with the same result.
                /// </summary>
                public void InvokeActions(bool dialogResult)
                {
                    for(int i = 0; i < Count; ++i)
                        this[i](dialogResult);
                }
            }

            /// <summary>
            /// Used to match a new request with the open dialog. Requests of the same type join it
            /// instead of opening another.
            /// </summary>
            public Type DialogType
            {
                get;
                private set;
            }

            /// <summary>
            /// The id DialogManager returned when the dialog was shown, needed later to dismiss it.
            /// </summary>
            private int DialogId
            {
                get;
                set;
            }

            private Dialog() { }

            public Dialog(Type type, int dialogId)
            {
                DialogType = type;
                DialogId = dialogId;
            }

            /// <summary>
            /// Callbacks to run when the user responds. Several stages hitting the same error type
            /// can each add one.
            /// </summary>
            DialogActionList _ActionList = new DialogActionList();

            public void AddAction(System.Action<bool> action)
            {
                _ActionList.Add(action);
            }

            /// <summary>
            /// Closes the dialog on screen without running its actions, so callers waiting on it
            /// are not notified.
            /// </summary>
            public void Dismiss()
            {
                DialogManager.Instance.DissmissDialog(DialogId);
                _OpenDialog = null;
            }

            public void InvokeActions(bool dialogResult)
            {
                _ActionList.InvokeActions(dialogResult);
            }

            /// <summary>
            /// The one dialog currently shown by this class, or null. Each internal callback checks
            /// its type and clears it, so a late callback from a replaced dialog does nothing.
            /// </summary>
            static Dialog _OpenDialog = null;

            /// <summary>
            /// The error string is passed into the localised title. The caller's callback runs when
            /// the user presses the retry button.
            /// </summary>
            public static bool ShowCloudConnectionError(string errorStr, System.Action<bool> dialogResultCallback)
            {
                string title = Localisation.Get().GetString("CLOUD_CONNECTION_ERROR_TITLE", errorStr);
                string desc = Localisation.Get().GetRawString("CLOUD_CONNECTION_ERROR_DESC");
                string button = Localisation.Get().GetRawString("TRY_AGAIN_BUTTON");

                return ShowSubmit(Type.CloudConnectionError, title, desc, button, dialogResultCallback, CloudConnectionErrorDialogCallback);
            }

            /// <summary>
            /// Uses the CloudConnectionError type, so authentication and connection errors share
            /// one dialog and one list of retry callbacks.
            /// </summary>
            public static bool ShowCloudAuthError(string errorStr, System.Action<bool> dialogResultCallback)
            {
                string title = Localisation.Get().GetString("CLOUD_AUTH_ERROR_TITLE", errorStr);
                string desc = Localisation.Get().GetRawString("CLOUD_AUTH_ERROR_DESC");
                string button = Localisation.Get().GetRawString("TRY_AGAIN_BUTTON");

                return ShowSubmit(Type.CloudConnectionError, title, desc, button, dialogResultCallback, CloudConnectionErrorDialogCallback);
            }

            /// <summary>
            /// Runs every queued stage callback with the result, then frees the slot. The check
            /// skips a callback from a dialog that has since been replaced by another type.
            /// </summary>
            static void CloudConnectionErrorDialogCallback(bool dialogResult)
            {
                if(_OpenDialog != null && _OpenDialog.DialogType == Type.CloudConnectionError)
                {
                    _OpenDialog.InvokeActions(dialogResult);
                    _OpenDialog = null;
                }
            }

            /// <summary>
            /// A priority type with no caller callback. Its button resets the whole start-up
            /// sequence.
            /// </summary>
            public static bool ShowCloudSessionExpired()
            {
                string title = Localisation.Get().GetRawString("CLOUD_SESSION_EXPIRED_TITLE");
                string desc = Localisation.Get().GetRawString("CLOUD_SESSION_EXPIRED_DESC");
                string button = Localisation.Get().GetRawString("RELOAD_BUTTON");

                return ShowSubmit(Type.CloudSessionExpired, title, desc, button, null, CloudSessionExpiredDialogCallback);
            }

            /// <summary>
            /// Clears the slot before Reset so the new stages can show dialogs again.
            /// </summary>
            static void CloudSessionExpiredDialogCallback(bool dialogResult)
            {
                if(_OpenDialog != null && _OpenDialog.DialogType == Type.CloudSessionExpired)
                {
                    _OpenDialog = null;

                    GameInitalizationHandler.Stage.InitalizationHandler.Reset();
                }
            }

            /// <summary>
            /// A priority dialog with two buttons. A true result (the reload button) resets
            /// start-up, and false quits the application.
            /// </summary>
            public static bool ShowCloudSessionInvalid()
            {
                string title = Localisation.Get().GetRawString("CLOUD_SESSION_INVALID_TITLE");
                string desc = Localisation.Get().GetRawString("CLOUD_SESSION_INVALID_DESC");
                string button0 = Localisation.Get().GetRawString("RELOAD_BUTTON");
                string button1 = Localisation.Get().GetRawString("QUIT_BUTTON");    

                return ShowSelect(Type.CloudSessionInvalid, title, desc, button0, button1, null, CloudSessionInvalidDialogCallback);
            }

            /// <summary>
            /// dialogResult tells the two buttons apart: true reloads through Reset, and anything
            /// else quits.
            /// </summary>
            static void CloudSessionInvalidDialogCallback(bool dialogResult)
            {
                if(_OpenDialog != null && _OpenDialog.DialogType == Type.CloudSessionInvalid)
                {
                    if(dialogResult)
                    {
                        _OpenDialog = null;
                    
                        GameInitalizationHandler.Stage.InitalizationHandler.Reset();
                    }
                    else
                    {
                        _OpenDialog = null;
                        Application.Quit();
                    }
                }
            }

            /// <summary>
            /// Uses the FatalError type, whose only outcome is quitting. Because it is a priority
            /// type it replaces any lower-priority dialog that is open.
            /// </summary>
            public static bool ShowCloudDataError(string errorStr)
            {
                string title = Localisation.Get().GetString("CLOUD_DATA_ERROR_TITLE", errorStr);
                string desc = Localisation.Get().GetRawString("CLOUD_DATA_ERROR_DESC");
                string button = Localisation.Get().GetRawString("QUIT_BUTTON");

				return ShowSubmit(Type.FatalError, title, desc, button, null, CloudDataErrorDialogCallback);
            }

            /// <summary>
            /// Only runs for a FatalError dialog. Pressing its single button quits the application.
            /// </summary>
            static void CloudDataErrorDialogCallback(bool dialogResult)
            {
                if(_OpenDialog != null && _OpenDialog.DialogType == Type.FatalError)
                {
                    _OpenDialog = null;

                    Application.Quit();
                }
            }

            /// <summary>
            /// Shares the FatalError type with the data error dialog, so a second fatal request
            /// while one is open joins it instead of stacking.
            /// </summary>
            public static bool ShowFatalInitError(string errorStr)
            {
                string title = Localisation.Get().GetString("FATAL_INIT_ERROR_TITLE", errorStr);
                string desc = Localisation.Get().GetRawString("FATAL_INIT_ERROR_DESC");
                string button = Localisation.Get().GetRawString("QUIT_BUTTON");

				return ShowSubmit(Type.FatalError, title, desc, button, null, FatalInitErrorDialogCallback);
            }

            static void FatalInitErrorDialogCallback(bool dialogResult)
            {
                if(_OpenDialog != null && _OpenDialog.DialogType == Type.FatalError)
                {
                    _OpenDialog = null;

                    Application.Quit();
                }
            }

            /// <summary>
            /// Shows the client-version error with only a quit button. No stage can retry past it.
            /// </summary>
            public static bool ShowInvalidClientVersionError(string errorStr)
            {
                string title = Localisation.Get().GetString("CLIENT_VERSION_NOT_SUPPORTED_TITLE", errorStr);
                string desc = Localisation.Get().GetRawString("CLIENT_VERSION_NOT_SUPPORTED_DESC");
                string button = Localisation.Get().GetRawString("QUIT_BUTTON");

				return ShowSubmit(Type.VersionMismatch, title, desc, button, null, VersionMismatchDialogCallback);
            }

            static void VersionMismatchDialogCallback(bool dialogResult)
            {
                if(_OpenDialog != null && _OpenDialog.DialogType == Type.VersionMismatch)
                {
                    _OpenDialog = null;

                    Application.Quit();
                }
            }

            /// <summary>
            /// Chooses the description per social service type. GameCenter uses its own text
            /// without a network name, and any other type throws NotSupportedException before any
            /// dialog is shown.
            /// </summary>
            public static bool ShowSocialLoginError(SocialServiceType type, System.Action<bool> dialogResultCallback)
            {
                string network = string.Empty;
                string desc = string.Empty;
                switch(type)
                {
                case SocialServiceType.Debug:
                    network = "Debug Social Network";
                    desc = Localisation.Get().GetString("SOCIAL_LOGIN_ERROR_DESC", network);
                    break;
                case SocialServiceType.Facebook:
                    network = "Facebook";
                    desc = Localisation.Get().GetString("SOCIAL_LOGIN_ERROR_DESC", network);
                    break;
                case SocialServiceType.GameCenter:
                    desc = Localisation.Get().GetRawString("SOCIAL_LOGIN_GC_ERROR_DESC");
                    break;
                case SocialServiceType.GPGS:
                    network = "Google+";
                    desc = Localisation.Get().GetString("SOCIAL_LOGIN_ERROR_DESC", network);
                    break;
                default:
                    throw new System.NotSupportedException();
                }

                string title = Localisation.Get().GetRawString("SOCIAL_LOGIN_ERROR_TITLE");
                string button = Localisation.Get().GetRawString("TRY_AGAIN_BUTTON");

                return ShowSubmit(Type.SocialLoginError, title, desc, button, dialogResultCallback, SocialLoginErrorDialogCallback);
            }

            /// <summary>
            /// Passes the result to the social stage's callbacks, which flag a retry.
            /// </summary>
            static void SocialLoginErrorDialogCallback(bool dialogResult)
            {
                if(_OpenDialog != null && _OpenDialog.DialogType == Type.SocialLoginError)
                {
                    _OpenDialog.InvokeActions(dialogResult);
                    _OpenDialog = null;
                }
            }

            /// <summary>
            /// Shows a single-button dialog. It returns true when the request is being shown,
            /// either as a new dialog or by joining one of the same type, and false when a
            /// different non-priority dialog blocks it. The caller must then ask again on a later
            /// frame.
            /// </summary>
            static bool ShowSubmit
            (
                Type type,
                string title,
                string desc,
                string button,
                System.Action<bool> dialogResultCallback,
                System.Action<bool> internalCallback
            )
            {
                bool createDialog;
                // createDialog is false when the request joined an open dialog of the same type,
                // which already holds the caller's callback.
                if(OnDialogShow(type, dialogResultCallback, out createDialog))
                {
                    if(createDialog)
                    {
                        // A submit dialog only uses the third label. The first two are used by the
                        // select dialog.
                        DialogManager.Instance.SetLabel(string.Empty, string.Empty, button);
                        int dialogId = DialogManager.Instance.ShowSubmitDialog(title, desc, internalCallback);
                        _OpenDialog = new Dialog(type, dialogId);
                        if(dialogResultCallback != null)                            
                            _OpenDialog.AddAction(dialogResultCallback);
                    }

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Two-button version of ShowSubmit with the same return rules. DialogManager receives
            /// the two labels and a select dialog.
            /// </summary>
            static bool ShowSelect
            (
                Type type,
                string title,
                string desc,
                string button0,
                string button1,
                System.Action<bool> dialogResultCallback,
                System.Action<bool> internalCallback
            )
            {
                bool createDialog;
                if(OnDialogShow(type, dialogResultCallback, out createDialog))
                {
                    if(createDialog)
                    {
                        DialogManager.Instance.SetLabel(button0, button1, string.Empty);
                        int dialogId = DialogManager.Instance.ShowSelectDialog(title, desc, internalCallback);
                        _OpenDialog = new Dialog(type, dialogId);
                        if(dialogResultCallback != null)                            
                            _OpenDialog.AddAction(dialogResultCallback);
                    }

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Decides whether a request may go ahead and whether a new dialog is needed. Example:
            /// with a connection error open, a second connection error adds its callback and
            /// creates nothing. A session-expired request dismisses the open dialog and creates its
            /// own. A social login error returns false.
            /// </summary>
            static bool OnDialogShow(Type type, System.Action<bool> dialogResultCallback, out bool createDialog)
            {
                // Early out if we can't show a dialog
                if(!CanShow(type))
                {
                    createDialog = false;
                    return false;
                }

                // Early out if we don't have anything open
                if(_OpenDialog == null)
                {
                    createDialog = true;
                    return true;
                }

                // If we're already open with the same type, we want to queue the callback
                if(_OpenDialog.DialogType == type)
                {
                    // The callback joins the dialog already open, so one button press answers
                    // every stage waiting on this error type.
                    if(dialogResultCallback != null)                            
                        _OpenDialog.AddAction(dialogResultCallback);

                    createDialog = false;
                    return true;
                }

                // Close the open dialog to make way for the new one
                _OpenDialog.Dismiss();
                // Dismiss already clears _OpenDialog, so the slot is empty before the replacement
                // is created.
                _OpenDialog = null;

                createDialog = true;
                return true;
            }

            /// <summary>
            /// Allows a request when nothing is open, when its type is one of the four priority
            /// types, or when it matches the open dialog's type. Any other request is refused until
            /// the open dialog closes.
            /// </summary>
            static bool CanShow(Type type)
            {
                if(_OpenDialog == null)
                    return true;
                
                // These types may replace any open dialog, including each other.
                List<Type> priorityDialogTypes = new List<Type>
                { 
                    Type.FatalError,
                    Type.VersionMismatch,
                    Type.CloudSessionInvalid,
                    Type.CloudSessionExpired
                };

                if(priorityDialogTypes.Contains(type))
                    return true;

                if(_OpenDialog.DialogType == type)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// The stages that must report HasSucceeded before StageManager starts this one.
        /// </summary>
        public List<Stage> Dependancies
        {
            get
            {
                return _Dependancies;
            }
        }

        List<Stage> _Dependancies = new List<Stage>();
        /// <summary>
        /// Null is ignored. Duplicates are kept and checked once each.
        /// </summary>
        public void AddDependancy(Stage stage)
        {
            if(stage != null)
                _Dependancies.Add(stage);
        }

        /// <summary>
        /// Returns the first dependency of type T. Stages that read another stage's results use
        /// this, so that stage must be in their dependency list or this throws.
        /// </summary>
        protected T FindDependancy<T>() where T : Stage
        {
            foreach(Stage dep in _Dependancies)
            {
                if(dep is T)
                    return dep as T;
            }

            throw new System.Exception("Dependant Stage not found!");
        }

        /// <summary>
        /// Starts or restarts the stage's work. Stages that support retry reset their finished
        /// flags here.
        /// </summary>
        public abstract void Start();
        /// <summary>
        /// Called by StageManager when a failed stage's ShouldRetry returns true.
        /// </summary>
        public abstract void Retry();
        public abstract bool IsFinished();
        public abstract bool HasSucceeded();
        public abstract bool HasFailed();
        public abstract bool ShouldRetry();

        /// <summary>
        /// When true for a failed stage, StageManager quits the application.
        /// </summary>
        public virtual bool ShouldTerminate()
        {
            return false;
        }

        /// <summary>
        /// Called every frame while the stage is in the running list.
        /// </summary>
        public virtual void Update()
        {
        }

        /// <summary>
        /// Called every frame while the stage is in the failed list. Stages use it to keep trying
        /// to show their error dialog.
        /// </summary>
        public virtual void UpdateFailed()
        {
        }

        /// <summary>
        /// Used in StageManager's log lines.
        /// </summary>
        public virtual string Name()
        {
            return this.GetType().Name;
        }
    }

    /// <summary>
    /// Produces a hash per game-data handler key, which the sync stage reads through
    /// GameDataHashes. When GameData already holds hashes the stage finishes at once. Otherwise it
    /// hashes on a worker thread and the main thread polls the flags set by the callback.
    /// </summary>
    private class ComputeGameDataHashesStage : Stage
    {
        /// <summary>
        /// Hashes each handler and reports the whole table, or failure, through a single OnFinished
        /// call.
        /// </summary>
        public class GameDataHasher
        {
            public delegate void OnFinishedDelegate(bool success, Dictionary<string, string> hashTable);
            public OnFinishedDelegate OnFinished = null;

            private GameDataHasher() { }

            public GameDataHasher(Dictionary<string, GameDataHandlerBase> handlers)
            {
                _Handlers = handlers;
            }

            Dictionary<string, GameDataHandlerBase> _Handlers;

            /// <summary>
            /// Runs on the hashing thread, so OnFinished is invoked on that thread. An empty or
            /// null handler set counts as failure, while null handlers inside the set are skipped.
            /// </summary>
            public void DoWork()
            {
                Dictionary<string, string> hashes = new Dictionary<string, string>();

                // OnFinished is called here without a null check, so a subscriber must be attached
                // before the thread starts.
                if(_Handlers == null || _Handlers.Count == 0)
                {
                    OnFinished(false, null);
                    return;
                }

                // Any exception from a handler's ComputeHash discards every hash computed so far
                // and reports failure with a null table.
                try
                {
                    foreach(KeyValuePair<string, GameDataHandlerBase> handler in _Handlers)
                    {
                        if(handler.Value == null)
                            continue;

                        hashes[handler.Key] = handler.Value.ComputeHash();
                    }

                    // Example: handlers {"a": h1, "b": null} give {"a": h1's hash}, and "b" is
                    // absent from the table.
                    OnFinished(true, hashes);
                }
                catch(System.Exception)
                {
                    OnFinished(false, null);    
                }
            }
        }


        /// <summary>
        /// Kept for the duration of the run. The thread runs DoWork on this object.
        /// </summary>
        GameDataHasher _Hasher;
        Thread _HashingThread;

        /// <summary>
        /// Set on the hashing thread and read on the main thread in UpdateFailed, which is why it
        /// is volatile.
        /// </summary>
        volatile bool _ShowErrorDialog = false;

        bool _HasFinished = false;
        bool _HasSucceeded = false;

        /// <summary>
        /// The empty dictionary is only a starting value. It is replaced by GameData's stored
        /// hashes, the worker's table, or null on failure.
        /// </summary>
        Dictionary<string, string> _GameDataHashes = new Dictionary<string, string>();
        public Dictionary<string, string> GameDataHashes
        {
            get
            {
                return _GameDataHashes;
            }
        }

        /// <summary>
        /// Reuses GameData's hashes when present, for example after Reset, and skips the thread
        /// entirely.
        /// </summary>
        public override void Start()
        {
            if(GameData.Get().GameDataHashes != null)
            {
                _GameDataHashes = GameData.Get().GameDataHashes.Hashes;
                _HasFinished = true;
                _HasSucceeded = true;
            }
            else
            {
                _HasFinished = false;
                _HasSucceeded = false;

                // Player data is left out, so only shared game data is hashed.
                _Hasher = new GameDataHasher(GameData.Get().AllDataHandlersExcludingPlayerData);
                _Hasher.OnFinished += OnFinishedHashingGameData;

                // The subscription is made before the thread starts, so OnFinished is attached by
                // the time DoWork can call it.
                _HashingThread = new Thread(_Hasher.DoWork);
                _HashingThread.Start();
            }
        }

        /// <summary>
        /// This stage never asks to retry. After a failure it stays in the failed list until the
        /// fatal dialog's button quits.
        /// </summary>
        public override void Retry()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Runs on the hashing thread, not the main thread. The manager sees the result on its next
        /// poll of IsFinished.
        /// </summary>
        void OnFinishedHashingGameData(bool success, Dictionary<string, string> hashTable)
        {
            Cloud.Get().Log(TAG + "OnFinishedHashingGameData: " + success);

            if(!success)
            {
                _ShowErrorDialog = true;
            }

            _HasFinished = true;
            _HasSucceeded = success;
            _GameDataHashes = hashTable;
        }

        /// <summary>
        /// Shows a fatal dialog, which only quits. It keeps trying each frame until the dialog
        /// accepts the request.
        /// </summary>
        public override void UpdateFailed()
        {
            if(_ShowErrorDialog)
            {
                string errorStr = System.Convert.ToString((int)ErrorCode.ComputeGameDataHashes);
                // Example: the dialog title receives "101". A false return keeps the flag set so
                // the next frame tries again.
                _ShowErrorDialog = !Dialog.ShowFatalInitError(errorStr);
            }
        }

        public override bool IsFinished()
        {
            return _HasFinished;
        }

        public override bool HasSucceeded()
        {
            return _HasFinished && _HasSucceeded;
        }

        public override bool HasFailed()
        {
            return _HasFinished && !_HasSucceeded;
        }

        /// <summary>
        /// A hashing failure is never retried.
        /// </summary>
        public override bool ShouldRetry()
        {
            return false;
        }
    }

    /// <summary>
    /// Logs the player in through a social platform, or marks them as a device-id user.
    /// CloudAuthenticateStage reads Player and AuthenticateUsingDeviceId from it. Login is driven
    /// by SocialController events: initialised → log in → load profile → done. The last successful
    /// service type is saved in PlayerPrefs and picks the platform on later launches.
    /// </summary>
    private class SocialStage : Stage
    {
        /// <summary>
        /// PlayerPrefs key holding the int value of the last SocialServiceType that logged in. A
        /// missing key reads as -1.
        /// </summary>
        const string _LastLogintypeSaveString = "LastSocialServiceLoginType";

        SocialPlayer _Player;
        public SocialPlayer Player
        {
            get
            {
                return _Player;
            }
        }

        /// <summary>
        /// The platform this stage waits on. Initialisation events from other platforms are
        /// ignored.
        /// </summary>
        ISocialPlatform _RequiredSocialPlatform;
        /// <summary>
        /// True when the cloud login should use the device's identifier instead of a social
        /// profile.
        /// </summary>
        bool _AuthenticateUsingDeviceId = false;
        public bool AuthenticateUsingDeviceId
        {
            get
            {
                return _AuthenticateUsingDeviceId;
            }
        }

        bool _HasFinished = false;
        bool _HasSucceeded = false;
        bool _ShouldRetry = false;
        /// <summary>
        /// Counts failed logins on Android and other non-iOS platforms, and is never reset. Once it
        /// is above zero, outside the editor, Start opens the platform selector instead of logging
        /// in automatically.
        /// </summary>
        int _RetryCounter = 0;

        /// <summary>
        /// Subscribes to the SocialController events first, then picks a platform. The choice is,
        /// in order: the selector screen after a failure, the saved last login type, then the debug
        /// or GPGS default.
        /// </summary>
        public override void Start()
        {
            _HasFinished = false;
            _HasSucceeded = false;
            _ShouldRetry = false;

            // Both handlers that finish the stage (failure and profile loaded) remove these
            // subscriptions, so a retry that calls Start again starts with one set.
            SocialController.Get().OnServiceInitialized += OnServiceInit;
            SocialController.Get().OnServiceLoggedIn += OnServiceLogin;
            SocialController.Get().OnServiceLogInFailed += OnServiceLoginFailed;
            SocialController.Get().OnServiceProfileDataLoaded += OnServiceProfileLoaded;

			// Cleared so that the fallback below runs when neither the saved type nor the selector
			// chose a platform.
			_RequiredSocialPlatform = null;

			// Before we even start, check for the previous login type, so we can skip Google/FB login
			// and go straight to device authentiation if they were using guest login last time.
			int lastSocialLoginType = PlayerPrefs.GetInt(_LastLogintypeSaveString, -1);
			
			// Should only be hit after login failure, or rare permissions error situations
			if(_RetryCounter > 0 && !Application.isEditor)
			{
				// On this path the stage waits for OnSocialPlatformSelected. No platform is
				// initialised here.
				SocialSelectorScreen.Get().OpenScreen(
					OnSocialPlatformSelected,
					SocialSelectorScreen.SupportedSocialPlatforms.Google,
					SocialSelectorScreen.SupportedSocialPlatforms.GooglePlus
				);
				return;
			}
			else if (lastSocialLoginType != -1)
			{
				// A saved type with no matching case (any value not listed) leaves the platform
				// null, and the default below is used.
				switch((SocialServiceType)lastSocialLoginType)
				{
				case SocialServiceType.GPGS:
					_RequiredSocialPlatform = SocialController.Get().GetGPGS();
					break;
				case SocialServiceType.AndroidEmailAuth:
					_RequiredSocialPlatform = SocialController.Get().GetAndroidEmailAuth();
					break;
				case SocialServiceType.GameCenter:
					_RequiredSocialPlatform = SocialController.Get().GetGameCenter();
					break;
				case SocialServiceType.Facebook:
					_RequiredSocialPlatform = SocialController.Get().GetFacebook();
					break;
				// A saved None means the last session used guest login. The stage succeeds at once
				// with device-id authentication, and no platform is initialised.
				case SocialServiceType.None:
					_HasFinished = true;
					_HasSucceeded = true;
					_RequiredSocialPlatform = null;
					_AuthenticateUsingDeviceId = true;
					return;
				}
			}

			// No platform chosen yet, fall back to the default one
            if(_RequiredSocialPlatform == null)
            {
				// Read through the static handler reference set in GameInitalizationHandler.Start.
				if (GameInitalizationHandler.Stage.InitalizationHandler._UseDebugSocialController)
				{
					_RequiredSocialPlatform = SocialController.Get().GetDebug();
				}
				else
				{
					_RequiredSocialPlatform = SocialController.Get().GetGPGS();
				}
            }

            // Every non-debug login also initialises the Facebook service if it exists and has not
            // been set up yet.
            if(_RequiredSocialPlatform.GetSocialServiceType() != SocialServiceType.Debug)
            {
                // Skipped when that service already reports itself initialised.
                if(SocialController.Get().GetFacebook() != null && !SocialController.Get().GetFacebook().IsInitialized())
                    SocialController.Get().GetFacebook().Initialize();
            }

            // Initalize everything we're using
            _RequiredSocialPlatform.Initialize();
        }

        public override void Retry()
        {
            Start();
        }

        /// <summary>
        /// Called by the selector screen. Unlisted choices leave the platform null, which logs an
        /// error and restarts the stage, reopening the selector because the retry counter is above
        /// zero.
        /// </summary>
        void OnSocialPlatformSelected(SocialSelectorScreen.SupportedSocialPlatforms platform)
        {
            switch(platform)
            {
                case SocialSelectorScreen.SupportedSocialPlatforms.Google :
                _RequiredSocialPlatform = SocialController.Get().GetAndroidEmailAuth();
                    break;
                case SocialSelectorScreen.SupportedSocialPlatforms.GooglePlus :
                    _RequiredSocialPlatform = SocialController.Get().GetGPGS();
                    break;
                case SocialSelectorScreen.SupportedSocialPlatforms.GameCenter :
                    _RequiredSocialPlatform = SocialController.Get().GetGameCenter();
                    break;
                case SocialSelectorScreen.SupportedSocialPlatforms.Facebook :
                    _RequiredSocialPlatform = SocialController.Get().GetFacebook();
                    break;
            }

            // Once initialised, the platform's OnServiceInitialized event continues the normal
            // login chain.
            if(_RequiredSocialPlatform != null)
                _RequiredSocialPlatform.Initialize();
            else
            {
                Debug.LogError(TAG + "Failed to acquire social platform!");
                Retry();
            }
        }

        /// <summary>
        /// Only the chosen platform's initialisation starts a login, so the Facebook service
        /// initialised alongside it does not log in here.
        /// </summary>
        void OnServiceInit(ISocialPlatform controller)
        {
            // Ignore if needed
            if(_RequiredSocialPlatform.GetSocialServiceType() != controller.GetSocialServiceType())
                return;

            Cloud.Get().Log("OnServiceInit");
            controller.Login();
        }

        /// <summary>
        /// No type check here, so a login event from any platform loads that platform's profile.
        /// </summary>
        void OnServiceLogin(ISocialPlatform controller)
        {
            Cloud.Get().Log("OnServiceLogin " + controller.GetSocialServiceType());
            controller.LoadUserProfile();
        }

        /// <summary>
        /// Marks the stage failed and removes the event handlers. What follows depends on the
        /// runtime platform: Android retries straight away, iPhone falls back to guest login and
        /// succeeds, and other platforms wait for the error dialog.
        /// </summary>
        void OnServiceLoginFailed(ISocialPlatform controller)
        {
            Cloud.Get().Log("OnServiceLoginFailed " + controller.GetSocialServiceType());
            SocialController.Get().OnServiceInitialized -= OnServiceInit;
            SocialController.Get().OnServiceLoggedIn -= OnServiceLogin;
            SocialController.Get().OnServiceLogInFailed -= OnServiceLoginFailed;
            SocialController.Get().OnServiceProfileDataLoaded -= OnServiceProfileLoaded;

            // The stage is failed here unless the iPhone branch below turns it into a success.
            _HasFinished = true;
            _HasSucceeded = false;

            // Android asks to retry without a dialog. The raised counter makes the retry open the
            // platform selector, except in the editor.
            if(Application.platform == RuntimePlatform.Android)
            {
                _ShouldRetry = true;
                ++_RetryCounter;
                return;
            }

            // On iPhone the failure becomes a guest login, and saving None makes the next launch
            // skip social login entirely.
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _HasSucceeded = true;
                _AuthenticateUsingDeviceId = true;

				PlayerPrefs.SetInt(_LastLogintypeSaveString, (int)SocialServiceType.None);
                return;
            }

            // The retry flag is only set when the user presses the dialog button. Until then the
            // stage stays in the failed list.
            Dialog.ShowSocialLoginError(controller.GetSocialServiceType(), (bool dialogResult) =>
            {
                _ShouldRetry = true;
                ++_RetryCounter;
            });
        }

        /// <summary>
        /// The last step of a successful login. It keeps the profile for CloudAuthenticateStage,
        /// removes the event handlers and records the service so the next launch uses it again.
        /// </summary>
        void OnServiceProfileLoaded(ISocialPlatform controller)
        {
            Cloud.Get().Log("OnServiceProfileLoaded");

            _Player = controller.PlayerInfo;

            SocialController.Get().OnServiceInitialized -= OnServiceInit;
            SocialController.Get().OnServiceLoggedIn -= OnServiceLogin;
            SocialController.Get().OnServiceLogInFailed -= OnServiceLoginFailed;
            SocialController.Get().OnServiceProfileDataLoaded -= OnServiceProfileLoaded;

            _HasFinished = true;
            _HasSucceeded = true;

			// Saved as the int value of the enum, which Start casts back through the switch on
			// lastSocialLoginType.
			PlayerPrefs.SetInt(_LastLogintypeSaveString, (int)controller.GetSocialServiceType());
        }
 
        public override bool IsFinished()
        {
            return _HasFinished;
        }
 
        public override bool HasSucceeded()
        {
            return _HasFinished && _HasSucceeded;
        }
 
        public override bool HasFailed()
        {
            return _HasFinished && !_HasSucceeded;
        }

        public override bool ShouldRetry()
        {
            return _ShouldRetry;
        }
    }

    /// <summary>
    /// Initialises the cloud connection once. Success is an initialisation result equal to the
    /// value cast from 100. Any other result is reported through the dialog that matches its code.
    /// </summary>
    private class CloudInitStage : Stage
    {
        /// <summary>
        /// Starts as FATAL so the stage does not report success before a result has arrived.
        /// </summary>
        DalviVex.GCRetCode _Result = DalviVex.GCRetCode.FATAL;
        bool _HasFinished = false;
        bool _ShouldRetry = false;
        bool _ShowErrorDialog = false;

        public override void Start()
        {
            _HasFinished = false;
            _ShouldRetry = false;
            _ShowErrorDialog = false;

            // If the cloud is already initialised, for example after Reset, the stage succeeds at
            // once without calling Initalise again.
            if(Cloud.Get().IsInitalised() == false)
            {
                Cloud.Get().Initalise(OnCloudInitalize);
            }
            else
            {
                _HasFinished = true;
                _Result = (DalviVex.GCRetCode)100;
            }
        }

        public override void Retry()
        {
            Start();
        }

        /// <summary>
        /// Stores the result. Any result other than the success value turns on the error dialog for
        /// UpdateFailed.
        /// </summary>
        void OnCloudInitalize(DalviVex.GCRetCode result)
        {
            Cloud.Get().Log("GameInitalizationHandler: OnCloudInitalize: " + result);

            _Result = result;
            _HasFinished = true;
            _ShowErrorDialog = !HasSucceeded();
        }

        /// <summary>
        /// Picks the dialog from the result code. Session codes use the priority dialogs that reset
        /// or quit, a version mismatch can only quit, and any other code offers a retry.
        /// </summary>
        public override void UpdateFailed()
        {
            if(_ShowErrorDialog)
            {
                bool showing = false;

                switch(_Result)
                {
                    case DalviVex.GCRetCode.SESSION_EXPIRED:
                        showing = Dialog.ShowCloudSessionExpired();
                        break;
                    case DalviVex.GCRetCode.SESSION_INVALID:
                        showing = Dialog.ShowCloudSessionInvalid();
                        break;
                    // A version error is never retried. Its dialog's only button quits.
                    case DalviVex.GCRetCode.NETWORK_CLIENTVERSION_INVALID:
                        string iErrStr = string.Format("{0}{1}", (int)ErrorCode.CloudInit, (int)_Result);
                        showing = Dialog.ShowInvalidClientVersionError(iErrStr);
                        _ShouldRetry = false;
                        break;
                    default:
                        // Example: code 102 followed by the result's int value, so a result of 5
                        // shows as "1025".
                        string errStr = string.Format("{0}{1}", (int)ErrorCode.CloudInit, (int)_Result);
                        showing = Dialog.ShowCloudConnectionError(errStr, (bool dialogResult) =>
                        {
                            _ShouldRetry = true;
                        });
                        break;
                }

                _ShowErrorDialog = !showing;
            }
        }

        public override bool IsFinished()
        {
            return _HasFinished;
        }

        public override bool HasSucceeded()
        {
            return _HasFinished && _Result == (DalviVex.GCRetCode)100;
        }

        public override bool HasFailed()
        {
            return _HasFinished && _Result != (DalviVex.GCRetCode)100;
        }

        public override bool ShouldRetry()
        {
            return _ShouldRetry;
        }
    }

    /// <summary>
    /// Creates or logs into the cloud user from the social stage's outcome, using the device id for
    /// guest logins or the profile id and service type otherwise. An existing session is logged out
    /// first, and the stage then starts over.
    /// </summary>
    private class CloudAuthenticateStage : Stage
    {
        CloudUser _User;
        public CloudUser User
        {
            get
            {
                return _User;
            }
        }

        DalviVex.GCRetCode _Result;
        bool _HasFinished = false;
        bool _ShouldRetry = false;
        bool _ShowErrorDialog = false;

        /// <summary>
        /// Must have SocialStage as a dependency: FindDependancy throws otherwise.
        /// </summary>
        public override void Start()
        {
            // The social stage has already succeeded, because the manager only starts this stage
            // once every dependency has.
            SocialStage social = FindDependancy<SocialStage>();

            _HasFinished = false;
            _ShouldRetry = false;
            _ShowErrorDialog = false;


            DalviVex.GCLogInType type = DalviVex.GCLogInType.NEW;
            string id = string.Empty;
            string extraAuthToken = string.Empty;

            // Guest logins send the device's unique identifier with the DEVICEID login type.
            // Player is not read on this path.
            if(social.AuthenticateUsingDeviceId)
            {
                type = DalviVex.GCLogInType.DEVICEID;
                id = SystemInfo.deviceUniqueIdentifier;
            }
            else
            {
                // Maps the social service to a cloud login type. Only the Facebook branch also
                // sends an access token, and an unlisted service throws NotSupportedException.
                switch(social.Player.UserProfile.Service)
                {
                    case SocialServiceType.GPGS:
                        type = DalviVex.GCLogInType.GOOGLE;
                        break;
                    case SocialServiceType.Facebook:
                        type = DalviVex.GCLogInType.FACEBOOK;   
                        extraAuthToken = SocialController.Get().GetFacebook().AccessToken;
                        break;
                    case SocialServiceType.GameCenter:
                        type = DalviVex.GCLogInType.APPLE;
                        break;
                    case SocialServiceType.AndroidEmailAuth:
                        type = DalviVex.GCLogInType.NEW;
                        break;
                    case SocialServiceType.Debug:
                        type = DalviVex.GCLogInType.NEW;
                        break;
                    default:
                        throw new System.NotSupportedException();
                }

                // For a social login the profile's ID is the id sent to the cloud.
                id = social.Player.UserProfile.ID;
            }
            
            // Logging out first means the authentication always runs with the current social
            // identity. OnCloudLogout calls Retry, and this time the else branch authenticates.
            if(Cloud.Get().IsAuthenticated())
            {
                CloudUserRequest.LogOut(OnCloudLogout);
            }
            else
            {
                CloudUserRequest.CreateOrAuthenticate(type, id, extraAuthToken, OnCloudAuthenticate);
            }
        }

        public override void Retry()
        {
            Start();
        }

        /// <summary>
        /// A FINISHED logout restarts the stage so it can authenticate. Any other result fails the
        /// stage with that code.
        /// </summary>
        void OnCloudLogout(DalviVex.GCRetCode result)
        {
            if(result == DalviVex.GCRetCode.FINISHED)
            {
                Retry();
            }
            else
            {
                _Result = result;
                _HasFinished = true;
                _ShowErrorDialog = !HasSucceeded();
            }
        }

        /// <summary>
        /// On success the authenticated user is copied from the cloud so later code can read User.
        /// On failure UpdateFailed shows the dialog.
        /// </summary>
        void OnCloudAuthenticate(DalviVex.GCRetCode result)
        {
            Cloud.Get().Log("GameInitalizationHandler: OnCloudAuthenticate: " + result);

            _Result = result;
            _HasFinished = true;
            _ShowErrorDialog = !HasSucceeded();

            if(HasSucceeded())
                _User = Cloud.Get().AuthenticatedUser;
        }

        /// <summary>
        /// Like CloudInitStage's handler, except that a general error uses the auth-error dialog.
        /// That dialog shares its type with connection errors, so one retry press answers both.
        /// </summary>
        public override void UpdateFailed()
        {
            if(_ShowErrorDialog)
            {
                bool showing = false;

                switch(_Result)
                {
                    case DalviVex.GCRetCode.SESSION_EXPIRED:
                        showing = Dialog.ShowCloudSessionExpired();
                        break;
                    case DalviVex.GCRetCode.SESSION_INVALID:
                        showing = Dialog.ShowCloudSessionInvalid();
                        break;
                    default:
                        string errStr = string.Format("{0}{1}", (int)ErrorCode.CloudAuthenticate, (int)_Result);
                        showing = Dialog.ShowCloudAuthError(errStr, (bool dialogResult) =>
                        {
                            _ShouldRetry = true;
                        });
                        break;
                }

                _ShowErrorDialog = !showing;
            }
        }

        public override bool IsFinished()
        {
            return _HasFinished;
        }

        public override bool HasSucceeded()
        {
            return _HasFinished && _Result == DalviVex.GCRetCode.FINISHED;
        }

        public override bool HasFailed()
        {
            return _HasFinished && _Result != DalviVex.GCRetCode.FINISHED;
        }

        public override bool ShouldRetry()
        {
            return _ShouldRetry;
        }
    }

    /// <summary>
    /// Downloads game data that differs from the local copy. First it fetches the cloud hash table.
    /// CompareHashTables returns the keys to fetch in a batch, and each fetched entry is loaded
    /// into its data handler, with its local hash updated. After a failed batch, a retry fetches
    /// only the keys that failed.
    /// </summary>
    private class CloudSyncGameDataStage : Stage
    {
        DalviVex.GCRetCode _Result;
        bool _HasFinished = false;
        bool _ShouldRetry = false;
        bool _ShowErrorDialog = false;

        /// <summary>
        /// Once the hash table has been read, Start retries only _FailedRequests instead of
        /// fetching the table again.
        /// </summary>
        bool _HasHashTable = false;

        Dialog.Type _DialogType;

        /// <summary>
        /// Cloud hashes by key. When an entry is loaded, its hash is copied from here into
        /// GameData's hash store.
        /// </summary>
        Dictionary<string, string> _CloudHashes = new Dictionary<string, string>();

        /// <summary>
        /// Keys to fetch again on the next Start. Filled when a batch request fails.
        /// </summary>
        List<string> _FailedRequests = new List<string>();

        /// <summary>
        /// The hash table is cleared only when it will be fetched again.
        /// </summary>
        public override void Start()
        {
            if(!_HasHashTable)
                _CloudHashes.Clear();

            _HasFinished = false;
            _ShouldRetry = false;
            _ShowErrorDialog = false;

            // Which request is made depends on whether an earlier attempt already got the hash
            // table.
            if(!_HasHashTable)
                CloudDataRequest.GetGameData("GameDataHashTable", GetGameDataHashTableResponse);
            else
                CloudDataBatchRequest.GetGameData(_FailedRequests, GetGameDataResponse);
        }

        public override void Retry()
        {
            Start();
        }

        /// <summary>
        /// Handles the hash-table response. On FINISHED it parses the table and either fetches the
        /// differing keys or finishes. A 404 counts as success with nothing to sync. Any other code
        /// fails the stage, and the table is fetched again on retry.
        /// </summary>
        void GetGameDataHashTableResponse(DalviVex.GCRetCode result, string key, string data)
        {
            _Result = result;
            if(_Result == DalviVex.GCRetCode.FINISHED)
            {
                _HasHashTable = true;

                // DESERIALIZE GAME DATA
                try
                {
                    // The hash table is a JSON object of string keys to string hashes. Any parse
                    // error fails the stage with a fatal error.
                    JObject parsedData = JObject.Parse(data);
                    _CloudHashes = parsedData.ToObject<Dictionary<string, string>>();
                }
                catch(System.Exception e)
                {
                    // The fatal data dialog is shown directly, and _ShowErrorDialog stays false,
                    // so UpdateFailed adds no second dialog. The only way on is the quit button.
                    _Result = DalviVex.GCRetCode.FATAL;
                    _HasFinished = true;

                    Cloud.Get().LogError("Failed to deserialize: GameDataHashTable");
                    // Example: code 104 and sub-code 1 give "104-1".
                    string errStr = string.Format("{0}-{1}", System.Convert.ToString((int)ErrorCode.CloudSyncGameData), 1);
                    Dialog.ShowCloudDataError(errStr);

                    Debug.LogException(e);

                    return;
                }

                // An empty result finishes the stage at once with _Result still FINISHED.
                // Otherwise the batch response decides the outcome.
                List<string> difference = CompareHashTables(_CloudHashes);

                if(difference.Count > 0)
                {
                    CloudDataBatchRequest.GetGameData(difference, GetGameDataResponse);
                }
                else
                {
                    _HasFinished = true;
                }
            }
            // 404, requested data does not exist
            else if(_Result == (DalviVex.GCRetCode)404)
            {
                // The 404 is rewritten to FINISHED so HasSucceeded is true and the dependants can
                // start.
                _Result = DalviVex.GCRetCode.FINISHED;
                _HasFinished = true;
            }
            else
            {
                _HasFinished = true;
                _ShowErrorDialog = true;

                // Cleared so that the retry fetches the hash table again instead of a batch.
                _HasHashTable = false;
            }
        }

        /// <summary>
        /// Handles a batch of game-data entries. On full success each known key is loaded into its
        /// handler. On partial failure the successful keys are loaded and the failed keys are kept
        /// for a retry. A load that fails to parse is fatal.
        /// </summary>
        void GetGameDataResponse(bool success, Dictionary<string, DalviVex.GCRetCode> results, Dictionary<string, string> data)
        {
            Dictionary<string, GameDataHandlerBase> handlers = GameData.Get().AllDataHandlersExcludingPlayerData;
            if(success)
            {
                bool deserializeFail = false;
                // Keys with no handler are skipped without error.
                foreach(KeyValuePair<string, string> row in data)
                {
                    if(!handlers.ContainsKey(row.Key))
                        continue;

                    // Loading stops at the first entry that fails to parse, and that key's hash is
                    // not updated.
                    bool jsonSuccess = GameDataHandlerBase.PopulateFromJson(handlers[row.Key], row.Value);

                    deserializeFail |= !jsonSuccess;
                    if(deserializeFail)
                    {
                        Cloud.Get().LogError("Failed to deserialize: " + row.Key);
                        break;
                    }

                    // The local hash is only advanced after the entry has loaded, so a failed key
                    // keeps its old hash.
                    GameData.Get().GameDataHashes.UpdateKey(row.Key, _CloudHashes[row.Key]);
                }

                // A parse failure shows the fatal data dialog, and _Result becomes FATAL below, so
                // the stage fails with no retry dialog.
                if(deserializeFail)
                {
					string errStr = string.Format("{0}-{1}", System.Convert.ToString((int)ErrorCode.CloudSyncGameData), 2);
		            Dialog.ShowCloudDataError(errStr);
                }

                _Result = deserializeFail ? DalviVex.GCRetCode.FATAL : DalviVex.GCRetCode.FINISHED;
            }
            else
            {
                // Picks one code for the whole batch. Session codes take precedence, then the
                // first other non-finished code.
                _Result = ScanResultCodes(results);

                // FATAL means ordinary request failures. The successful entries are still loaded,
                // and the failed keys are recorded so the retry fetches only them.
                if(_Result == DalviVex.GCRetCode.FATAL)
                {
                    // The list is rebuilt from this response, so keys that succeeded on the retry
                    // drop out of it.
                    _FailedRequests.Clear();

                    bool deserializeFail = false;
                    foreach(KeyValuePair<string, DalviVex.GCRetCode> request in results)
                    {
                        if(request.Value != DalviVex.GCRetCode.FINISHED)
                        {
                            Cloud.Get().LogError("GameInitalizationHandler: Failed to get [" + request.Key + "]");

                            _FailedRequests.Add(request.Key);
                        }
                        else
                        {
                            bool jsonSuccess = GameDataHandlerBase.PopulateFromJson(handlers[request.Key], data[request.Key]);

                            deserializeFail |= !jsonSuccess;
                            if(deserializeFail)
                                break;

                            GameData.Get().GameDataHashes.UpdateKey(request.Key, _CloudHashes[request.Key]);
                        }
                    }

                    if(deserializeFail)
                    {
                        string errStr = System.Convert.ToString((int)ErrorCode.CloudSyncGameData);
                        Dialog.ShowCloudDataError(errStr);
                    }

                    _ShowErrorDialog = !deserializeFail;
                }
                else
                {
                    // For any other code, such as a session code, every key in the response is
                    // fetched again on retry, and the dialog follows that code.
                    _FailedRequests.Clear();
                    _FailedRequests.AddRange(results.Keys);
                    _ShowErrorDialog = true;
                }
            }

            _HasFinished = true;
        }

        /// <summary>
        /// Example: {a: FINISHED, b: FATAL, c: SESSION_EXPIRED} gives SESSION_EXPIRED because of
        /// the first loop. {a: FINISHED, b: FATAL} gives FATAL. All FINISHED gives FINISHED.
        /// </summary>
        DalviVex.GCRetCode ScanResultCodes(Dictionary<string, DalviVex.GCRetCode> results)
        {
            foreach(KeyValuePair<string, DalviVex.GCRetCode> result in results)
            {
                if(result.Value == DalviVex.GCRetCode.SESSION_EXPIRED || result.Value == DalviVex.GCRetCode.SESSION_INVALID)
                    return result.Value;
            }

            foreach(KeyValuePair<string, DalviVex.GCRetCode> result in results)
            {
                if(result.Value != DalviVex.GCRetCode.FINISHED)
                    return result.Value;
            }

            return DalviVex.GCRetCode.FINISHED;
        }

        /// <summary>
        /// Needs ComputeGameDataHashesStage as a dependency, because FindDependancy throws without
        /// it. The list returned is what GetGameDataHashTableResponse fetches.
        /// </summary>
        List<string> CompareHashTables(Dictionary<string, string> cloudHashes)
        {
            ComputeGameDataHashesStage gameDataHashStage = FindDependancy<ComputeGameDataHashesStage>();
            Dictionary<string, string> inGameData = gameDataHashStage.GameDataHashes;
            List<string> conflicts = new List<string>();
            return conflicts;
        }

        /// <summary>
        /// Same dialog choice as the other cloud stages. A general error offers a retry, which uses
        /// _HasHashTable to decide between the table and the failed keys.
        /// </summary>
        public override void UpdateFailed()
        {
            if(_ShowErrorDialog)
            {
                bool showing = false;

                switch(_Result)
                {
                    case DalviVex.GCRetCode.SESSION_EXPIRED:
                        showing = Dialog.ShowCloudSessionExpired();
                        break;
                    case DalviVex.GCRetCode.SESSION_INVALID:
                        showing = Dialog.ShowCloudSessionInvalid();
                        break;
                    default:
                        string errStr = string.Format("{0}{1}", (int)ErrorCode.CloudSyncGameData, (int)_Result);
                        showing = Dialog.ShowCloudConnectionError(errStr, (bool dialogResult) =>
                        {
                            _ShouldRetry = true;
                        });
                        break;
                }

                _ShowErrorDialog = !showing;
            }
        }

        public override bool IsFinished()
        {
            return _HasFinished;
        }

        public override bool HasSucceeded()
        {
            return _HasFinished && _Result == DalviVex.GCRetCode.FINISHED;
        }

        public override bool HasFailed()
        {
            return _HasFinished && _Result != DalviVex.GCRetCode.FINISHED;
        }

        public override bool ShouldRetry()
        {
            return _ShouldRetry;
        }
    }

    /// <summary>
    /// Reads the player's save from cloud storage and hands it to the save controller to
    /// deserialise. The stage finishes with the read error, or with the result of deserialising.
    /// </summary>
    private class LoadUserDataStage : Stage
    {
        DalviVex.GCRetCode _Result = DalviVex.GCRetCode.FATAL;
        bool _HasFinished = false;
        bool _ShouldRetry = false;
        bool _ShowErrorDialog = false;
 
        public override void Start()
        {
            _HasFinished = false;
            _ShouldRetry = false;
            _ShowErrorDialog = false;

            GameSaveController.Get().ReadFromCloudStorage(OnReadSaveData);
        }

        public override void Retry()
        {
            Start();
        }

        /// <summary>
        /// A successful read finishes only when the deserialise callback reports, and that result
        /// decides success. A failed read turns on the error dialog.
        /// </summary>
        void OnReadSaveData(DalviVex.GCRetCode result, JsonSaveData data)
        {
            if(result == DalviVex.GCRetCode.FINISHED)
            {
                // Deserialisation reports asynchronously. Until it does, IsFinished stays false
                // and the manager keeps polling.
                GameSaveController.Get().Deserialize(data, delegate(DalviVex.GCRetCode deserializeResult)
                {
                    _HasFinished = true;
                    _Result = deserializeResult;
                });
            }
            else
            {
                // The read error code decides which dialog UpdateFailed shows.
                _HasFinished = true;
                _Result = result;
                _ShowErrorDialog = true;
            }
        }

        /// <summary>
        /// Same dialog choice as the other cloud stages, with the LoadUserDataStage code as the
        /// prefix of the error string.
        /// </summary>
        public override void UpdateFailed()
        {
            if(_ShowErrorDialog)
            {
                bool showing = false;

                switch(_Result)
                {
                    case DalviVex.GCRetCode.SESSION_EXPIRED:
                        showing = Dialog.ShowCloudSessionExpired();
                        break;
                    case DalviVex.GCRetCode.SESSION_INVALID:
                        showing = Dialog.ShowCloudSessionInvalid();
                        break;
                    default:
                        string errStr = string.Format("{0}{1}", (int)ErrorCode.LoadUserDataStage, (int)_Result);
                        showing = Dialog.ShowCloudConnectionError(errStr, (bool dialogResult) =>
                        {
                            _ShouldRetry = true;
                        });
                        break;
                }

                _ShowErrorDialog = !showing;
            }
        }

        public override bool IsFinished()
        {
            return _HasFinished;
        }

        public override bool HasSucceeded()
        {
            return _HasFinished && _Result == DalviVex.GCRetCode.FINISHED;
        }

        public override bool HasFailed()
        {
            return _HasFinished && _Result != DalviVex.GCRetCode.FINISHED;
        }

        public override bool ShouldRetry()
        {
            return _ShouldRetry;
        }
    }

    /// <summary>
    /// Sends the post-auth message and acts on the server's reply. If play is not permitted it
    /// waits the reply's waitTime and sends the message again. If it is permitted it stores
    /// received defense history as local messages and succeeds. Errors use the shared dialogs.
    /// </summary>
    private class OnConnectedStage : Stage
	{
        /// <summary>
        /// Filled from the reply's JSON by field name. Fields absent from the reply keep their
        /// defaults, so waitTime stays 240.
        /// </summary>
        private class PostAuthResponse
        {
            public bool gamePermitted;
            public CloudMultiplayer.BattleDefenseInfo[] dhistory;
            public CloudMultiplayer.BattleResult uainfo;
            public int waitTime                         = 240;
        }

        /// <summary>
        /// Passed to the waiting popup as its time argument, separate from the reply's waitTime.
        /// </summary>
        const int MAX_WAIT_TIME = 240;

        bool _Finished;
        bool _Succeeded;
        bool _ShouldRetry;
        /// <summary>
        /// True while waiting for the server to permit play. Update counts down and sends the
        /// message again.
        /// </summary>
        bool _Wait;
        /// <summary>
        /// Seconds left before the next attempt, lowered by the frame time in Update.
        /// </summary>
        float _RetryTime;

        bool _ShowErrorDialog = false;

        DalviVex.GCRetCode _Result = DalviVex.GCRetCode.FATAL;

        public override bool IsFinished()
        {
            return _Finished;
        }

        public override bool HasSucceeded()
        {
            return _Succeeded;
        }

        public override bool HasFailed()
        {
            return !_Succeeded;
        }

        public override bool ShouldRetry()
        {
            return _ShouldRetry;
        }

        /// <summary>
        /// Sends the POST_AUTH message, whose reply arrives through GameMessageResponse, and clears
        /// the finished flags so the manager keeps polling.
        /// </summary>
        public override void Start()
        {
			// Prepare our message
			CloudGameMessage msg = new CloudGameMessage
			(
				CloudGameMessage.Type.POST_AUTH,
				new CloudGameMessage.GameMessageResponseDelegate(GameMessageResponse)
			);

			// Send our message to the game server
			msg.Send();

            // _Succeeded is not reset here. It only changes in GameMessageResponse.
            _Finished = false;
            _ShouldRetry = false;

            _ShowErrorDialog = false;
        }

		/// <summary>
		/// Handles the reply. An error code fails the stage. A reply that is not a string, or fails
		/// to parse, shows the fatal data dialog and leaves the stage unfinished. A not-permitted
		/// reply starts a wait, and a permitted reply imports the messages and succeeds.
		/// </summary>
		private void GameMessageResponse(CloudGameMessage.Type type, DalviVex.GCRetCode code, object data)
		{
            _Result = code;
			// The waiting popup is closed so the error dialog is not shown behind it.
			if(code != DalviVex.GCRetCode.FINISHED)
			{
                _ShowErrorDialog = true;

				_Finished = true;
				_Succeeded = false;

                if(WaitingPopupScreen.Get().IsOpenedOrOpening) WaitingPopupScreen.Get().CloseScreen();
				return;
			}

            bool parseError = false;
            PostAuthResponse postAuthObj = null;
            if(code == DalviVex.GCRetCode.FINISHED)
            {   
                try
                {
                    // A reply that is not a string leaves json null, and it is then handled like a
                    // parse error.
                    JObject json = data is string ? JObject.Parse(data as string) : null;
                    if(json != null)
                        postAuthObj = (PostAuthResponse)json.ToObject<PostAuthResponse>();
                }
                catch(System.Exception e)
                {
                    parseError = true;
                    string errStr = System.Convert.ToString((int)ErrorCode.OnConnected);
                    Dialog.ShowCloudDataError(errStr);
                    Debug.LogException(e);
                }
            }

            // On this path _Finished stays false, so the stage stays in the running list while the
            // fatal dialog waits for the quit button.
            if(parseError || postAuthObj == null)
            {
                string errStr = System.Convert.ToString((int)ErrorCode.OnConnected);
                Dialog.ShowCloudDataError(errStr);
            }
			// Set a wait if game not permitted
			else if(!postAuthObj.gamePermitted)
			{
				// The stage stays unfinished and running, so StageManager keeps calling Update,
				// which counts down _RetryTime. Example: waitTime 30 means the message is sent
				// again after about 30 seconds of frames.
				_Wait = true;
				_RetryTime = postAuthObj.waitTime;

                // The popup only opens once, so repeated waits reuse the screen that is already
                // open.
                if(!WaitingPopupScreen.Get().IsOpenedOrOpening) WaitingPopupScreen.Get().OpenScreen("Other player has visited your base.\nPlease wait...", MAX_WAIT_TIME);
			}
			else
			{
                // Without the messages controller the history is skipped, and the stage still
                // succeeds.
                StandardWebMessagesController mc = StandardWebMessagesController.Get();
                if (mc != null)
                {
                    //Load the local values.
                    mc.LoadMPResultMessages();
                    
                    //Grab the received ones from the server.
                    if (postAuthObj.dhistory != null)
                    {
                        //Convert and add them to the web messages controller.
                        foreach (CloudMultiplayer.BattleDefenseInfo info in postAuthObj.dhistory)
                        {
                            // Each entry's lost coins and scrap become the loot of one result
                            // message.
                            SoftCurrency loot = new SoftCurrency();
                            loot._Coins = info.lostCoins;
                            loot._Resources = info.lostScrap;
                            
                            WebMessageMPResult message = new WebMessageMPResult
                                (info.attackerName, info.victory, loot, info.id, info.time);
                            StandardWebMessagesController.Get().AddMessage(message);
                        }
                        
                        // Old messages are removed before saving, so the saved list holds only
                        // what remains.
                        mc.RemoveOldMessages();
                        // Server history is cleared only after a successful local save, so a
                        // failed save leaves it on the server.
                        if (mc.SaveMPResultMessages() == true)
                        {
                            //Only clear the order from the server if the new ones were saved.
                            CloudMultiplayer.Get().ClearAllDefenseHistory();
                            Debug.Log("Web messages saved locally. Messages removed from the server.");
                        }
                    }
                }

                if(WaitingPopupScreen.Get().IsOpenedOrOpening) WaitingPopupScreen.Get().CloseScreen();
				_Finished = true;
				_Succeeded = true;
			}
		}

        public override void Retry()
        {
            Start();
        }

        /// <summary>
        /// Counts down the wait set by a not-permitted reply. When the time runs out it clears the
        /// wait and calls Retry, which sends the message again.
        /// </summary>
        public override void Update()
        {
            if(_Wait)
            {
                _RetryTime -= Time.deltaTime;
                if(_RetryTime <= 0.0f)
                {
                    _Wait = false;
                    Retry();
                }
            }
        }
 
        /// <summary>
        /// Same dialog choice as the other cloud stages, with the OnConnected code as the prefix.
        /// The retry button resends the post-auth message through Retry.
        /// </summary>
        public override void UpdateFailed()
        {
            if(_ShowErrorDialog)
            {
                bool showing = false;

                switch(_Result)
                {
                    case DalviVex.GCRetCode.SESSION_EXPIRED:
                        showing = Dialog.ShowCloudSessionExpired();
                        break;
                    case DalviVex.GCRetCode.SESSION_INVALID:
                        showing = Dialog.ShowCloudSessionInvalid();
                        break;
                    default:
                        string errStr = string.Format("{0}{1}", (int)ErrorCode.OnConnected, (int)_Result);
                        showing = Dialog.ShowCloudConnectionError(errStr, (bool dialogResult) =>
                        {
                            _ShouldRetry = true;
                        });
                        break;
                }

                _ShowErrorDialog = !showing;
            }
        }
    }

}
}
