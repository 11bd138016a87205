/*
 * Adds a three-state mode machine to touch input that decides each frame whether touches feed
 * ordinary pointer processing or a doubletouch event. Process first calls UpdateCurrentMode, which
 * begins or ends a doubletouch based on the touch count from the touch source. It then runs base
 * processing in Singletouch and updates the tracked fingers in Multitouch; in AfterMultitouch it
 * does neither. A doubletouch run clears pointer presses and drags, creates a
 * DoubletouchEventData, and passes begin, update and end calls to every MultitouchEventModuleBase
 * on this GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our
{
    public class MultitouchInputModule : TouchInputModule
    {
        private const string TAG = "MultitouchInputModule: ";

        /// <summary>
        /// Singletouch feeds the base module and Multitouch feeds the event modules.
        /// AfterMultitouch ignores touches until all are released or a new allowed doubletouch
        /// starts.
        /// </summary>
        public enum Mode
        {
            Singletouch,
            Multitouch,
            AfterMultitouch
        }

        public Mode CurrentMode
        {
            get { return _CurrentMode; }
            private set { _CurrentMode = value; }
        }

        /// <summary>
        /// Filled once in Start, so event modules must already be on this GameObject by then.
        /// </summary>
        protected List<MultitouchEventModuleBase> _EventModules;
		
        [Tooltip("If checked, when third touch occurs, doubletouch event will be ended. If false, it will be ignored.")]
        [SerializeField]
        private bool _ThirdTouchCancelsDoubletouchEvent = false;

        private BaseTouchSource _Input;
        private Mode _CurrentMode = Mode.Singletouch;
        /// <summary>
        /// Expected to be non-null only in Multitouch mode; BeginMultitouch and ProcessSingletouch
        /// log and drop it if they find it at other times.
        /// </summary>
        private DoubletouchEventData _CurrentDoubletouch = null;

        [SerializeField]
        [Tooltip("If checked, multitouch events will be generated, if unchecked, each touch will be processed as separate, individual touch.")]
        private bool _EnableMultitouch = true;

        [SerializeField]
        [Tooltip("If checked, when multitouch occurs with one or more touches from previous multitouch, new event will be generated. " +
                 "If unchecked, user must release all touches before next multitouch event is processed.")]
        private bool _AllowRestoreFinishedMultitouch = true;

        public override void Process()
        {
            UpdateCurrentMode();

            if (CurrentMode == Mode.Singletouch)
            {
                ProcessSingletouch();
            }
            else if (CurrentMode == Mode.Multitouch)
            {
                ProcessMultitouch();
            }

            // Runs in every mode, so the selected UI object keeps getting its update event during
            // a doubletouch too.
            SendUpdateEventToSelectedObject();
        }

        private void SendUpdateEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null)
            {
                return;
            }

            BaseEventData eventData = GetBaseEventData();
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, eventData, ExecuteEvents.updateSelectedHandler);
        }

		protected override void Awake()
		{
			base.Awake();
			// Read once here, so TouchSource.CurrentTouchSource must already be set when this
			// component awakes.
			_Input = TouchSource.CurrentTouchSource;
		}
		
		protected override void Start()
		{
			base.Start();
			_EventModules = new List<MultitouchEventModuleBase>(gameObject.GetComponents<MultitouchEventModuleBase>());
		}
		
        protected bool IsTouchCountAllowedForMultitouch(int touchCount)
        {
            // Examples: 2 touches are always allowed. Three or more are allowed only when
            // _ThirdTouchCancelsDoubletouchEvent is false. 0 or 1 never are.
            return touchCount == 2 || (touchCount > 2 && !_ThirdTouchCancelsDoubletouchEvent);
        }
		
        private void UpdateCurrentMode()
        {
            int touchCount = _Input.TouchCount;
            // Example: in Singletouch, two touches with multitouch enabled begin a run. In
            // Multitouch, dropping to one touch ends the run and sets AfterMultitouch; so does a
            // third touch when it cancels.
            if (CurrentMode == Mode.Singletouch  || CurrentMode == Mode.Multitouch)
            {
                if (_EnableMultitouch && IsTouchCountAllowedForMultitouch(touchCount) && CurrentMode == Mode.Singletouch)
                {
                    BeginMultitouch();
                }
                else if (!IsTouchCountAllowedForMultitouch(touchCount) && CurrentMode == Mode.Multitouch)
                {
                    EndMultitouch();
                }
            }
            else if (CurrentMode == Mode.AfterMultitouch)
            {
                // After a run, releasing every touch returns to Singletouch. With
                // _AllowRestoreFinishedMultitouch, reaching an allowed count again begins a new
                // run; _EnableMultitouch is not checked on this path.
                if (touchCount == 0)
                {
                    CurrentMode = Mode.Singletouch;
                }
                else if (_AllowRestoreFinishedMultitouch && IsTouchCountAllowedForMultitouch(touchCount))
                {
                    BeginMultitouch();
                }
            }
        }

        private void BeginMultitouch()
        {
            // Presses, drags and selection left over from single-touch processing are released
            // first, so UI elements are not left pressed while touches go to the event modules.
            ClearTouches();
            CurrentMode = Mode.Multitouch;
            if (_CurrentDoubletouch != null)
            {
                Debug.LogError(TAG + "Logic error: there are leftover touch data!", gameObject);
                _CurrentDoubletouch = null;
            }
            int touchCount = _Input.TouchCount;
            // If the count is not allowed here, EndMultitouch moves to AfterMultitouch and no
            // begin event is sent.
            if (!IsTouchCountAllowedForMultitouch(touchCount))
            {
                Debug.LogError(TAG + StringExtensions.Format_("Cannot start multitouch - touch count ({0}) is not allowed for multitouch!", touchCount), gameObject);
                EndMultitouch();
                return;
            }
            _CurrentDoubletouch = new DoubletouchEventData(eventSystem);
            if (!IsTouchCountAllowedForMultitouch(touchCount))
            {
                _CurrentDoubletouch = null;
                EndMultitouch();
                return;
            }
            // Copies the finger id and start position of the first touches, in source order, up to
            // the number of slots in Touches. Extra touches, such as a non-cancelling third one,
            // are not tracked.
            for (int i = 0; i < touchCount && i < _CurrentDoubletouch.Touches.Length; i++)
            {
                OurTouch touch = _Input.GetTouch(i);
                ref DoubletouchEventData.TouchData mtData = ref _CurrentDoubletouch.Touches[i];
                mtData = new DoubletouchEventData.TouchData(touch._FingerId, touch._Position);
            }
            if (CurrentMode == Mode.Multitouch)
            {
                if (_CurrentDoubletouch == null)
                {
                    Debug.LogError(TAG + "Multitouch event data variable is empty!", gameObject);
                    return;
                }
                // InitializeTouches runs after every slot is filled and before the modules see the
                // data in their begin call.
                _CurrentDoubletouch.InitializeTouches();
                ExecuteEventModuleBegin(_CurrentDoubletouch);
            }
        }
		
        private void EndMultitouch()
        {
            if (CurrentMode != Mode.Multitouch)
            {
                Debug.LogError(TAG + "Requested end multitouch while current mode is not multitouch!", gameObject);
            }
            // The mode changes before the modules get the end call, and the data is dropped
            // afterwards, so the next BeginMultitouch finds no leftover.
            CurrentMode = Mode.AfterMultitouch;
            if (_CurrentDoubletouch != null)
            {
                ExecuteEventModuleEnd(_CurrentDoubletouch);
            }
            _CurrentDoubletouch = null;
        }

        protected bool ExecuteEventModuleBegin(DoubletouchEventData data)
        {
            bool eventUsed = false;
            foreach (MultitouchEventModuleBase module in _EventModules)
            {
                // Every module is called even after one reports the event as used; the result is
                // true if any module used it.
                eventUsed |= module.OnMultitouchEventBegin(data);
            }
            return eventUsed;
        }

        protected bool ExecuteEventModuleUpdate(DoubletouchEventData data)
        {
            bool eventUsed = false;
            foreach (MultitouchEventModuleBase module in _EventModules)
            {
                eventUsed |= module.OnMultitouchEventUpdate(data);
            }
            return eventUsed;
        }

        protected bool ExecuteEventModuleEnd(DoubletouchEventData data)
        {
            bool eventUsed = false;
            foreach (MultitouchEventModuleBase module in _EventModules)
            {
                eventUsed |= module.OnMultitouchEventEnd(data);
            }
            return eventUsed;
        }

        private void ProcessSingletouch()
        {
            if (_CurrentMode != Mode.Singletouch)
            {
                Debug.LogError(TAG + StringExtensions.Format_("Bad mode {0} (exprected {1})!", _CurrentMode, Mode.Singletouch), gameObject);
                return;
            }
            if (_CurrentDoubletouch != null)
            {
                Debug.LogError(TAG + "Leftover doubletouch data!", gameObject);
                _CurrentDoubletouch = null;
            }
            base.Process();
        }

        private void ProcessMultitouch()
        {
            if (_CurrentMode != Mode.Multitouch)
            {
                Debug.LogError(TAG + StringExtensions.Format_("Bad mode {0} (exprected {1})!", _CurrentMode, Mode.Multitouch), gameObject);
                return;
            }
            if (_CurrentDoubletouch == null)
            {
                Debug.LogError(TAG + "Doubletouch data variable is empty!", gameObject);
                EndMultitouch();
                return;
            }
            // count tallies the tracked fingers that are still present. Example: with tracked ids
            // 0 and 1 and current touches with ids 1 and 2, only id 1 matches, so count is 1. The
            // run then ends because a tracked finger lifted.
            int count = 0;
            int touchCount = _Input.TouchCount;
            for (int i = 0; i < touchCount; i++)
            {
                OurTouch touch = _Input.GetTouch(i);
                for (int j = 0; j < _CurrentDoubletouch.Touches.Length; j++)
                {
                    DoubletouchEventData.TouchData swipeData = _CurrentDoubletouch.Touches[j];
                    if (swipeData.FingerId == touch._FingerId)
                    {
                        // SetNewPosition runs on a local copy and the result is written back
                        // through a ref, so the array slot holds the new value even if TouchData
                        // is a value type.
                        swipeData.SetNewPosition(touch._Position);
                        ref DoubletouchEventData.TouchData mtData = ref _CurrentDoubletouch.Touches[j];
                        mtData = swipeData;
                        count++;
                        break;
                    }
                }
            }
            if (count != _CurrentDoubletouch.Touches.Length)
            {
                EndMultitouch();
                return;
            }
            // UpdateTouches runs only after all tracked positions are set, and before the modules
            // read the data.
            _CurrentDoubletouch.UpdateTouches();
            ExecuteEventModuleUpdate(_CurrentDoubletouch);
        }



        public override void ActivateModule()
        {
            base.ActivateModule();
            // When reactivated during or after a doubletouch, pointer state is cleared. The user
            // must then release all touches or re-form a doubletouch before single-touch
            // processing resumes.
            if (CurrentMode != Mode.Singletouch)
            {
                ClearTouches();
                CurrentMode = Mode.AfterMultitouch;
            }
        }

        public override void DeactivateModule()
        {
            // An active run is ended first, so event modules get their end call before the base
            // module shuts down.
            if(_CurrentMode == Mode.Multitouch)
            {
                EndMultitouch();
            }
            base.DeactivateModule();
        }
        
        protected void ClearTouches()
        {
            // For each pointer, this leaves hovered objects, sends pointer up to the pressed
            // object, marks the press ineligible for a click and ends any drag, so no click fires
            // when the finger later lifts.
            foreach (PointerEventData pointerEvent in m_PointerData.Values)
            {
                if (pointerEvent != null)
                {
                    HandlePointerExitAndEnter(pointerEvent, null);
                    ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
                    pointerEvent.eligibleForClick = false;
                    pointerEvent.pointerPress = null;
                    pointerEvent.rawPointerPress = null;
                    pointerEvent.dragging = false;
                    if (pointerEvent.pointerDrag != null)
                    {
                        ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.endDragHandler);
                    }
                    pointerEvent.pointerDrag = null;
                    if (_DragState != DragState.Ignored)
                    {
                        EndDrag();
                    }
                }
            }
            ClearSelection();
        }
    }
}
