/*
 * Singleton MonoBehaviour that picks a save back end at startup and forwards each IGameSave call
 * to it. Awake keeps the first instance across scene loads and adds either the PlayerPrefs client
 * for offline saves or the cloud client. It then creates the periodic save timer and hooks the
 * app's background event. With the offline client the save is marked ready at once; with the cloud
 * client, readiness waits for Deserialize to report through OnSaveDataDeserialized. Cloud writes
 * come from callers, from the timer and from backgrounding, and all of them pass through
 * SerializeToCloudStorage, which allows one write at a time and only while writes are enabled.
 */
using UnityEngine;
using Quanolix.Utility;

namespace Our
{
    public class GameSaveController : MonoBehaviour, ICloudGameSave, IGameSave
    {
        private const string TAG = "GameSaveController: ";// Used for debug logging.

        /// <summary>
        /// Set by the first Awake; Get returns null before that.
        /// </summary>
        private static GameSaveController _Instance;

        [SerializeField]
        protected string _SaveEncodeKey;

        [SerializeField]
        [Tooltip("Check this option to use default DEBUG save, data will be stored localy.")]
        protected bool _UseOfflineSave = true;

        [SerializeField]
        [Tooltip("Offline:Check this option to RESET ALL SAVE data to default every time you run the game.")]
        protected bool _CleanSave = true;

        [Header("Saved DIR: TakeCoverRoot/JSONSaveData/")]
        [SerializeField]
        [Tooltip("Filename of JSON file for storing/loading of save gata.")]
        protected string _SaveFilename = "savedump";

        [SerializeField]
        [Tooltip("Offline:Whether to restore game state from external save dump file.")]
        protected bool _LoadSaveDump = false;

        /// <summary>
        /// The component added in InstantiateGameSave; the IGameSave members forward to it, so
        /// calling them before Awake dereferences null.
        /// </summary>
        protected IGameSave _CurrentGameSave;
        private bool _IsGameSaveReady = false;

        /// <summary>
        /// Persistent listeners invoked on every deserialize result; unlike the immediate callback,
        /// this delegate is never cleared.
        /// </summary>
        public OnDeserializeSaveDataDelegate _OnSaveDataDeserialized;
        /// <summary>
        /// One-shot callbacks collected by Deserialize and cleared after the next result.
        /// </summary>
        private OnDeserializeSaveDataDelegate _OnSaveDataDeserializedImmediateCallback;

		private SaveTimer _SaveTimer;
        private bool _WriteToCloudEnabled = false;
        /// <summary>
        /// Set while a write's callback is outstanding, so a second SerializeToCloudStorage call is
        /// skipped until the first one reports back.
        /// </summary>
        private bool _WriteToCloudInProgress = false;

        public static GameSaveController Get()
        {
            return _Instance;
        }

        public string SaveEncodeKey { get { return _SaveEncodeKey; } }
        public bool UseOfflineSave { get { return _UseOfflineSave; } }
        public bool IsGameSaveReady { get { return _IsGameSaveReady; } }

        private void Awake()
        {
            // singleton
            if (_Instance == null)
            {
                _Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate.");
                // Returns straight after destroying, so the duplicate never creates a second
                // client, timer or background handler.
                DestroyImmediate(gameObject);
                return;
            }

            // Runs before _SaveTimer is created, so nothing reached from InstantiateGameSave may
            // use the timer.
            InstantiateGameSave();

            _SaveTimer = new SaveTimer(OnSaveTimerWantsToSave);

            // Subscribed only by the instance that became the singleton.
            App.Get().OnAppEnterBackground += OnApplicationGoingToBackground;
        }

        private void InstantiateGameSave()
        {
            // test
            _CleanSave = false;
            _LoadSaveDump = false;

            // Both flags were just forced to false, so this OR leaves _UseOfflineSave at its
            // serialized value and neither reset branch below runs.
            _UseOfflineSave |= _LoadSaveDump || _CleanSave;
            if (_UseOfflineSave)
            {
                // The offline client is added as a component on this same object, so it survives
                // scene loads along with the controller.
                _CurrentGameSave = gameObject.AddComponent<DefaultGameSaveClient>();

                if (_LoadSaveDump)
                {
                    ResetSavedValuesToDefault();
                    LoadGameSaveDump(_SaveFilename);
                }
                else if (_CleanSave)
                {
                    ResetSavedValuesToDefault();
                }

                _IsGameSaveReady = true;
                // Reports success immediately; only listeners already attached to
                // _OnSaveDataDeserialized during Awake see this call.
                OnSaveDataDeserialized(DalviVex.GCRetCode.GC_OK);

                GameData.Get().InitializeGameData();
            }
            else
            {
                // On the cloud path nothing is marked ready and GameData is not initialized here;
                // readiness comes from a later Deserialize.
                _CurrentGameSave = gameObject.AddComponent<QuanolixCloudGameSaveClient>();
            }
        }

