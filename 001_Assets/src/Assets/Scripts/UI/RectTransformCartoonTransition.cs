/*
 * Slides the RectTransform horizontally from or toward one edge by _DistancePixels, using the
 * anchored position captured in Awake as the resting point; y is held at its original value.
 */
using UnityEngine;

namespace Our
{
    [RequireComponent(typeof (RectTransform))]
    public class RectTransformCartoonTransition : TutorialUITransitionsBase
    {
        private const string TAG = "RectTransformMoveTransition: ";

        [System.Serializable]
        public enum Edge { Left, Right }
        [SerializeField] protected Edge _TransitionPosition;
        [SerializeField] protected int _DistancePixels;

        protected Vector2 _OriginalPosition;

        void Awake()
        {
            _OriginalPosition = transform.GetRectTransform().anchoredPosition;
        }

        protected override void UpdateTransition()
        {
            float offset = (float)_DistancePixels * _MoveFunction.Evaluate(_NormalizedPosition);
            Vector2 pos = Vector2.zero;
            if (_TransitionPosition == Edge.Left)
            {
                if (_TransitionIn)
                {
                    // Transition in starts _DistancePixels left of the resting x and moves right
                    // by offset; with x 100, distance 50 and curve 0.4, x is 100 − 50 + 20 = 70.
                    pos.x = _OriginalPosition.x-_DistancePixels + offset;
                }
                else
                {
                    pos.x = _OriginalPosition.x - offset;
                }
            }
            else if(_TransitionPosition == Edge.Right)
            {
                if (_TransitionIn)
                {
                    // The right edge mirrors this, starting to the right and moving back left.
                    pos.x = _OriginalPosition.x + _DistancePixels - offset;
                }
                else
                {
                    pos.x = _OriginalPosition.x + offset;
                }
            }

            pos.y = _OriginalPosition.y;
            transform.GetRectTransform().anchoredPosition = pos;
        }
    }
}
