/*
 * Commits to a single gesture detector for the whole doubletouch. With one detector it begins at
 * Begin. With several, updates wait until the fingers have moved far enough from their start, then
 * pick the detector that is a clear least-error winner. From then on only that detector receives
 * events.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public class OneGesturePerTouchSelector : BaseGestureSelector
    {
        private const string TAG = "OneGesturePerTouchSelector: ";

        /// <summary>
        /// This is the same list object handed to Begin; selection clears it and adds only the
        /// winner, so the caller's list changes too.
        /// </summary>
        private List<BaseDoubletouchGestureDetector> _CurrentGestureDetectors;
		
		[SerializeField]
		[Tooltip("Minimal distance betwen position where touch began and where currently is before gesture is selected.")]
		private float _MinDistanceToMakeSelection = 25f;

        [SerializeField]
        [Tooltip("Minimal error ratio before gesture is selected. Error is distance between ideal position of touches and the real ones. " +
                "Minimal error ratio defines how much bigger error of other gestures must be in order to a gesture to be selected. " +
                "Example: 1.5 mean, that error of other gestures must be 50% bigger. ")]
        private float _MinErrorRatioToMakeSelection = 1.5f;

        /// <summary>
        /// Set at Begin and never moved, so movement and error are measured from where the touches
        /// started.
        /// </summary>
        private Vector2[] _ReferenceTouchPosition = new Vector2[] { Vector2.zero, Vector2.zero };

        protected override void OnDoubletouchBeginImpl(List<BaseDoubletouchGestureDetector> gestureDetectors)
        {
            for (int i = 0; i < _ReferenceTouchPosition.Length; i++)
            {
                ref Vector2 refTouch = ref _ReferenceTouchPosition[i];
                refTouch = _CurrentEventData.Touches[i].Position;
            }
            _CurrentGestureDetectors = gestureDetectors;

            if (_CurrentGestureDetectors.Count == 1)
            {
                _CurrentGestureDetectors[0].SendBeginEvent();
            }
        }

        protected override void OnDoubletouchUpdateImpl()
        {
            for (int i = 0; i < _CurrentGestureDetectors.Count; i++)
            {
                _CurrentGestureDetectors[i].Update();
            }
            if (_CurrentGestureDetectors.Count == 1)
            {
                _CurrentGestureDetectors[0].SendUpdateEvent();
            }
            else
            {
                // Begin is sent once, on the update where the list shrinks to one; later updates
                // take the single-detector branch.
                if(SelectGesture())
                {
                    _CurrentGestureDetectors[0].SendBeginEvent();
                }
            }
        }

        protected override void OnDoubletouchEndImpl()
        {
            // If no gesture was ever selected, no end event is sent.
            if (_CurrentGestureDetectors.Count == 1)
            {
                _CurrentGestureDetectors[0].SendEndEvent();
            }
            _CurrentGestureDetectors = null;
        }

        /// <summary>
        /// Selects single gesture if there are multiple gestures
        /// </summary>
        /// <returns>True if gesture was selected.</returns>
        private bool SelectGesture()
        {
            // Sums the squared movement of both touches. Example: moves of 15 and 20 give 225 +
            // 400 = 625, which reaches 25 squared, so the detectors are compared.
            float errSq = (_CurrentEventData.Touches[0].Position - _ReferenceTouchPosition[0]).sqrMagnitude +
                (_CurrentEventData.Touches[1].Position - _ReferenceTouchPosition[1]).sqrMagnitude;
            float minErrSq = _MinDistanceToMakeSelection * _MinDistanceToMakeSelection;
			if(errSq >= minErrSq)
			{
	            BaseDoubletouchGestureDetector detector = FindDetectorWithLeastError(_CurrentGestureDetectors,
	                _MinErrorRatioToMakeSelection, _ReferenceTouchPosition[0], _ReferenceTouchPosition[1]);
	            // A null result from an unclear winner keeps all detectors, and the check repeats
	            // on later updates.
	            if (detector != null)
	            {
	                _CurrentGestureDetectors.Clear();
	                _CurrentGestureDetectors.Add(detector);
	            }
			}
            return _CurrentGestureDetectors.Count == 1;
        }
    }
}