        private void Update()
        {
            // custom update for save timer.
            _SaveTimer.Update();
        }

        public void ResetSavedValuesToDefault()
        {
            _CurrentGameSave.ResetSavedValuesToDefault();
        }

        public void ReadFromCloudStorage(OnReadSaveDataDelegate callback)
        {
            // The PlayerPrefs client does not implement ICloudGameSave, so in offline mode this
            // does nothing and the callback is never called.
            ICloudGameSave cloudClient = (_CurrentGameSave as ICloudGameSave);
            if (cloudClient != null)
                cloudClient.ReadFromCloudStorage(callback);
        }

        public void SerializeToCloudStorage(OnSerializeSaveDataDelegate callback)
        {
			ICloudGameSave cloudClient = (_CurrentGameSave as ICloudGameSave);
            if (cloudClient != null)
            {
                // When writes are disabled or a write is already running, only a warning is logged
                // and the callback is never invoked.
                if (_WriteToCloudEnabled)
                {
                    if (!_WriteToCloudInProgress)
                    {
                        _WriteToCloudInProgress = true;
                        // The wrapper clears the in-progress flag before passing the result on,
                        // including when the cloud client reports an error synchronously.
                        cloudClient.SerializeToCloudStorage((DalviVex.GCRetCode result) =>
                            {
                                _WriteToCloudInProgress = false;
                                callback.Invoke(result);
                            }
                        );
                    }
                    else
                    {
                        Debug.LogWarning(TAG + "SerializeToCloudStorage did not save as we are already writting.");
                    }
                }
                else
                {
                    Debug.LogWarning(TAG + "SerializeToCloudStorage did not save as writing to cloud is disabled.");
                }
            }
        }

        public void Deserialize(JsonSaveData data, OnDeserializeSaveDataDelegate callback)
        {
            // Added with +=, so several callers waiting at once are each notified by the next
            // result.
            _OnSaveDataDeserializedImmediateCallback += callback;

            // Without a cloud client there is nothing to resolve, so the result is GC_OK right
            // away and the data is ignored.
            ICloudGameSave cloudClient = (_CurrentGameSave as ICloudGameSave);
            if (cloudClient != null)
                cloudClient.Deserialize(data, OnSaveDataDeserialized);
            else
                OnSaveDataDeserialized(DalviVex.GCRetCode.GC_OK);
        }

        private void OnSaveDataDeserialized(DalviVex.GCRetCode result)
        {
            // Readiness mirrors the latest result, so a failed deserialize turns a ready save back
            // to not ready.
            if (result == DalviVex.GCRetCode.GC_OK)
                _IsGameSaveReady = true;
            else
                _IsGameSaveReady = false;

            if (_OnSaveDataDeserializedImmediateCallback != null)
            {
                _OnSaveDataDeserializedImmediateCallback(result);
                // Cleared after the call so that each Deserialize callback fires once; the
                // persistent delegate below fires every time.
                _OnSaveDataDeserializedImmediateCallback = null;
            }

            if (_OnSaveDataDeserialized != null)
                _OnSaveDataDeserialized(result);
        }

        #region IGameSave

        public void SetValue<T>(string key, T value)
        {
            _CurrentGameSave.SetValue(key, value);
        }

        public void SetString(string key, string val)
        {
            _CurrentGameSave.SetString(key, val);
        }

        public void SetFloat(string key, float val)
        {
            _CurrentGameSave.SetFloat(key, val);
        }

        public void SetDouble(string key, double val)
        {
            _CurrentGameSave.SetDouble(key, val);
        }

        public void SetInt(string key, long val)
        {
            _CurrentGameSave.SetInt(key, val);
        }

        public string GetString(string key, string defaultVal)
        {
            return _CurrentGameSave.GetString(key, defaultVal);
        }

        public float GetFloat(string key, float defaultVal)
        {
            return _CurrentGameSave.GetFloat(key, defaultVal);
        }

