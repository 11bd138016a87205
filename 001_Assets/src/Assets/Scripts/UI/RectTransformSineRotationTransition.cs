/*
 * Wobbles the RectTransform around z by a sine of the normalized position, scaled by _Strength and
 * the move function, on top of the rotation captured in Awake.
 */
using UnityEngine;

namespace Our
{
    [RequireComponent(typeof (RectTransform))]
    public class RectTransformSineRotationTransition : TutorialUITransitionsBase
    {
        [SerializeField] protected bool _InversedDirection;

        protected Vector3 _OriginalRotation;
        [SerializeField] protected float _Strength = 0.5f;
        [SerializeField] protected float _Frequency = 5;
        [SerializeField] protected bool _RandomDirection = true;

        protected float _Direction = 1.0f;

        void Awake()
        {
            _OriginalRotation = transform.GetRectTransform().localEulerAngles;
            if(_InversedDirection)
            {
                _Direction = -_Direction;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // With random direction on, each enable flips the current sign with a 25% chance, so
            // flips accumulate across enables instead of resetting to the Awake value.
            if(_RandomDirection && Random.value > 0.75f)
            {
                _Direction = -_Direction;
            }
        }

        protected override void UpdateTransition()
        {
            // _Frequency multiplies the normalized position inside Sin, so it is radians over the
            // whole transition.
            float offset = _Direction * Mathf.Sin(_NormalizedPosition*_Frequency) * _Strength;
            offset = offset * _MoveFunction.Evaluate(_NormalizedPosition);
            Vector3 newEulers = _OriginalRotation;
            newEulers.z += offset;
            transform.GetRectTransform().localEulerAngles = newEulers;
        }
    }
}
