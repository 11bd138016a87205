/*
 * Reveals a Text one word at a time. InitTransition stores the text, splits it on spaces, sets the
 * duration to word count times _TimePerWord and blanks the Text. Each update then appends words up
 * to the one matching the normalized position and sets alpha from the move function.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Our
{
    ///<summary>
    /// A transition animation that makes the text in the text component appear one word at a time.  
    /// Upon finishing the transition, the original text will be displayed fully.
    ///</summary>
    public class TextFlowTutorialTransition : TutorialUITransitionsBase
    {
        private const string TAG = "TextFlowTutorialTransition: ";

        [SerializeField] protected float _TimePerWord = 0.05f;

        Text _CachedText;

        string _OriginalText;
        List<string> _Words;
        int _LastWordIndex;

        void Awake()
        {
            _CachedText = this.GetComponent<Text>();
            InitTransition();
        }

        public override void RestartTransition()
        {
            InitTransition();
            base.RestartTransition();
        }

        private void InitTransition()
        {
            _OriginalText = _CachedText.text;
            // Consecutive spaces produce empty entries, which still count as words and add time.
            _Words = new List<string>(_OriginalText.Split(' '));
            _Duration = _Words.Count * _TimePerWord;
            _LastWordIndex = -1;
            _CachedText.text = System.String.Empty;
        }

        protected override void UpdateTransition()
        {
            float alpha = _MoveFunction.Evaluate(_NormalizedPosition);
            // With 10 words and position 0.35, ceil(3.5) − 1 = 3, so words 0 to 3 show; position 0
            // still shows the first word because of the Max.
            int wordIndex = Mathf.Max(Mathf.CeilToInt(_NormalizedPosition * (float)_Words.Count) - 1, 0);
            while (wordIndex > _LastWordIndex)
            {
                _LastWordIndex++;
                string text = _CachedText.text;
                text += _Words[_LastWordIndex];
                // Each word is followed by a space, so the finished text ends with a trailing
                // space.
                _CachedText.text = text + " ";
            }

            Color newColor = _CachedText.color;
            newColor.a = alpha;
            _CachedText.color = newColor;
        }
    }
}
