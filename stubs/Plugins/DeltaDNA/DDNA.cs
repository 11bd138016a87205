// Stand-in for the deltaDNA analytics SDK (DeltaDNA: DDNA, EventBuilder, TransactionBuilder, Logger): records every event it is sent, with nothing sent over the network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DeltaDNA
{
    public static class Logger
    {
        public enum Level { DEBUG = 0, INFO = 1, WARN = 2, ERROR = 3 }
    }

    public class Settings
    {
        public bool DebugMode;
    }

    public class EventBuilder
    {
        private readonly Dictionary<string, object> _Params = new Dictionary<string, object>();

        public Dictionary<string, object> ToDictionary() { return _Params; }

        public EventBuilder AddParam(string key, object value)
        {
            _Params[key] = value;
            return this;
        }
    }

    public class RecordedEvent
    {
        public string Name;
        public Dictionary<string, object> Params;
        public string UserID;
        public string SessionID;
    }

    public class DDNA
    {
        public const string PF_KEY_USER_ID = "DDSDK_USER_ID";
        public const string PF_KEY_FIRST_RUN = "DDSDK_FIRST_RUN";

        private static DDNA _Instance = new DDNA();

        public static DDNA Instance { get { return _Instance; } }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterReset()
        {
            EngineLoop.Resetting += () => _Instance = new DDNA();
        }

        public string ClientVersion;
        /// <summary>
        /// HashSecret is only stored here; the real SDK signs its uploads with it, but this stub
        /// uploads nothing.
        /// </summary>
        public string HashSecret;
        public Settings Settings = new Settings();
        public Logger.Level LogLevel = Logger.Level.WARN;

        public bool IsInitialised { get; private set; }
        public string EnvironmentKey { get; private set; }
        public string CollectURL { get; private set; }
        public string UserID { get; private set; }
        public string SessionID { get; private set; }

        /// <summary>Every event recorded since the SDK started, in order; Upload marks them sent.</summary>
        public readonly List<RecordedEvent> Events = new List<RecordedEvent>();
        public int UploadedCount { get; private set; }

        public void SetLoggingLevel(Logger.Level level) { LogLevel = level; }

        public void StartSDK(string envKey, string collectURL, string engageURL, string userID)
        {
            if (string.IsNullOrEmpty(userID))
            {
                userID = PlayerPrefs.GetString(PF_KEY_USER_ID, null);
            }
            if (string.IsNullOrEmpty(userID))
            {
                userID = Guid.NewGuid().ToString();
            }
            PlayerPrefs.SetString(PF_KEY_USER_ID, userID);
            EnvironmentKey = envKey;
            CollectURL = collectURL;
            UserID = userID;
            IsInitialised = true;
            NewSession();
            if (PlayerPrefs.GetInt(PF_KEY_FIRST_RUN, 1) == 1)
            {
                PlayerPrefs.SetInt(PF_KEY_FIRST_RUN, 0);
                RecordEvent("newPlayer", new EventBuilder());
            }
        }

        public void StopSDK()
        {
            if (IsInitialised)
            {
                Upload();
                IsInitialised = false;
            }
        }

        public void NewSession()
        {
            SessionID = Guid.NewGuid().ToString();
        }

        public void RecordEvent(string eventName, EventBuilder eventParams)
        {
            if (!IsInitialised)
            {
                Debug.LogWarning("DDNA: SDK not started, event dropped: " + eventName);
                return;
            }
            Events.Add(new RecordedEvent { Name = eventName, Params = new Dictionary<string, object>(eventParams.ToDictionary()), UserID = UserID, SessionID = SessionID });
        }

        /// <summary>
        /// Nothing is sent in this stub: Upload only sets UploadedCount to the number of events
        /// recorded so far and leaves them in Events, where the real SDK posts its queued events to
        /// the Collect URL.
        /// </summary>
        public void Upload()
        {
            UploadedCount = Events.Count;
        }
    }

    public class TransactionBuilder
    {
        private readonly DDNA _DDNA;

        public TransactionBuilder(DDNA ddna)
        {
            _DDNA = ddna;
        }

        public void BuyVirtualCurrency(string transactionName, string realCurrencyType, int realCurrencyAmount, string virtualCurrencyName, string virtualCurrencyType, int virtualCurrencyAmount)
        {
            EventBuilder eb = new EventBuilder()
                .AddParam("transactionName", transactionName)
                .AddParam("transactionType", "PURCHASE")
                .AddParam("productsReceived", new Dictionary<string, object> { { "virtualCurrencies", new Dictionary<string, object> { { "virtualCurrencyName", virtualCurrencyName }, { "virtualCurrencyType", virtualCurrencyType }, { "virtualCurrencyAmount", virtualCurrencyAmount } } } })
                .AddParam("productsSpent", new Dictionary<string, object> { { "realCurrency", new Dictionary<string, object> { { "realCurrencyType", realCurrencyType }, { "realCurrencyAmount", realCurrencyAmount } } } });
            _DDNA.RecordEvent("transaction", eb);
        }
    }
}
