/*
 * Chooses among doubletouch gesture detectors and tracks one doubletouch event at a time for
 * subclasses. The public Begin, Update and End calls check that a run was started with non-null
 * data and that later calls pass the same event data instance. They then forward to the abstract
 * Impl methods. _CurrentEventData is set on Begin, read by subclasses during the run, and cleared
 * on End. The static FindDetectorWithLeastError helpers pick the detector with the smallest
 * distance error, and can refuse when the runner-up is too close.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public abstract class BaseGestureSelector : MonoBehaviour
    {
        private const string TAG = "BaseGestureSelector: ";

        protected abstract void OnDoubletouchBeginImpl(List<BaseDoubletouchGestureDetector> detectors);
        protected abstract void OnDoubletouchUpdateImpl();
        protected abstract void OnDoubletouchEndImpl();

        /// <summary>
        /// Holds the event data between Begin and End; null means no run is active, which the
        /// Update and End guards rely on.
        /// </summary>
        protected DoubletouchEventData _CurrentEventData { get; private set; }
		

        /// <summary>
        /// Scans once, keeping the smallest and second-smallest error, then rejects the winner when
        /// secondError / minError is below minErrorRatio. Example: errors 10, 30 and 18 give a
        /// minimum of 10 and a runner-up of 18, so the ratio is 1.8. With minErrorRatio 2 the
        /// result is null; with 1.5 it is the detector with error 10. A single detector leaves
        /// secondError infinite, so it passes. An empty list returns null. A minErrorRatio of zero
        /// or less skips the check.
        /// </summary>
        public static BaseDoubletouchGestureDetector FindDetectorWithLeastError(List<BaseDoubletouchGestureDetector> gestureDetectors, float minErrorRatio, Vector2 referenceTouchPosition1, Vector2 referenceTouchPosition2)
        {
            BaseDoubletouchGestureDetector detectorWithMin = null;
            float minError = float.PositiveInfinity;
            float secondError = float.PositiveInfinity;
            for (int i = 0; i < gestureDetectors.Count; i++)
            {
                BaseDoubletouchGestureDetector gestureDetector = gestureDetectors[i];
                float error = gestureDetector.CalcDistanceError(referenceTouchPosition1, referenceTouchPosition2);
                if (error < minError)
                {
                    secondError = minError;
                    minError = error;
                    detectorWithMin = gestureDetector;
                }
                else if (error < secondError)
                {
                    secondError = error;
                }
            }
            if (minErrorRatio > 0f && detectorWithMin != null)
            {
                float errorRatio = secondError / minError;
                if (errorRatio < minErrorRatio)
                {
                    detectorWithMin = null;
                }
            }
            return detectorWithMin;
        }


        /// <summary>
        /// Passing false for applyMinErrorRatio turns the ratio check off by handing 0 to the main
        /// overload.
        /// </summary>
        public static BaseDoubletouchGestureDetector FindDetectorWithLeastError(List<BaseDoubletouchGestureDetector> gestureDetectors, float minErrorRatio, bool applyMinErrorRatio, Vector2 referenceTouchPosition1, Vector2 referenceTouchPosition2)
        {
            return FindDetectorWithLeastError(gestureDetectors, applyMinErrorRatio ? minErrorRatio : 0f, referenceTouchPosition1, referenceTouchPosition2);
        }

        public static BaseDoubletouchGestureDetector FindDetectorWithLeastError(List<BaseDoubletouchGestureDetector> gestureDetectors, Vector2 referenceTouchPosition1, Vector2 referenceTouchPosition2)
        {
            return FindDetectorWithLeastError(gestureDetectors, 0f, referenceTouchPosition1, referenceTouchPosition2);
        }

        public void OnDoubletouchBegin(DoubletouchEventData doubletouchEventData, List<BaseDoubletouchGestureDetector> gestureDetectors)
        {
            // A second Begin only logs; the new data still replaces the old one without the end
            // hook being called.
            if (_CurrentEventData != null)
            {
                Debug.LogError(TAG + "Begin while already running!", gameObject);
            }
            _CurrentEventData = doubletouchEventData;
            if (_CurrentEventData == null)
            {
                Debug.LogError(TAG + "Begin with empty event data!", gameObject);
            }
            else
            {
                OnDoubletouchBeginImpl(gestureDetectors);
            }
        }

        public void OnDoubletouchUpdate(DoubletouchEventData doubletouchEventData)
        {
            if (_CurrentEventData == null)
            {
                Debug.LogError(TAG + "Update while not began!", gameObject);
            }
            else if (_CurrentEventData != doubletouchEventData)
            {
                Debug.LogError(TAG + "Update with wrong event data instance!", gameObject);
            }
            else
            {
                OnDoubletouchUpdateImpl();
            }
        }

        public void OnDoubletouchEnd(DoubletouchEventData doubletouchEventData)
        {
            if (_CurrentEventData == null)
            {
                Debug.LogError(TAG + "End while not began!", gameObject);
            }
            else if (_CurrentEventData != doubletouchEventData)
            {
                Debug.LogError(TAG + "End with wrong event data instance!", gameObject);
            }
            else
            {
                OnDoubletouchEndImpl();
            }
            // Cleared even when the guards fail, so a mismatched End still leaves the selector
            // ready for the next Begin.
            _CurrentEventData = null;
        }
    }
}
