/*
 * Holds the two touch points of a double-touch and the values derived from them: the vector from
 * the first touch to the second, its length, a near-zero-length flag, the midpoint, and the
 * changes of length and midpoint since the previous update. InitializeTouches sets the derived
 * values with zero changes. UpdateTouches must be called after the positions move, because it
 * measures changes against its own previous call.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our {
    public class DoubletouchEventData : BaseEventData {
        private const string TAG = "MultitouchEventData: ";

        public DoubletouchEventData (EventSystem eventSystem)
        : base (eventSystem) {
            // Both slots start as default TouchData with zero positions, so values derived before
            // positions are set give distance 0 and IsZeroDistance true.
            _Touches = new TouchData [] { new TouchData (), new TouchData () };
            EventSystem = eventSystem;
        }

        public EventSystem EventSystem { get; private set; }

        /// <summary>
        /// Returns the array itself. Because array elements are variables,
        /// Touches[i].SetNewPosition changes the stored struct, while calling it on a copy held in
        /// a local would not.
        /// </summary>
        public TouchData [] Touches {
            get {
                return _Touches;
            }
        }

        public Vector2 Direction { get; private set; }

        public float Distance { get; private set; }

        public bool IsZeroDistance { get; private set; }

        public float DeltaDistance { get; private set; }

        public Vector2 CenterPosition { get; private set; }

        public Vector2 DeltaCenterPositon { get; private set; }

        public float DeltaTime { get; private set; }

        public void InitializeTouches () {
            CalcNewValues ();
            DeltaDistance = 0;
            DeltaCenterPositon = Vector2.zero;
            DeltaTime = 0;
        }

        public void UpdateTouches () {
            var oldDistance = Distance;
            var oldCenterPositon = CenterPosition;
            CalcNewValues ();
            // Example: a length of 100 followed by 120 gives DeltaDistance 20.
            DeltaDistance = Distance - oldDistance;
            DeltaCenterPositon = CenterPosition - oldCenterPositon;
            DeltaTime = Time.unscaledDeltaTime;
        }

        private void CalcNewValues () {
            var p1 = Touches [0].Position;
            var p2 = Touches [1].Position;
            Direction = p2 - p1;
            Distance = Direction.magnitude;
            IsZeroDistance = Mathf.Approximately (Distance, 0);
            CenterPosition = (p1 + p2) / 2;
        }

        public struct TouchData {
            public TouchData (int fingerId, Vector2 currentPosition) {
                FingerId = fingerId;
                Position = currentPosition;
                DeltaPosition = Vector2.zero;
            }

            public int FingerId { get; private set; }

            public Vector2 Position { get; private set; }

            public Vector2 DeltaPosition { get; private set; }

            public void SetNewPosition (Vector2 newPosition) {
                DeltaPosition = newPosition - Position;
                Position = newPosition;
            }
        }

        private TouchData [] _Touches;
    }
}
