using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace Our {
    /// <summary>
    /// Class that stores a set of mission configurations. Mian purpose of this class to group missions into a categories.
    /// </summary>
    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class MissionConfigurationSet {
        private const string TAG = "MissionConfigurationSet: ";

        /// <summary>
        /// The order of this list, and of the sets holding it, sets the play order. Locks and the
        /// fallback for the last played mission walk sets and missions in that order.
        /// </summary>
        [JsonProperty]
        [SerializeField]
        public string _MissionSetID = string.Empty; // Unique ID for mission set, e.g. for reference in guid system.

        /// <summary>
        /// Reference in language dictionary for the name of this particular set of missions.
        /// </summary>
        [SerializeField]
        [JsonProperty]
        public LocalisedString _SetName = new LocalisedString();

        /// <summary>
        /// List of all missions in this set.
        /// </summary>
        [JsonProperty]
        [SerializeField]
        public List<MissionConfiguration> _MissionConfigurationList = new List<MissionConfiguration>();
    }
}
