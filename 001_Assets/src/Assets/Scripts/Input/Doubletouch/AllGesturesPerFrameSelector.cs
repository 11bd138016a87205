/*
 * Passes a double-touch gesture to every detector that accepted it. Begin stores the given list
 * and sends each detector a begin event. Each update refreshes every detector and then sends its
 * update event. End sends end events and drops the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our {
    /// <summary>
    /// Selects all available gestures.
    /// </summary>
    public class AllGesturesPerFrameSelector : BaseGestureSelector {
        private const string TAG = "AllGesturesPerFrameSelector: ";

        protected override void OnDoubletouchBeginImpl(List<BaseDoubletouchGestureDetector> gestureDetectors) {
            _GestureDetectors = gestureDetectors;
            for (int i = 0; i < _GestureDetectors.Count; ++i) {
                _GestureDetectors[i].SendBeginEvent();
            }
        }

        protected override void OnDoubletouchUpdateImpl() {
            for (int i = 0; i < _GestureDetectors.Count; ++i) {
                // Refreshing first means each update event carries this frame's values rather than
                // the previous ones.
                _GestureDetectors[i].Update();
                _GestureDetectors[i].SendUpdateEvent();
            }
        }

        protected override void OnDoubletouchEndImpl() {
            for (int i = 0; i < _GestureDetectors.Count; ++i) {
                _GestureDetectors[i].SendEndEvent();
            }
            _GestureDetectors = null;
        }

        private List<BaseDoubletouchGestureDetector> _GestureDetectors;
    }
}
