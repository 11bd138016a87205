// Stand-in for Crosstales Bad Word Filter's BadWordProvider: a component that loads word lists (one word a line) from TextAssets, by default the list shipped in Resources/Crosstales/BadWords.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Crosstales.BadWord
{
    public class BadWordProvider : MonoBehaviour
    {
        public const string DefaultSource = "Crosstales/BadWords";

        public List<TextAsset> Sources = new List<TextAsset>();

        private readonly List<string> _Words = new List<string>();
        private bool _IsReady;

        public bool isReady { get { return _IsReady; } }

        public List<string> Words { get { return _Words; } }

        void Start()
        {
            Load();
        }

        public void Load()
        {
            _Words.Clear();
            List<TextAsset> sources = new List<TextAsset>(Sources);
            if (sources.Count == 0)
            {
                TextAsset shipped = Resources.Load<TextAsset>(DefaultSource);
                if (shipped == null)
                {
                    Debug.LogError("BadWordProvider: word list not found: " + DefaultSource);
                    return;
                }
                sources.Add(shipped);
            }
            foreach (TextAsset source in sources)
            {
                foreach (string line in source.text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string word = line.Trim();
                    if (word.Length > 0 && !word.StartsWith("#"))
                    {
                        _Words.Add(word);
                    }
                }
            }
            _IsReady = true;
        }
    }
}
