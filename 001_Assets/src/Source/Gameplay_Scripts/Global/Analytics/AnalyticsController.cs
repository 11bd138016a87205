namespace Our
{
    using System;
    using DeltaDNA;
    using UnityEngine;

    public class AnalyticsController : MonoBehaviour
    {
        private const string TAG = "AnalyticsController: ";

        private static AnalyticsController _Instance;

        [SerializeField]
        protected string _EnvironmentKey;
        [SerializeField]
        protected string _DevelopmentEnvironmentKey;
        [SerializeField]
        protected string _CollectURL;
        [SerializeField]
        protected string _EngageURL;
        [SerializeField]
        protected bool _DebugMode;
        [SerializeField]
        protected DeltaDNA.Logger.Level _LogLevel;
        [SerializeField]
        protected string _HashSecret;
        [SerializeField]
        protected bool _IsDevelopmentMode = true; 

        // <summary>Returns an instance of the analytics controller.</summary>
        public static AnalyticsController Get()
        {
            return _Instance;
        }

        void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Debug.Log("AnalyticsController: Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
                DestroyImmediate(gameObject);
                return;
            }

            GameController.Get()._OnUserInitializationFinished += OnUserIsAuthenticated;
        }

        private void OnUserIsAuthenticated()
        {
            if (Cloud.Get().IsAuthenticated())
            {
                string UserID = Cloud.Get().AuthenticatedUser.UserID;
                if (GameSaveController.Get().GetInt(GameData.Get().MissionDatabaseHandler.FindMissionData("1.1").GetPlayerStarResultSaveKey(),0) > 0)
                {
                    PlayerPrefs.SetInt(DDNA.PF_KEY_FIRST_RUN, 0);
                    PlayerPrefs.SetString(DDNA.PF_KEY_USER_ID, UserID);
                }
                Initialize(UserID);
            }
            else
            {
                Initialize(null);
            }
        }

        public void Initialize(string userID)
        {
            if (Application.isEditor || GameSaveController.Get().UseOfflineSave)
            {
                return;
            }

            if (DDNA.Instance.IsInitialised)
            {
                Debug.LogWarning("AnalyticsController: DeltaDNA is initialized already.");
                return;
            }

#if UNITY_EDITOR
            //use dev settings in editor
            _IsDevelopmentMode = true;
            _DebugMode = true;
#else
            _IsDevelopmentMode = false;
            _DebugMode = false;
#endif

            DeltaDNA.DDNA.Instance.ClientVersion = Application.version;
            DeltaDNA.DDNA.Instance.Settings.DebugMode = _DebugMode;
            DeltaDNA.DDNA.Instance.SetLoggingLevel(_LogLevel);
            DeltaDNA.DDNA.Instance.HashSecret = _HashSecret;
            DeltaDNA.DDNA.Instance.StartSDK(_IsDevelopmentMode ? _DevelopmentEnvironmentKey : _EnvironmentKey, _CollectURL, _EngageURL, userID);
        }

        public void Stop()
        {
            if (DDNA.Instance.IsInitialised)
            {
                DDNA.Instance.StopSDK();
            }
        }

        public void ForceUpload()
        {
            if (DDNA.Instance.IsInitialised)
            {
                DDNA.Instance.Upload();
            }
        }

        public void NewSession()
        {
            if (DDNA.Instance.IsInitialised)
            {
                DDNA.Instance.NewSession();
            }
        }

        void AddLevelAndXp(EventBuilder eb)
        {
            eb.AddParam("userLevel", GameData.Get().PlayerDataHandler.Level);
            eb.AddParam("userXP", GameData.Get().PlayerDataHandler.Experience);
        }

        public void SendSimpleEvent(string eventName)
        {
            if (!DDNA.Instance.IsInitialised)
            {
                return;
            }

            EventBuilder eb = new EventBuilder();
            AddLevelAndXp(eb);
            DDNA.Instance.RecordEvent(eventName, eb);
        }

        public void SendSingleParameterEvent(string eventName, string param, object value)
        {
            if (!DDNA.Instance.IsInitialised)
            {
                return;
            }

            EventBuilder eb = new EventBuilder();
            AddLevelAndXp(eb);
            eb.AddParam(param, value);
            DDNA.Instance.RecordEvent(eventName, eb);
        }

        public void SendMultiParameterEvent(string eventName, string[] parameters, object[] values)
        {
            if (!DDNA.Instance.IsInitialised)
            {
                return;
            }

            EventBuilder eb = new EventBuilder();
            AddLevelAndXp(eb);
            for (int i = 0; i < parameters.Length; i++)
            {
                if (values[i].GetType() != typeof(bool))
                {
                    eb.AddParam(parameters[i], values[i]);
                }
                else
                {
                    eb.AddParam(parameters[i], (bool)values[i]);
                }

            }
            DDNA.Instance.RecordEvent(eventName, eb);
        }

        public void SendTransaction(string transactionName, int RCAmmount, string RCCurrencyType, string VCName, int VCAmmount)
        {
            TransactionBuilder eb = new TransactionBuilder(DDNA.Instance);
            eb.BuyVirtualCurrency(transactionName, RCCurrencyType, RCAmmount, VCName, "PREMIUM", VCAmmount);
        }
    }
}
