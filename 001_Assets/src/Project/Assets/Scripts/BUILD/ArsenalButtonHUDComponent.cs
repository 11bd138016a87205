using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using Our;
using Maths;
using Our.UI;
using Quanolix.Utility;

namespace Our.UI
{
    /// <summary>
    /// HUD component for arsenal button. Handles the drag and drop from
    /// the arsenal menu GUI via Unity's button implementation
    /// This shows the decal/silhouette of the structure
    /// </summary>
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    [RequireComponent(typeof(DummyUIComponent))]
    public class ArsenalButtonHUDComponent : MonoBehaviour,
        ICameraDragComponentInterface,
        IPointerDownHandler, IDragHandler, IInitializePotentialDragHandler, IPointerUpHandler,
        IBeginPressureTouchHandler
    {
        #region Types

        /// <summary>
        /// All the callbacks for ui interactions
        /// </summary>
        public delegate void ButtonCallback(PointerEventData data);

        /// <summary>
        /// These callbacks fire when dragging the buildings into the map.
        /// </summary>
        public delegate void DragCallback(Vector3 pointerPosition);

        /// <summary>
        /// All the callbacks for the arsenal button panel
        /// </summary>
        public delegate void OnPickupGestureDelegate();

        public delegate void OnPickupGestureProgressDelegate(float progress);

        #endregion Types

        #region Constants

        private const string TAG = "ArsenalButtonHUDComponent: ";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Defines how much the finger must move on the screen to register a drag
        /// for arsenal button (tap to close, drag to start building)
        /// </summary>
        protected float _MaxSqrDragSizeForTap = 300f;

        private bool _PickupGestureFailed;
        private bool _PickupGestureSucceeded;

        private bool _IsDragging;

        private Vector2 _StartTouchPos = Vector2.zero;
        private Vector2 _CurrentTouchPos = Vector2.zero;
        private Vector2 _DragDir = Vector2.zero;
        private Vector2 _DragVec = Vector2.zero;
        private float _DragVecSqrMagnitude;

        // warning ID

        [RequiredComponentID(typeof(RectTransform))][SerializeField]
        private String _WrongPlacementWarningID = "wrong_placement_warning";

        // delete button visual go

        [RequiredComponentID(typeof(RectTransform))][SerializeField]
        private String _DeleteButtonVisualID = "delete_button_visual";

        // not enough energy visual go

        [RequiredComponentID(typeof(RectTransform))][SerializeField]
        private String _NoEnergyWarningID = "no_energy_warning";

        private TouchPressureListener _TouchPressureListener;

        #endregion Fields

        private void Start()
        {
            // Derives the tap limit from the event system's drag threshold and squares it,
            // replacing the field's default of 300. A threshold of 10 gives 3.33, which squares to
            // about 11.1.
            _MaxSqrDragSizeForTap =  EventSystem.current.pixelDragThreshold*0.333f;
            _MaxSqrDragSizeForTap *= _MaxSqrDragSizeForTap;
            // Only the wrong-placement warning is hidden at start. The delete button and the
            // no-energy warning keep their scene state.
            HideDeleteWarning();
        }

        /// <summary>
        /// Called from camera informing us of the state.
        /// If this function returns 0, the camera won't try to process the 
        /// drag for itself. It's the arsenal button which gets all the drag events.
        /// </summary>
        public Int32 AllowCameraDragProcessing()
        {
            // Once the gesture has succeeded or failed, the result stays fixed until OnPointerDown
            // clears both flags on the next press.
            if (_PickupGestureSucceeded)
                return 0;

            if (_PickupGestureFailed)
                return 2;

            // Returns 1 while the finger is still within tap range, so no decision has been made
            // yet.
            if (IsTapOnly()) // would block button-up pick from the arsenal.
                return 1;

            // A dot product below 0.9 means the drag points more than about 26 degrees away from
            // straight up.
            if (Vector2.Dot(_DragDir, Vector2.up) < 0.9f) // not moving up enough so we're done here 
            {
                // The failure callback fires once here, and the flag keeps later calls from
                // repeating it.
                OnPickupGestureFailed();
                _PickupGestureFailed = true;
                return 2;
            }
            _PickupGestureSucceeded = true;
            return 0; // ok, we're grabbing the thing lift it up
        }


        #region Button API

        /// <summary>
        /// Called when the button is clicked, pressed or dragged (and released) to take action
        /// </summary>
        public ButtonCallback        OnButtonUp          = a => { },
                                     OnButtonDown        = a => { },
                                     OnButtonDrag        = a => { },
                                     OnButtonClick       = a => { };

        #endregion
        
        
        public DragCallback        OnArsenalDragStart  = a => { },
                                   OnArsenalDragStop   = a => { };

        public OnPickupGestureDelegate OnPickupGestureSucceeded = () => { },
                                       OnPickupGestureFailed = () => { };

        public OnPickupGestureProgressDelegate OnPickupGestureProgress = (float a) => { };
        

        void UpdateDragVec()
        {
            _DragVec = _CurrentTouchPos - _StartTouchPos;
            _DragDir = _DragVec.normalized;
            _DragVecSqrMagnitude = _DragVec.SqrMagnitude();
        }


        #region Pointer Event Interface in UGUI

        public void OnInitializePotentialDrag(PointerEventData data)
        {
            // Disabling the built-in threshold makes OnDrag fire from the first pixel. This class
            // applies its own threshold through IsTapOnly.
            data.useDragThreshold = false;
        }

        public void OnDrag(PointerEventData data)
        {
            _CurrentTouchPos = data.position;
            UpdateDragVec();
            // A drag starts only after AllowCameraDragProcessing or a pressure touch has marked
            // the pickup as succeeded. _IsDragging keeps it from starting twice.
            if (!IsTapOnly() && !_IsDragging && _PickupGestureSucceeded)
            {
                StartArsenalDrag();
            }
            else if (!_PickupGestureFailed && !_PickupGestureSucceeded)
            {
                // Only upward movement counts, and downward movement clamps to 0. For a purely
                // vertical drag, progress reaches 1 at the point where IsTapOnly stops returning
                // true.
                float yDist = Mathf.Max(_DragVec.y, 0);
                float distSq = yDist*yDist;
                var sqrDragAspectCorrected = distSq / App.Get().AproximatedScreenSize;
                OnPickupGestureProgress(Mathf.Min(sqrDragAspectCorrected / _MaxSqrDragSizeForTap, 1f));
            }
            OnButtonDrag.Invoke(data);
        }

        private void StartArsenalDrag()
        {
            // The flag is set before the callbacks run, so anything they call sees IsTapOnly as
            // false.
            _IsDragging = true;
            OnPickupGestureSucceeded();
            OnArsenalDragStart(_CurrentTouchPos);
        }

        public void OnPointerDown(PointerEventData data)
        {
            // Both gesture flags reset on every press. _IsDragging is cleared only in OnPointerUp.
            _PickupGestureFailed = false;
            _PickupGestureSucceeded = false;

            _CurrentTouchPos = data.position;
            _StartTouchPos = _CurrentTouchPos;
            UpdateDragVec();

            OnButtonDown(data);
        }

        public void OnPointerUp(PointerEventData data)
        {
            _TouchPressureListener = null;

            _CurrentTouchPos = data.position;
            UpdateDragVec();

            // The tap path invokes OnArsenalDragStop and OnButtonClick but not OnButtonUp. A
            // started drag never reaches here, because IsTapOnly returns false while dragging.
            if (IsTapOnly()) // we never triggered dragging start and we have tapped only
            {
                OnArsenalDragStop(_CurrentTouchPos); 
                OnButtonClick.Invoke(data);
                return;
            }

            OnButtonUp(data);
            if (!_IsDragging)
            {
                // Moved past tap range but never started a drag. This can follow a failure already
                // reported by AllowCameraDragProcessing during the same press.
                OnPickupGestureFailed();
            }
            else
            {
                OnArsenalDragStop(_CurrentTouchPos);
                _IsDragging = false;
            }
        }

        private bool IsTapOnly()
        {
            if (_IsDragging)
                return false;

            // we aproximate aspect without square root
            float sqrDragAspectCorrected = _DragVecSqrMagnitude / App.Get().AproximatedScreenSize;
            // The comparison is strict, so a drag exactly at the limit already counts as a drag.
            if (sqrDragAspectCorrected < _MaxSqrDragSizeForTap) // tap only
            {
                return true;
            }
            return false;
        }

        #endregion



        #region GUI components activation

        public void ShowNoEnegyWarning()
        {
            RectTransform warning = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _NoEnergyWarningID);
            warning.gameObject.SetActive(true);
        }

