/*
 * Receives begin, update and end calls for a double-touch and keeps the detectors whose Initialize
 * accepts the event data and the configured handler object. It hands those detectors to a gesture
 * selector that drives their events. One event data instance is tracked from begin to end. Update
 * or end calls with another instance, or with no gesture begun, are logged and skip the selector.
 * If the selector is null at begin, the data is still tracked, so later calls pass their checks
 * but do nothing. Awake creates rotate, scroll and zoom detectors and adds a
 * OneGesturePerFrameSelector when none is set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our {
    public class DoubletouchGesturesDetector : MonoBehaviour {
        private const string TAG = "DoubletouchGestureHandler: ";

        [Tooltip ("Object which should receive and process gestures.")]
        [SerializeField]
        private GameObject _GestureHandler;
        [Tooltip ("Selects gestures.")]
        [SerializeField]
        private BaseGestureSelector _GestureSelector;

        private List<BaseDoubletouchGestureDetector> _GestureDetectors = new List<BaseDoubletouchGestureDetector> ();
        /// <summary>
        /// Refilled at each begin and cleared at end. The same instance goes to the selector, which
        /// may keep a reference to it, as AllGesturesPerFrameSelector does.
        /// </summary>
        private List<BaseDoubletouchGestureDetector> _CurrentGestureDetectors = new List<BaseDoubletouchGestureDetector> ();
        private DoubletouchEventData _CurrentEventData;

        public BaseGestureSelector GestureSelector {
            get {
                return _GestureSelector;
            }
            set {
                // Swapping mid-gesture would send update and end calls to a selector that never
                // got the begin call, so the change is refused and logged.
                if (_CurrentEventData != null) {
                    Debug.LogError ("DoubletouchGestureHandler: Cannot change gesture selector during gesture processing!", gameObject);
                }
                else {
                    _GestureSelector = value;
                }
            }
        }

        public void OnDoubletouchBegin (DoubletouchEventData doubletouchEventData) {
            // Only logged: the new data replaces the old without ending the earlier gesture.
            if (_CurrentEventData != null) {
                Debug.LogError ("DoubletouchGestureHandler: Begin while already running!", gameObject);
            }
            _CurrentEventData = doubletouchEventData;
            if (_CurrentEventData == null) {
                Debug.LogError ("DoubletouchGestureHandler: Begin with empty event data!", gameObject);
            }
            else if (GestureSelector != null) {
                _CurrentGestureDetectors.Clear ();
                for (int i = 0; i < _GestureDetectors.Count; ++i) {
                    BaseDoubletouchGestureDetector gestureDetector = _GestureDetectors [i];
                    if (gestureDetector.Initialize (_CurrentEventData, _GestureHandler)) {
                        _CurrentGestureDetectors.Add (gestureDetector);
                    }
                }
                GestureSelector.OnDoubletouchBegin (doubletouchEventData, _CurrentGestureDetectors);
            }
        }

        public void OnDoubletouchUpdate (DoubletouchEventData doubletouchEventData) {
            if (_CurrentEventData == null) {
                Debug.LogError ("DoubletouchGestureHandler: Update while not began!", gameObject);
            }
            else if (_CurrentEventData != doubletouchEventData) {
                Debug.LogError ("DoubletouchGestureHandler: Update with wrong event data instance!", gameObject);
            }
            else if (GestureSelector != null) {
                GestureSelector.OnDoubletouchUpdate (doubletouchEventData);
            }
        }

        public void OnDoubletouchEnd (DoubletouchEventData doubletouchEventData) {
            if (_CurrentEventData == null) {
                Debug.LogError ("DoubletouchGestureHandler: End while not began!", gameObject);
            }
            else if (_CurrentEventData != doubletouchEventData) {
                Debug.LogError ("DoubletouchGestureHandler: End with wrong event data instance!", gameObject);
            }
            else if (GestureSelector != null) {
                GestureSelector.OnDoubletouchEnd (doubletouchEventData);
            }
            // Cleared even after a logged mismatch, so the next begin starts from an empty state.
            _CurrentEventData = null;
            _CurrentGestureDetectors.Clear ();
        }

        protected void Awake () {
            _GestureDetectors.Add (new RotateGestureDetector ());
            _GestureDetectors.Add (new ScrollGestureDetector ());
            _GestureDetectors.Add (new ZoomGestureDetector ());

            if (GestureSelector == null) {
                GestureSelector = gameObject.AddComponent<OneGesturePerFrameSelector> ();
            }
        }
    }
}
