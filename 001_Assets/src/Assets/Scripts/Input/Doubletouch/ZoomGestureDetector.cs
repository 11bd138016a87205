/*
 * Turns the distance between the two touches into a zoom factor and sends zoom begin, update and
 * end events up from the handler object. The factor is the start distance divided by the current
 * distance, and each update also records its ratio to the previous factor. A start distance near
 * zero is stored as 0 and replaced by the first usable distance in Update. CalcDistanceError
 * scores how well the motion fits a spread change along one shared direction, as a sum of squared
 * distances.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our {
    public class ZoomGestureDetector : BaseDoubletouchGestureDetector {
        private const string TAG = "ZoomGestureDetector: ";

        public override void Update() {
            if (SourceEvent == null) {
                Debug.LogError(TAG + "Cannot update - not initialized!");
            }
            else {
                // 0 marks a missing baseline. The first update whose distance is not near zero
                // becomes the start, and until then the factor stays at 1.
                if (_OriginalDistance == 0) {
                    _OriginalDistance = SourceEvent.Distance;
                    if (Mathf.Approximately(_OriginalDistance, 0)) {
                        //We cannot zoom with starting rectangle of zero sides
                        _OriginalDistance = 0;
                    }
                }
                if (_OriginalDistance != 0) {
                    var oldZoom = _EventData._Zoom;
                    // Example: a start of 100 and a current distance of 80 give 1.25, and fingers
                    // spreading to 200 give 0.5.
                    _EventData._Zoom = _OriginalDistance / SourceEvent.Distance;
                    // Ratio to the previous factor: 1.25 followed by 1.0 gives 0.8, so multiplying
                    // all the deltas gives the current factor.
                    _EventData._ZoomDelta = _EventData._Zoom / oldZoom;
                }
                // Set even when no baseline exists yet.
                _EventData._DeltaTime = SourceEvent.DeltaTime;
            }
        }

        public override float CalcDistanceError(Vector2 beginTouch1, Vector2 beginTouch2) {
            var beginP = new[] {beginTouch1, beginTouch2};
            var currentP = new[] { SourceEvent.Touches[0].Position, SourceEvent.Touches[1].Position };

            //Option 1: do not rotate and change size of diagonals

            //Get initial and current diagonals' centers
            var initialDiagonalsCenter = beginP.Average();
            var currentDiagonalsCenter = currentP.Average();

            //Get center of these centers
            var averageDiagonalsCenter = (initialDiagonalsCenter + currentDiagonalsCenter) / 2;

            //Get vectors from initial diagonals' center to corner points
            var toBeginP = beginP[0] - initialDiagonalsCenter;
            var toCurrentP = currentP[0] - currentDiagonalsCenter;

            //Get average direction
            var averageDirection = (toBeginP + toCurrentP).normalized;

            //Get final diagonals' points by applying vectors' lengths to the average direction
            toBeginP = averageDirection * toBeginP.magnitude;
            toCurrentP = averageDirection * toCurrentP.magnitude;
            var newBeginP = new[] { averageDiagonalsCenter + toBeginP, averageDiagonalsCenter - toBeginP };
            var newCurrentP = new[] { averageDiagonalsCenter + toCurrentP, averageDiagonalsCenter - toCurrentP };

            //Calc error
            float minError = 0;
            for (int i = 0; i < 2; ++i) {
                minError += (beginP[i] - newBeginP[i]).sqrMagnitude;
                minError += (currentP[i] - newCurrentP[i]).sqrMagnitude;
            }

            return minError;
        }

        protected override bool Prepare(GameObject eventHandler) {
            return ExecuteEvents.CanHandleEvent<IZoomBeginEventHandler>(eventHandler)
                || ExecuteEvents.CanHandleEvent<IZoomUpdateEventHandler>(eventHandler)
                || ExecuteEvents.CanHandleEvent<IZoomEndEventHandler>(eventHandler);
        }

        protected override void InitializeImpl() {
            if (SourceEvent == null) {
                Debug.LogError(TAG + "Cannot initialize from empty data!");
            }
            else {
                _EventData = new ZoomEventData(SourceEvent.EventSystem);
                _EventData.Reset();

                _OriginalDistance = SourceEvent.Distance;
                // Neutral values, so a begin event sent before any update reports no zoom.
                _EventData._Zoom = 1;
                _EventData._ZoomDelta = 1;

                //We cannot zoom with starting rectangle of zero sides
                if (Mathf.Approximately(_OriginalDistance, 0)) {
                    _OriginalDistance = 0;
                }
            }
        }

        protected override void SendBeginEventImpl() {
            ExecuteEvents.ExecuteHierarchy(EventHandler, _EventData, ExecuteMultitouchEvents.zoomBeginHandler);
        }

        protected override void SendUpdateEventImpl() {
            ExecuteEvents.ExecuteHierarchy(EventHandler, _EventData, ExecuteMultitouchEvents.zoomUpdateHandler);
        }

        protected override void SendEndEventImpl() {
            ExecuteEvents.ExecuteHierarchy(EventHandler, _EventData, ExecuteMultitouchEvents.zoomEndHandler);
        }

        private ZoomEventData _EventData;
        /// <summary>
        /// Start distance; 0 means there is no usable baseline yet.
        /// </summary>
        private float _OriginalDistance;
    }
}
