/*
 * ScriptableObject asset listing localised hint titles and descriptions; callers draw a random
 * index with SelectHintIndex, then read that hint through GetHint.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
    public class HintsDatabase : ScriptableObject
    {
        private const string TAG = "HintsDatabase: ";

        [SerializeField]
        private List<Hint> _Hints = new List<Hint>();

        [System.Serializable]
        public struct Hint
        {
            [SerializeField]
            public LocalisedString _Title;

            [SerializeField]
            public LocalisedString _Description;
        }

        public int SelectHintIndex()
        {
            // Returns 0..Count-1; with an empty list it returns 0, which GetHint cannot index.
            return UnityEngine.Random.Range(0, _Hints.Count);
        }

        public Hint GetHint(int index)
        {
            return _Hints[index];
        }
    }
}
