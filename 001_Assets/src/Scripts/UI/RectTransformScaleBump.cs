/*
 * Grows the RectTransform's scale uniformly by the move function value times _ScaleAnimSize, added
 * to the scale captured in Awake.
 */
using UnityEngine;

namespace Our
{
    [RequireComponent(typeof (RectTransform))]
    public class RectTransformScaleBump : TutorialUITransitionsBase
    {
        private const string TAG = "RectTransformScaleBump: ";

        [SerializeField] protected Vector3 _OriginalScale;
        [SerializeField] protected float _ScaleAnimSize = 1.0f;
        
        void Awake()
        {
            // Awake overwrites the serialized _OriginalScale, so an inspector value there has no
            // effect at runtime.
            _OriginalScale = transform.GetRectTransform().localScale;
        }

        protected override void UpdateTransition()
        {
            float offset = _MoveFunction.Evaluate(_NormalizedPosition) * _ScaleAnimSize;
            transform.GetRectTransform().localScale = _OriginalScale + (new Vector3(offset, offset, offset));
        }
    }
}
