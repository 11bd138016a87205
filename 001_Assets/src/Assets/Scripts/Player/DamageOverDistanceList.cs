/*
 * Maps whole-number distances from MinRange upward to damage multipliers stored in a list,
 * returning 0 outside that span, and can copy itself.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
    [System.Serializable]
    public class DamageOverDistanceList
    {
        [JsonProperty]
        [SerializeField]
        private int _MinRange = 1;
        [JsonProperty]
        [SerializeField]
        private List<float> _List = new List<float>();

        public int MinRange { get { return _MinRange; } }
        /// <summary>
        /// With an empty list MaxRange is MinRange minus 1, so every lookup returns 0.
        /// </summary>
        public int MaxRange { get { return _MinRange + _List.Count - 1; } }

        public float this[int distance]
        {
            get
            {
                if (distance < MinRange || distance > MaxRange)
                {
                    return 0.0f;
                }

                return _List[distance - MinRange];
            }
        }

        public DamageOverDistanceList Clone()
        {
            var clone = new DamageOverDistanceList();
            clone._MinRange = _MinRange;
            // Copies the list so edits to the clone leave this instance unchanged.
            clone._List = new List<float>(_List);

            return clone;
        }
    }
}