        public void HideNoEnegyWarning()
        {
            RectTransform warning = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _NoEnergyWarningID);
            warning.gameObject.SetActive(false);
        }

        public void ShowDeleteButton()
        {
            RectTransform deleteButton = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _DeleteButtonVisualID);
            deleteButton.gameObject.SetActive(true);
        }

        public void HideDeleteButton()
        {
            RectTransform deleteButton = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _DeleteButtonVisualID);
            deleteButton.gameObject.SetActive(false);
        }

        public void ShowDeleteWarning()
        {
            // The Delete warning methods toggle the object registered under
            // _WrongPlacementWarningID.
            RectTransform warning = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _WrongPlacementWarningID);
            warning.gameObject.SetActive(true);
        }

        public void HideDeleteWarning()
        {
            RectTransform warning = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _WrongPlacementWarningID);
            warning.gameObject.SetActive(false);
        }

        #endregion

        public void OnBeginPressureTouch(PointerEventData eventData)
        {
            // A pressure touch skips the upward-direction check and starts the drag at once.
            // Setting the flag makes AllowCameraDragProcessing return 0 afterwards.
            if (!_PickupGestureSucceeded && !_IsDragging)
            {
                _PickupGestureSucceeded = true;
                _CurrentTouchPos = eventData.position;
                StartArsenalDrag();
            }
        }
    }
}
