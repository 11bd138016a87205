using UnityEngine;
using UnityEngine.EventSystems;

namespace Our {
    /// <summary>
    /// Base class for gestures detector.
    /// </summary>
    public abstract class BaseDoubletouchGestureDetector {
        private const string TAG = "BaseDoubletouchGestureDetector: ";

        /// <summary>
        /// Updates gesture internal values using SourceEvent data.
        /// </summary>
        public abstract void Update();

        /// <summary>
        /// Calculates average distance error from begin touches to current touch positions.
        /// </summary>
        public abstract float CalcDistanceError(Vector2 beginTouch1, Vector2 beginTouch2);

        /// <summary>
        /// Detects parameters couldn't change during event and prepares for initialization.
        /// </summary>
        protected abstract bool Prepare(GameObject eventHandler);

        /// <summary>
        /// Initializes gestures event data.
        /// </summary>
        protected abstract void InitializeImpl();

        /// <summary>
        /// Sends gesture-specific begin event.
        /// </summary>
        protected abstract void SendBeginEventImpl();

        /// <summary>
        /// Sends gesture-specific update event.
        /// </summary>
        protected abstract void SendUpdateEventImpl();

        /// <summary>
        /// Sends gesture-specific end event.
        /// </summary>
        protected abstract void SendEndEventImpl();

        /// <summary>
        /// Initializes gesture data and prepares it for sending events.
        /// </summary>
        /// <returns>True, if gesture could handle current touch settings.</returns>
        public bool Initialize(DoubletouchEventData sourceEvent,
                               GameObject eventHandler) {
            // Returns false without logging when eventHandler is null. The detector is only ready
            // after Prepare accepts the handler.
            var result = false;
            // Stored before the null check, so a failed call still replaces any earlier source
            // event.
            SourceEvent = sourceEvent;
            if (SourceEvent == null) {
                Debug.LogError(TAG + "Cannot initialize {0} with empty source event!".Format_(GetType().Name));
            }
            else if (eventHandler != null) {
                EventHandler = eventHandler;
                // InitializeImpl runs only when Prepare accepts the handler, so event data is
                // built only for detectors that will be used.
                if (Prepare(eventHandler)) {
                    InitializeImpl();
                    result = true;
                }
                else {
                    // Cleared so a rejected detector keeps no handler from this attempt.
                    EventHandler = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Sends gesture event.
        /// </summary>
        public void SendBeginEvent() {
            // The flag pairs begin with end. These checks only log, and the event is sent anyway.
            if (_EventBegan) {
                Debug.LogError("BaseDoubletouchGestureDetector: Event began twice!");
            }
            _EventBegan = true;
            SendBeginEventImpl();
        }

        /// <summary>
        /// Sends gesture event. Should be between SendBeginEvent() and SendEndEvent() calls.
        /// </summary>
        public void SendUpdateEvent() {
            if (!_EventBegan) {
                Debug.LogError("BaseDoubletouchGestureDetector: Updating while no event began!");
            }
            SendUpdateEventImpl();
        }

        /// <summary>
        /// Sends gesture end event.
        /// </summary>
        public void SendEndEvent() {
            if (!_EventBegan) {
                Debug.LogError("BaseDoubletouchGestureDetector: Ending event which didn't began!");
            }
            SendEndEventImpl();
            // Reset after the send so the next gesture can begin without the double-begin error.
            _EventBegan = false;
        }

        /// <summary>
        /// Input event data received by GestureHandler.
        /// </summary>
        public DoubletouchEventData SourceEvent { get; private set; }

        /// <summary>
        /// GameObject which should receive corresponding messages.
        /// </summary>
        public GameObject EventHandler { get; private set; }

        private bool _EventBegan;
    }
}
