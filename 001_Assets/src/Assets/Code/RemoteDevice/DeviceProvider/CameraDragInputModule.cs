/*
 * Turns a single pointer into begin, drag and end camera-drag events sent to _CameraDragHandler.
 * The pointer is the first touch, or the left mouse button where touch is unsupported.
 * CameraDragEvents supplies the ExecuteEvents callbacks that route each event to its handler
 * interface. Process normalizes the input into TouchData each frame, and ProcessTouchEvents runs a
 * small state machine: a press records the start point, movement past the EventSystem's drag
 * threshold begins a drag, later frames report drag steps, and release or loss of input ends it.
 * One PointerEventData instance is reused for every event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our
{
	public static class CameraDragEvents
	{
		#region CAMERA_DRAG_EVENT_NAMES
		/// <summary>
		/// Method groups are converted to delegates once here, so each ExecuteEvents.Execute call
		/// reuses them; each field picks the Execute overload that matches its interface.
		/// </summary>
		static CameraDragEvents()
		{
			s_CameraDragBeginHandler = Execute;
			s_CameraDragHandler = Execute;
			s_CameraDragEndHandler = Execute;
		}

		public static ExecuteEvents.EventFunction<IBeginCameraDragHandler> beginCameraDragHandler
		{
			get { return s_CameraDragBeginHandler; }
		}

		private static void Execute(IBeginCameraDragHandler handler, BaseEventData eventData)
		{
			handler.OnBeginCameraDrag(ExecuteEvents.ValidateEventData<PointerEventData>(eventData));
		}

		public static ExecuteEvents.EventFunction<ICameraDragHandler> cameraDragHandler
		{
			get { return s_CameraDragHandler; }
		}

		private static void Execute(ICameraDragHandler handler, BaseEventData eventData)
		{
			handler.OnCameraDrag(ExecuteEvents.ValidateEventData<PointerEventData>(eventData));
		}

		public static ExecuteEvents.EventFunction<IEndCameraDragHandler> endCameraDragHandler
		{
			get { return s_CameraDragEndHandler; }
		}

		private static void Execute(IEndCameraDragHandler handler, BaseEventData eventData)
		{
			handler.OnEndCameraDrag(ExecuteEvents.ValidateEventData<PointerEventData>(eventData));
		}

		private static readonly ExecuteEvents.EventFunction<IBeginCameraDragHandler> s_CameraDragBeginHandler;
		private static readonly ExecuteEvents.EventFunction<ICameraDragHandler> s_CameraDragHandler;
		private static readonly ExecuteEvents.EventFunction<IEndCameraDragHandler> s_CameraDragEndHandler;

		#endregion
	}

	public class CameraDragInputModule : PointerInputModule {
		private const string TAG = "CameraDragInputModule: ";

		[SerializeField]
		protected GameObject _CameraDragHandler = null;

		public enum CameraDragState
		{
			Idle,
			Dragging,
			Canceled
		}
		
		public class TouchData
		{
			public TouchData() {}
			
			public TouchData(Touch touch)
			{
				position = touch.position;
				fingerId = touch.fingerId;
				phase = touch.phase;
			}
			
			public Vector2 position;
			public int fingerId;
			public TouchPhase phase;
		}

		protected CameraDragState _DragState = CameraDragState.Idle;

		protected Vector2 _PressPosition = Vector2.zero;
		protected Vector2 _CurrentPosition = Vector2.zero;
		protected Vector2 _LastPosition = Vector2.zero;

		protected int _TouchID = -1;
		
		protected TouchData _CachedTouchData = null;
		PointerEventData _CachedPointerEventData = null;

		protected override void Start() {
			base.Start();

			_CachedPointerEventData = new PointerEventData (this.eventSystem);
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			ResetDrag();
		}

		public override bool ShouldActivateModule ()
		{
			// Activates on a fresh mouse press or on a first touch that is not stationary.
			if (Input.GetMouseButtonDown(0)) {
				return true;
			}
			
			if (Input.touchCount > 0) {
				var touch = Input.GetTouch (0);
				if (!(touch.phase == TouchPhase.Stationary)) {
					return true;
				}
			}

			return base.ShouldActivateModule ();
		}
		
		public override void Process ()
		{
			// Without touch support the mouse is emulated as a touch; with touch support only the
			// first touch is read, and no touch gives null.
			if (!Input.touchSupported) {
				_CachedTouchData = GetFakeMouseTouch();
			}
			else if (Input.touchCount > 0) {
				_CachedTouchData = new TouchData(Input.GetTouch(0));
			}
			else {
				_CachedTouchData = null;
			}
			
			// No input ends any drag in progress and returns to Idle.
			if (_CachedTouchData == null) {
				UpdateEventData();
				EndDrag();
				return;
			}
			
			ProcessTouchEvents(_CachedTouchData);
		}

		private void ProcessTouchEvents(TouchData touch)
		{
			// Branch order matters: a release is checked before a plain drag step, and the
			// threshold test runs only while not dragging.
			if (touch.phase == TouchPhase.Began && _DragState == CameraDragState.Idle)
			{
				_PressPosition = _CurrentPosition = _LastPosition = touch.position;
				_TouchID = touch.fingerId;
			}
			else if (_DragState == CameraDragState.Dragging &&
			         (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled))
			{
				_LastPosition = _CurrentPosition;
				_CurrentPosition = touch.position;

				UpdateEventData();
				EndDrag();
			}
			else if (_DragState == CameraDragState.Dragging)
			{
				_LastPosition = _CurrentPosition;
				_CurrentPosition = touch.position;

				UpdateEventData();
				ExecuteEvents.Execute(_CameraDragHandler, _CachedPointerEventData, CameraDragEvents.cameraDragHandler);
			}
			else if (ShouldStartDrag(_PressPosition, touch.position, base.eventSystem.pixelDragThreshold))
			{
				// Begin fires with the press position, since _CurrentPosition still holds the
				// press point, and its dragging flag reflects the state just set.
				_DragState = CanStartDragOnComponent(base.eventSystem.currentSelectedGameObject) ? CameraDragState.Dragging : CameraDragState.Canceled;

				UpdateEventData();
				ExecuteEvents.Execute(_CameraDragHandler, _CachedPointerEventData, CameraDragEvents.beginCameraDragHandler);
			}
		}

		/// <summary>
		/// Maps the left button to touch phases: a press this frame becomes Began, a release
		/// becomes Ended and a hold becomes Moved, all with fingerId 0; anything else gives null.
		/// </summary>
		protected TouchData GetFakeMouseTouch() {
			var mouseData = GetMousePointerEventData();
			var pointerEvent = mouseData.GetButtonState(PointerEventData.InputButton.Left).eventData;

			TouchData touchData = new TouchData();

			if (pointerEvent.PressedThisFrame()) {
				touchData.position = Input.mousePosition;
				touchData.fingerId = 0;
				touchData.phase = TouchPhase.Began;

				Debug.Log("CameraDragInputModule: Pressed!");
			}
			else if (pointerEvent.ReleasedThisFrame()) {
				touchData.position = Input.mousePosition;
				touchData.fingerId = 0;
				touchData.phase = TouchPhase.Ended;

				Debug.Log("CameraDragInputModule: Released!");
			}
			else if (Input.GetMouseButton (0)) {
				touchData.position = Input.mousePosition;
				touchData.fingerId = 0;
				touchData.phase = TouchPhase.Moved;

				Debug.Log("CameraDragInputModule: DRAG!");
			}
			else
			{
				return null;
			}
			
			return touchData;
		}

		private bool CanStartDragOnComponent (GameObject go) {
			Debug.Log(TAG + (go != null ? go.name : "NONE") );
			return true;
		}

		protected bool ShouldStartDrag (Vector2 pressPos, Vector2 currentPos, float threshold) {
			// Compares squared lengths to avoid a square root. With threshold 10, press (100, 100)
			// and now (106, 108), 36 + 64 = 100 meets 100, so a drag starts.
			return (pressPos - currentPos).sqrMagnitude >= threshold * threshold;
		}

		protected void EndDrag ()
		{
			// End is sent only for an active drag; the state is reset in every case.
			if (_DragState == CameraDragState.Dragging) {
				ExecuteEvents.Execute(_CameraDragHandler, _CachedPointerEventData, CameraDragEvents.endCameraDragHandler);
			}

			ResetDrag();
		}
		
		protected void UpdateEventData()
		{
			_CachedPointerEventData.clickCount = 0;
			_CachedPointerEventData.dragging = (_DragState == CameraDragState.Dragging) ? true : false;
			_CachedPointerEventData.pointerId = _TouchID;
			_CachedPointerEventData.position = _CurrentPosition;
			_CachedPointerEventData.pressPosition = _PressPosition;
			// Last minus current is the reverse of the pointer's movement: moving from (100, 100)
			// to (110, 100) gives (-10, 0).
			_CachedPointerEventData.delta = _LastPosition - _CurrentPosition;
		}


		protected void ResetDrag ()
		{
			_PressPosition = Vector2.zero;
			_LastPosition = Vector2.zero;
			_CurrentPosition = Vector2.zero;

			_DragState = CameraDragState.Idle;
			_TouchID = -1;
		}
	}
}
