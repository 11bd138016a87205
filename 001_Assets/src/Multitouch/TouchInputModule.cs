/*
 * An EventSystem input module that turns touches, or the left mouse button where touch isn't
 * supported, into pointer down, up, click, drag and drop events. Process runs once per frame. For
 * each pointer it handles the press and release, updates the pressure tracking of real touches,
 * and then handles move and drag. A single pointer at a time can drive the camera drag handler,
 * through Ignored, Pending and Dragging states that end on release or on deactivation. Per-finger
 * pressure listeners raise begin and end pressure touch events, and validator delegates can veto
 * clicks and pressure touch begins.
 */
using System.Collections.Generic;
using Maths;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our
{
    /// <summary>
    /// The game's touch input module: touches (the left mouse button where touch is not supported) press, click and
    /// drag UI objects; a pointer whose drag no UI object takes drags the camera (CameraDragHandler); a hard enough
    /// touch sends pressure touch events; listeners may refuse clicks and pressure touches.
    /// </summary>
    public class TouchInputModule : PointerInputModule
    {
        private const string TAG = "TouchInputModule: ";

        public enum DragState
        {
            Ignored,    // no pointer drags the camera
            Pending,    // a pointer is down, the camera drag starts once it moves past the drag threshold
            Dragging    // the pointer drags the camera
        }

        public delegate void PointerEventDelegate(PointerEventData pointerEvent);
        public delegate bool ValidatePointerEventDelegate(PointerEventData pointerEvent);

        /// <summary>
        /// Called for every pointer on every frame from ProcessTouchPress, after press handling and
        /// before release handling, not only on presses.
        /// </summary>
        public PointerEventDelegate _OnPointerEventProcessed;
        /// <summary>
        /// Multicast validators: IsValid requires every delegate in the invocation list to return
        /// true.
        /// </summary>
        public ValidatePointerEventDelegate _OnValidateClick;
        public ValidatePointerEventDelegate _OnValidatePressureTouchBegin;

        [SerializeField]
        protected GameObject _CameraDragHandler = null;

        [SerializeField]
        [Tooltip("Touch pressure (1 is an average touch) from which the touch is a pressure touch.")]
        protected float _PressureTouchMinimumPressure = 3f;

        [SerializeField]
        protected float _PressureTouchMinimumHoldTime = 0.1f;

        /// <summary>
        /// Paired with _CameraDragPointer: the pointer is non-null exactly when the state isn't
        /// Ignored, since every path that sets Ignored also clears it.
        /// </summary>
        protected DragState _DragState = DragState.Ignored;
        private PointerEventData _CameraDragPointer;

        /// <summary>
        /// Registered objects get every begin pressure touch event in addition to the touched
        /// hierarchy, but not the end events. Registration skips duplicates.
        /// </summary>
        private readonly List<GameObject> _PressureTouchEventHandlers = new List<GameObject>();
        /// <summary>
        /// Keyed by fingerId; an entry is made on press or when missing, and removed on release.
        /// </summary>
        private readonly Dictionary<int, TouchPressureListener> _PressureListeners = new Dictionary<int, TouchPressureListener>();

        public GameObject CameraDragHandler
        {
            get { return _CameraDragHandler; }
            set { _CameraDragHandler = value; }
        }

        public void RegisterPressureTouchEventHandler(GameObject handler)
        {
            if (!_PressureTouchEventHandlers.Contains(handler))
            {
                _PressureTouchEventHandlers.Add(handler);
            }
        }

        public void UnregisterPressureTouchEventHandler(GameObject handler)
        {
            _PressureTouchEventHandlers.Remove(handler);
        }

        public override void Process()
        {
            if (Input.touchSupported)
            {
                ProcessTouchEvents();
            }
            else
            {
                ProcessFakeTouchEvents();
            }
        }

        public override void DeactivateModule()
        {
            base.DeactivateModule();
            // Ending the drag first sends an end event to the camera handler if it is dragging, so
            // it isn't left mid-drag.
            EndDrag();
            _PressureListeners.Clear();
            ClearSelection();
        }

        private void ProcessFakeTouchEvents()
        {
            MouseButtonEventData leftPressData = GetMousePointerEventData().GetButtonState(PointerEventData.InputButton.Left).eventData;
            PointerEventData pointerEvent = leftPressData.buttonData;
            if (leftPressData.PressedThisFrame())
            {
                pointerEvent.delta = Vector2.zero;
            }
            ProcessTouchPress(pointerEvent, leftPressData.PressedThisFrame(), leftPressData.ReleasedThisFrame());
            // Move and drag run only while the button is held. Mouse pointer data is kept between
            // presses, unlike touch data.
            if (Input.GetMouseButton(0))
            {
                ProcessMove(pointerEvent);
                ProcessDrag(pointerEvent);
            }
        }

        private void ProcessTouchEvents()
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                bool pressed, released;
                // The base module finds or creates this finger's pointer data, raycasts it, and
                // works out pressed and released from the touch phase.
                PointerEventData pointerEvent = GetTouchPointerEventData(touch, out pressed, out released);
                ProcessTouchPress(pointerEvent, pressed, released);
                // Only real touches have pressure; the mouse path never raises pressure events.
                UpdatePressureTouch(touch, pressed, released);
                if (!released)
                {
                    ProcessMove(pointerEvent);
                    ProcessDrag(pointerEvent);
                }
                else
                {
                    // On the release frame there is no move or drag. The finger's data is dropped
                    // so its next press starts fresh.
                    RemovePointerData(pointerEvent);
                }
            }
        }

        protected void ProcessTouchPress(PointerEventData pointerEvent, bool pressed, bool released)
        {
            GameObject currentOverGo = pointerEvent.pointerCurrentRaycast.gameObject;

            if (pressed)
            {
                pointerEvent.eligibleForClick = true;
                pointerEvent.delta = Vector2.zero;
                pointerEvent.dragging = false;
                pointerEvent.useDragThreshold = true;
                pointerEvent.pressPosition = pointerEvent.position;
                pointerEvent.pointerPressRaycast = pointerEvent.pointerCurrentRaycast;

                // Clears the current selection when the press lands on something else.
                DeselectIfSelectionChanged(currentOverGo, pointerEvent);
                if (pointerEvent.pointerEnter != currentOverGo)
                {
                    HandlePointerExitAndEnter(pointerEvent, currentOverGo);
                    pointerEvent.pointerEnter = currentOverGo;
                }

                // ExecuteHierarchy walks up from the hit object and returns the object that took
                // pointer down. Without one, the click handler up the hierarchy becomes the
                // pressed object, so objects with only a click handler still click.
                GameObject newPressed = ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.pointerDownHandler);
                if (newPressed == null)
                {
                    newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
                }

                float time = Time.unscaledTime;
                // A second press on the same object within 0.3 s of unscaled time counts as a
                // multi-click; for example, two taps 0.2 s apart give a clickCount of 2.
                if (newPressed == pointerEvent.lastPress && time - pointerEvent.clickTime < 0.3f)
                {
                    ++pointerEvent.clickCount;
                }
                else
                {
                    pointerEvent.clickCount = 1;
                }
                pointerEvent.clickTime = time;
                pointerEvent.pointerPress = newPressed;
                pointerEvent.rawPointerPress = currentOverGo;

                pointerEvent.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);
                if (pointerEvent.pointerDrag != null)
                {
                    // Lets the drag handler prepare before a drag may begin.
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.initializePotentialDrag);
                }

                // The camera takes a drag no UI object takes, or one the pressed component may hand over.
                if (_DragState == DragState.Ignored && _CameraDragHandler != null &&
                    (pointerEvent.pointerDrag == null || pointerEvent.pointerDrag.GetComponent<ICameraDragComponentInterface>() != null))
                {
                    // Only a press made while no pointer owns the camera drag can claim it; a
                    // second finger pressing during a pending or active camera drag is left to the
                    // UI alone.
                    _DragState = DragState.Pending;
                    _CameraDragPointer = pointerEvent;
                }
            }

            if (_OnPointerEventProcessed != null)
            {
                _OnPointerEventProcessed(pointerEvent);
            }

            if (released)
            {
                // The pressed object always gets its up event, whether or not a click follows.
                ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);

                GameObject pointerUpHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
                // A click needs the release over the same click handler that was pressed, no
                // cancelled eligibility (a camera drag clears it), and the approval of every
                // validator. Failing that, a dragged release drops onto the hit object.
                if (pointerEvent.pointerPress == pointerUpHandler && pointerEvent.eligibleForClick && IsValid(_OnValidateClick, pointerEvent))
                {
                    ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerClickHandler);
                }
                else if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
                {
                    ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.dropHandler);
                }

                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
                pointerEvent.rawPointerPress = null;

                if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
                {
                    // The end drag event follows any drop, so the drop target sees the drag still
                    // running.
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.endDragHandler);
                }
                pointerEvent.dragging = false;
                pointerEvent.pointerDrag = null;

                if (pointerEvent == _CameraDragPointer)
                {
                    // Releasing the pointer that owns the camera drag ends it. Other fingers leave
                    // it alone.
                    EndDrag();
                }

                // A lifted touch leaves the screen, so the object under it gets an exit. With the
                // mouse, hover comes back with the next ProcessMove.
                ExecuteEvents.ExecuteHierarchy(pointerEvent.pointerEnter, pointerEvent, ExecuteEvents.pointerExitHandler);
                pointerEvent.pointerEnter = null;
            }
        }

        protected override void ProcessDrag(PointerEventData pointerEvent)
        {
            if (pointerEvent == _CameraDragPointer && pointerEvent.IsPointerMoving())
            {
                ProcessCameraDrag(pointerEvent);
            }
            // The base UI drag still runs afterwards, so a drag handler that hands the drag to the
            // camera keeps getting its own drag events too.
            base.ProcessDrag(pointerEvent);
        }

        private void ProcessCameraDrag(PointerEventData pointerEvent)
        {
            if (_DragState == DragState.Dragging)
            {
                // Once dragging, every move is forwarded to the camera handler.
                ExecuteEvents.Execute(_CameraDragHandler, pointerEvent, CameraDragEvents.cameraDragHandler);
                return;
            }

            float threshold = eventSystem.pixelDragThreshold;
            // Compares squared distances from the press position. With a threshold of 10 px, a
            // move of (6, 8) gives 100, which isn't below 100, so the decision below runs.
            if ((pointerEvent.pressPosition - pointerEvent.position).sqrMagnitude < threshold * threshold)
            {
                return;
            }

            // 0: the component keeps the drag, 1: it has not decided yet, 2: the camera drags.
            ICameraDragComponentInterface component = pointerEvent.pointerDrag != null ? pointerEvent.pointerDrag.GetComponent<ICameraDragComponentInterface>() : null;
            // Without a component the camera takes the drag at once. A result of 1, or any value
            // other than 0 or 2, leaves the state Pending, so the question is asked again on the
            // next move.
            int allow = component != null ? component.AllowCameraDragProcessing() : 2;
            if (allow == 0)
            {
                _DragState = DragState.Ignored;
                _CameraDragPointer = null;
            }
            else if (allow == 2)
            {
                // A camera drag is no press: the pressed object gets its up event and no click.
                ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
                pointerEvent.rawPointerPress = null;
                _DragState = DragState.Dragging;
                // The begin event comes on the frame the threshold is crossed. The first camera
                // drag event comes on the next move, through the Dragging branch above.
                ExecuteEvents.Execute(_CameraDragHandler, pointerEvent, CameraDragEvents.beginCameraDragHandler);
            }
        }

        protected void EndDrag()
        {
            if (_DragState == DragState.Dragging)
            {
                // Only an active drag gets an end event; a pending one is just reset. The pointer
                // is read here before it is cleared below.
                ExecuteEvents.Execute(_CameraDragHandler, _CameraDragPointer, CameraDragEvents.endCameraDragHandler);
            }
            _DragState = DragState.Ignored;
            _CameraDragPointer = null;
        }

        private void UpdatePressureTouch(Touch touch, bool pressed, bool released)
        {
            TouchPressureListener listener;
            // A press always makes a new listener, replacing any leftover entry for a reused
            // fingerId. A touch already held with no entry, for example after DeactivateModule
            // cleared the map, also gets one mid-touch.
            if (pressed || !_PressureListeners.TryGetValue(touch.fingerId, out listener))
            {
                listener = new TouchPressureListener(touch.fingerId, _PressureTouchMinimumPressure, _PressureTouchMinimumHoldTime, OnPressureTouchBegin, OnPressureTouchEnd);
                _PressureListeners[touch.fingerId] = listener;
            }
            // The listener sees the release frame's touch before it is dropped.
            listener.Update(touch);
            if (released)
            {
                _PressureListeners.Remove(touch.fingerId);
            }
        }

        private void OnPressureTouchBegin(TouchPressureListener listener, Touch touch)
        {
            PointerEventData pointerEvent = GetLastPointerEventData(touch.fingerId);
            // The begin is skipped when the finger has no pointer data, nothing is under it, or a
            // validator refuses.
            if (pointerEvent == null || pointerEvent.pointerCurrentRaycast.gameObject == null || !IsValid(_OnValidatePressureTouchBegin, pointerEvent))
            {
                return;
            }
            // Stores the object up the hierarchy that took the begin event, or null, so that the
            // end event goes to the same object later.
            listener.PointerRelease = ExecuteEvents.ExecuteHierarchy(pointerEvent.pointerCurrentRaycast.gameObject, pointerEvent, PressureTouchEvents.beginPressureTouchHandler);
            // Iterates a copy, so handlers may register or unregister while the events run.
            foreach (GameObject handler in _PressureTouchEventHandlers.ToArray())
            {
                ExecuteEvents.Execute(handler, pointerEvent, PressureTouchEvents.beginPressureTouchHandler);
            }
        }

        private void OnPressureTouchEnd(TouchPressureListener listener, Touch touch)
        {
            PointerEventData pointerEvent = GetLastPointerEventData(touch.fingerId);
            if (pointerEvent != null)
            {
                // The end event goes only to the hierarchy object stored at begin; registered
                // handlers get none.
                ExecuteEvents.Execute(listener.PointerRelease, pointerEvent, PressureTouchEvents.endPressureTouchHandler);
            }
        }

        // Every listener must accept the event.
        private static bool IsValid(ValidatePointerEventDelegate validators, PointerEventData pointerEvent)
        {
            if (validators == null)
            {
                // No validators means the event is accepted.
                return true;
            }
            foreach (ValidatePointerEventDelegate validate in validators.GetInvocationList())
            {
                if (!validate(pointerEvent))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
