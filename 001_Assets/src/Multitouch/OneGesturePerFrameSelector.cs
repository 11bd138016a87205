/*
 * Keeps one gesture detector active during a doubletouch and may switch to another while the
 * fingers move. Begin records the two touch positions as references and takes the detector list.
 * Each update advances all detectors. On every check interval, or whenever no detector is active,
 * it picks the detector with the least error against the references, ends the old one and begins
 * the new one, and then moves the references to the current positions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public class OneGesturePerFrameSelector : BaseGestureSelector
    {

        private const string TAG = "OneGesturePerFrameSelector: ";

        private List<BaseDoubletouchGestureDetector> _GestureDetectors;
        private BaseDoubletouchGestureDetector _CurrentGestureDetector;

        /// <summary>
        /// Example: with 2, a check keeps a clear winner only if the runner-up's error is at least
        /// twice the smallest.
        /// </summary>
        [Tooltip("Minimal error ratio before gesture is changed. Error is distance between ideal position of touches and the real ones. " +
                "Minimal error ratio defines how much bigger error of other gestures must be in order to a gesture to be activated. "+
                "Example: 1.5 mean, that error of other gestures must be at least 50% bigger. ")]
        [SerializeField]
        private float _MinErrorRatioToChangeSelection = 2f;

        [SerializeField]
        [Tooltip("Interval for checking whether user changes performed gesture. [s]")]
        private float _IntervalForGestureCheck = 0.1f;

		private Vector2[] _ReferenceTouchPosition = new Vector2[]{ Vector2.zero, Vector2.zero };
        private float _LastGestureCheckTime;

        protected override void OnDoubletouchBeginImpl(List<BaseDoubletouchGestureDetector> gestureDetectors)
        {
			for(int i=0; i<_ReferenceTouchPosition.Length; i++)
			{
				ref Vector2 refTouch = ref _ReferenceTouchPosition[i];
				refTouch = _CurrentEventData.Touches[i].Position;
			}
            _GestureDetectors = gestureDetectors;
            _CurrentGestureDetector = null;
        }

        protected override void OnDoubletouchUpdateImpl()
        {
            for (int i = 0; i < _GestureDetectors.Count; i++)
            {
                _GestureDetectors[i].Update();
            }
            _LastGestureCheckTime += Time.unscaledDeltaTime;
            bool shouldCheckGesture = _LastGestureCheckTime >= _IntervalForGestureCheck;

            // A check runs at once while nothing is selected, so the first update already picks a
            // gesture.
            if (shouldCheckGesture
                || _CurrentGestureDetector == null)
            {
                // The ratio applies only when a detector is active, so the first pick takes the
                // plain minimum. A later check that finds no clear winner returns null, which ends
                // the current detector so that the next update picks again.
                BaseDoubletouchGestureDetector detector = FindDetectorWithLeastError(_GestureDetectors, _MinErrorRatioToChangeSelection, _CurrentGestureDetector != null, _ReferenceTouchPosition[0], _ReferenceTouchPosition[1]);
                if (detector != _CurrentGestureDetector)
                {
                    if (_CurrentGestureDetector != null)
                    {
                        _CurrentGestureDetector.SendEndEvent();
                    }
                    _CurrentGestureDetector = detector;
                    if (_CurrentGestureDetector != null)
                    {
                        _CurrentGestureDetector.SendBeginEvent();
                    }
                }
                else if (_CurrentGestureDetector != null)
                {
                    _CurrentGestureDetector.SendUpdateEvent();
                }

                // References move only on a timed check, so each check measures error over the
                // motion since the previous one.
                if (shouldCheckGesture)
                {
					ref Vector2 refVec1 = ref _ReferenceTouchPosition[0];
					refVec1 = _CurrentEventData.Touches[0].Position;
					ref Vector2 refVec2 = ref _ReferenceTouchPosition[1];
					refVec2 = _CurrentEventData.Touches[1].Position;
                    _LastGestureCheckTime = 0f;
                }
            }
            else
            {
                _CurrentGestureDetector.SendUpdateEvent();
            }
        }

        protected override void OnDoubletouchEndImpl()
        {
            if(_CurrentGestureDetector != null)
            {
                _CurrentGestureDetector.SendEndEvent();
            }
            _CurrentGestureDetector = null;
        }
    }
}