        public double GetDouble(string key, double defaultVal)
        {
            return _CurrentGameSave.GetDouble(key, defaultVal);
        }

        public long GetInt64(string key, long defaultVal)
        {
            return _CurrentGameSave.GetInt64(key, defaultVal);
        }

        public int GetInt(string key, int defaultVal)
        {
            // Goes through GetInt64 and narrows with a cast, the same way the clients' own GetInt
            // does.
            return (int)_CurrentGameSave.GetInt64(key, (long)defaultVal);
        }

        public bool HasKey(string key)
        {
            return _CurrentGameSave.HasKey(key);
        }

        public void DeleteKey(string key)
        {
            // The cloud client throws NotSupportedException here, while the PlayerPrefs client
            // deletes the key.
            Debug.LogWarning(TAG + "DeleteKey is not compatible when running with cloud save games!");
            _CurrentGameSave.DeleteKey(key);
        }

        public void SaveGameSaveDump()
        {
            // Uses the inspector filename; if the IsEmptyOrNull check fails, only an error is
            // logged.
            if (_SaveFilename.IsEmptyOrNull())
            {
                Debug.LogError(TAG + "Wrong path or filename.");
                return;
            }

            SaveGameSaveDump(_SaveFilename);
        }

        public bool LoadGameSaveDump(string filename)
        {
            return _CurrentGameSave.LoadGameSaveDump(filename);
        }

        public bool SaveGameSaveDump(string filename)
        {
            return _CurrentGameSave.SaveGameSaveDump(filename);
        }

        #endregion
        
        #region SaveTimer

        private class SaveTimer
        {
            /// <summary>
            /// Seconds counted by Update; reaching this value triggers one save and restarts the
            /// count.
            /// </summary>
            private const float _SaveInterval = 180; // seconds
            private float _CurrentTime;
            public delegate void DoSaveDelegate();
            private DoSaveDelegate DoSave;
            private bool _Running;
            /// <summary>
            /// Private so that a timer cannot exist without a save callback.
            /// </summary>
            private SaveTimer() { }

            public SaveTimer(DoSaveDelegate callback)
            {
                DoSave = callback;
                // Created stopped; nothing is counted until StartSaveTimer is called.
                _Running = false;
            }

            public void Update()
            {
                if (!_Running)
                    return;

                _CurrentTime += RealTime.DeltaTime;
                if (_CurrentTime >= _SaveInterval)
                {
                    // Any overshoot is dropped: 179.9 plus a 0.2 step gives 180.1, a save fires,
                    // and the count restarts at 0 rather than 0.1.
                    _CurrentTime = 0.0f;
                    DoSave();
                }
            }

            public void Start()
            {
                if (!_Running)
                {
                    _Running = true;
                }
            }

            public void Stop()
            {
                if (_Running)
                {
                    // Stop discards the elapsed time, whereas Pause below keeps it, so Start
                    // resumes the count from where it was.
                    _CurrentTime = 0.0f;
                    _Running = false;
                }
            }

            public void Pause()
            {
                if (_Running)
                {
                    _Running = false;
                }
            }
        }

        public void StartSaveTimer()
        {
            _SaveTimer.Start();
        }

        public void StopSaveTimer()
        {
            _SaveTimer.Stop();
        }

        public void PauseSaveTimer()
        {
            _SaveTimer.Pause();
        }

        public void SetWriteToCloudStorageEnabled(bool value)
        {
            // Logs only when the value actually changes.
            if (_WriteToCloudEnabled != value)
            {
                _WriteToCloudEnabled = value;
                Debug.Log(TAG + "Write to cloud stogate changed to: " + _WriteToCloudEnabled);
            }
        }

        private void OnSaveTimerWantsToSave()
        {
            // Passes an empty callback; the write is still subject to the enabled and in-progress
            // checks.
            SerializeToCloudStorage((DalviVex.GCRetCode result) => { });
        }

        private void OnApplicationGoingToBackground()
        {
            // Nothing is saved on backgrounding unless cloud writes were enabled through
            // SetWriteToCloudStorageEnabled.
            if (_WriteToCloudEnabled)
            {
                Debug.Log(TAG + "SAVING TO CLOUD.");
                SerializeToCloudStorage((DalviVex.GCRetCode result) => { });

                // Flush the send queue so we don't have to wait for the Save Timer.
                CloudGameMessageQueue.FlushEnqueuedMessages();
            }
        }

        #endregion
    }
}
