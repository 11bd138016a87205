/*
 * Reports how far the midpoint of the two touches has moved since the gesture began, and sends
 * scroll begin, update and end events up from the handler object. Each Update derives the total
 * offset and its change since the previous update from the source event's midpoint.
 * CalcDistanceError scores how well the motion from the begin touches fits a pure translation, as
 * a sum of squared distances where lower means a better fit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our {
    public class ScrollGestureDetector : BaseDoubletouchGestureDetector {
        private const string TAG = "ScrollGestureDetector: ";

        public override void Update() {
            if (SourceEvent == null) {
                Debug.LogError(TAG + "Cannot update - not initialized!");
            }
            else {
                var oldScroll = _EventData._Scroll;
                // Start minus current midpoint: moving both fingers right by 30 gives (-30, 0).
                _EventData._Scroll = _OriginalCenterPos - SourceEvent.CenterPosition;

                // The first update compares against the zero set at initialize.
                _EventData._ScrollDelta = _EventData._Scroll - oldScroll;
                _EventData._DeltaTime = SourceEvent.DeltaTime;
            }
        }

        /// <summary>
        /// Needs SourceEvent set. It divides by nothing, so coinciding touches need no special
        /// case.
        /// </summary>
        public override float CalcDistanceError(Vector2 beginTouch1, Vector2 beginTouch2) {
            var beginP = new[] { beginTouch1, beginTouch2 };
            var currentP = new[] { SourceEvent.Touches[0].Position, SourceEvent.Touches[1].Position };

            //Option 1: do not rotate and change size of diagonals

            //Get initial and current diagonals' centers
            var initialDiagonalsCenter = beginP.Average();
            var currentDiagonalsCenter = currentP.Average();

            //Get vectors from initial diagonals' center to corner points
            var toBeginP = beginP[0] - initialDiagonalsCenter;
            var toCurrentP = currentP[0] - currentDiagonalsCenter;

            //Get average of vectors
            var distanceVector = (toBeginP + toCurrentP) / 2;

            var newBeginP = new[] { initialDiagonalsCenter + distanceVector, initialDiagonalsCenter - distanceVector };
            var newCurrentP = new[] { currentDiagonalsCenter + distanceVector, currentDiagonalsCenter - distanceVector };

            //Calc error
            float minError = 0;
            for (int i = 0; i < 2; ++i) {
                minError += (beginP[i] - newBeginP[i]).sqrMagnitude;
                minError += (currentP[i] - newCurrentP[i]).sqrMagnitude;
            }

            return minError;
        }

        protected override bool Prepare(GameObject eventHandler) {
            return ExecuteEvents.CanHandleEvent<IScrollBeginEventHandler>(eventHandler)
                || ExecuteEvents.CanHandleEvent<IScrollUpdateEventHandler>(eventHandler)
                || ExecuteEvents.CanHandleEvent<IScrollEndEventHandler>(eventHandler);
        }

        protected override void InitializeImpl() {
            _EventData = new ScrollEventData(SourceEvent.EventSystem);
            _EventData.Reset();

            // Captured at begin, so touch positions and derived values must be current before
            // Initialize is called.
            _OriginalCenterPos = SourceEvent.CenterPosition;
            _EventData._Scroll = Vector2.zero;
            _EventData._ScrollDelta = Vector2.zero;
            _EventData._DeltaTime = 0;
        }

        protected override void SendBeginEventImpl() {
            ExecuteEvents.ExecuteHierarchy(EventHandler, _EventData, ExecuteMultitouchEvents.scrollBeginHandler);
        }

        protected override void SendUpdateEventImpl() {
            ExecuteEvents.ExecuteHierarchy(EventHandler, _EventData, ExecuteMultitouchEvents.scrollUpdateHandler);
        }

        protected override void SendEndEventImpl() {
            ExecuteEvents.ExecuteHierarchy(EventHandler, _EventData, ExecuteMultitouchEvents.scrollEndHandler);
        }

        private ScrollEventData _EventData;
        private Vector2 _OriginalCenterPos = Vector2.zero;
    }
}
