/*
 * Read-only leaderboard row filled by Json.NET through opt-in private fields, whose JSON keys
 * match the field names including the underscore, and also serializable by Unity; public getters
 * expose the values.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
    [JsonObject(MemberSerialization.OptIn)]
    [System.Serializable]
    public class LeaderboardEntry 
    {
        [JsonProperty]
        [SerializeField]
        private string _UserID;

        [JsonProperty]
        [SerializeField]
        private string _UserName;

        [JsonProperty]
        [SerializeField]
        private ulong _Rank;

        [JsonProperty]
        [SerializeField]
        private ulong _Score;

        [JsonProperty]
        [SerializeField]
        private int _CommanderLevel;

        [JsonProperty]
        [SerializeField]
        private bool _IsMe;

        /// <summary>
        /// Gives every field a non-null default, so properties missing from the JSON read as empty
        /// strings, zero or false.
        /// </summary>
        public LeaderboardEntry()
        {
            _UserID = string.Empty;
            _UserName = string.Empty;
            _Rank = 0;
            _Score = 0;
            _CommanderLevel = 0;
            _IsMe = false;
        }




        public string UserID { get { return _UserID; } }

        public string UserName { get { return _UserName; } }

        public ulong Rank { get { return _Rank; } }

        public ulong Score { get { return _Score; } }

        public int CommanderLevel { get { return _CommanderLevel; } }

        public bool IsMe { get { return _IsMe; } }

    }
}
