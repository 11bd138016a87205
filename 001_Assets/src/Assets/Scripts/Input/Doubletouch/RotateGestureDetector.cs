/*
 * Follows the angle of the vector from the first touch to the second and sends rotate begin,
 * update and end events up from the handler object. InitializeImpl records the starting angle.
 * Each Update stores the change since the previous update, wrapped by Mathf.DeltaAngle, and the
 * plain difference from the start. CalcDistanceError scores how well the motion fits a rotation
 * either about the touches' midpoint or about one still finger, and returns the smallest sum of
 * squared distances.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our {
    /// <summary>
    /// Detects rotate gestures.
    /// </summary>
    public class RotateGestureDetector : BaseDoubletouchGestureDetector {
        private const string TAG = "RotateGestureDetector: ";

        /// <summary>
        /// Updates rotation angle using input event.
        /// </summary>
        public override void Update() {
            if (SourceEvent == null) {
                Debug.LogError(TAG + "Cannot update - not initialized!");
            }
            else {

                //Store angle from previous frame
                var oldAngle = _EventData._Angle;
                // Keeps the previous angle when the touches coincide, which gives a per-update
                // change of 0. Example: going from 350 to 10, Mathf.DeltaAngle gives 20, while
                // with a start angle of 350 the since-start value is 10 - 350 = -340.
                UpdateAngle();

                //Store angle change for every frame
                _EventData._DeltaAngle = Mathf.DeltaAngle(oldAngle, _EventData._Angle);
                //Store angle change from begin of gesture
                _EventData._DeltaBeginAngle = _EventData._Angle - _EventData._BeginAngle;
                _EventData._DeltaTime = SourceEvent.DeltaTime;
            }
        }

        /// <summary>
        /// Expects Initialize to have set SourceEvent. Returns positive infinity when the begin or
        /// current touches nearly coincide, because both options are skipped then.
        /// </summary>
        public override float CalcDistanceError(Vector2 beginTouch1, Vector2 beginTouch2) {

            var beginP = new[] { beginTouch1, beginTouch2 };
            var currentP = new[] { SourceEvent.Touches[0].Position, SourceEvent.Touches[1].Position };

            var minError1 = float.PositiveInfinity;
            // One entry per choice of pivot finger in option 2.
            var minError2 = new[] { float.PositiveInfinity, float.PositiveInfinity };

            //Option 1: do not change roations of diagonals

            //Get initial and current diagonals' centers
            var initialDiagonalsCenter = beginP.Average();
            var currentDiagonalsCenter = currentP.Average();

            //Get center of these centers
            var averageDiagonalsCenter = (initialDiagonalsCenter + currentDiagonalsCenter) / 2;

            //Get vectors from initial diagonals' center to corner points
            var toBeginP1 = beginP[0] - initialDiagonalsCenter;
            var toCurrentP1 = currentP[0] - currentDiagonalsCenter;

            //Get vectors' lengths
            var l1 = toBeginP1.magnitude;
            var l2 = toCurrentP1.magnitude;
            // Half the average touch spread. Example: a begin spread of 100 and a current spread
            // of 120 give l1 50, l2 60 and averageLength 55.
            var averageLength = (l1 + l2) / 2;

            //Recalculate vectors' lengths
            if (!(Mathf.Approximately(l1, 0) || Mathf.Approximately(l2, 0))) {
                toBeginP1 = toBeginP1 / l1 * averageLength;
                toCurrentP1 = toCurrentP1 / l2 * averageLength;
                
                // Each pair is rebuilt as a segment of length 2 * averageLength, centered on the
                // shared center and keeping its own direction. The error therefore grows with
                // center drift and spread change but not with turning.
                var newBeginP = new[] { averageDiagonalsCenter + toBeginP1, averageDiagonalsCenter - toBeginP1 };
                var newCurrentP = new[] { averageDiagonalsCenter + toCurrentP1, averageDiagonalsCenter - toCurrentP1 };

                //Calc error
                minError1 = 0;
                for (int i = 0; i < 2; ++i) {
                    minError1 += (beginP[i] - newBeginP[i]).sqrMagnitude;
                    minError1 += (currentP[i] - newCurrentP[i]).sqrMagnitude;
                }

                //Option 2: change rotation of diagonals

                for (int i = 0; i < 2; ++i) {
                    // np is the pivot finger and op the other one. The model keeps the pivot near
                    // one point and lets the other finger swing around it at the average spread.
                    var np1 = beginP[i];
                    var np2 = currentP[i];
                    var op1 = beginP[1 - i];
                    var op2 = currentP[1 - i];

                    var npc1 = (np1 + np2) / 2;
                    // Twice the half spread gives the full spread, 110 in the example above.
                    var vec1 = (op1 - np1).normalized * averageLength * 2;
                    var vec2 = (op2 - np2).normalized * averageLength * 2;
                    var npd1 = npc1 + vec1;
                    var npd2 = npc1 + vec2;

                    minError2[i] = 0;
                    // A pivot finger that moves by d adds 2 * (d / 2)^2 = d^2 / 2.
                    minError2[i] += (npc1 - np1).sqrMagnitude;
                    minError2[i] += (npc1 - np2).sqrMagnitude;
                    minError2[i] += (op1 - npd1).sqrMagnitude;
                    minError2[i] += (op2 - npd2).sqrMagnitude;
                }
            }

            var newMinError = Mathf.Min(Mathf.Min(minError1, minError2[0]), minError2[1]);
            return newMinError;
        }

        protected override bool Prepare(GameObject eventHandler) {
            return ExecuteEvents.CanHandleEvent<IRotateBeginEventHandler>(eventHandler)
                || ExecuteEvents.CanHandleEvent<IRotateUpdateEventHandler>(eventHandler)
                || ExecuteEvents.CanHandleEvent<IRotateEndEventHandler>(eventHandler);
        }

        protected override void InitializeImpl() {
            _EventData = new RotateEventData(SourceEvent.EventSystem);
            _EventData.Reset();

            _EventData._Angle = 0;
            UpdateAngle();
            _EventData._DeltaAngle = 0;
            _EventData._BeginAngle = _EventData._Angle;
            _EventData._DeltaBeginAngle = 0;
            _EventData._DeltaTime = 0;
        }

        protected override void SendBeginEventImpl() {
            // ExecuteHierarchy starts at EventHandler and goes up through its parents to the first
            // object that has an IRotateBeginEventHandler.
            ExecuteEvents.ExecuteHierarchy(EventHandler, _EventData, ExecuteMultitouchEvents.rotateBeginHandler);
        }

        protected override void SendUpdateEventImpl() {
            ExecuteEvents.ExecuteHierarchy(EventHandler, _EventData, ExecuteMultitouchEvents.rotateUpdateHandler);
        }

        protected override void SendEndEventImpl() {
            ExecuteEvents.ExecuteHierarchy(EventHandler, _EventData, ExecuteMultitouchEvents.rotateEndHandler);
        }

        /// <summary>
        /// The direction between coincident touches is undefined, so the last angle is kept.
        /// </summary>
        private void UpdateAngle() {
            if (!SourceEvent.IsZeroDistance) {
                _EventData._Angle = MathUtils.FindAngleDeg(SourceEvent.Direction);
            }
        }

        private RotateEventData _EventData;
    }
}
