/*
 * Tracks one pressure drag at a time for a screen. A pressure touch on an item starts it: the
 * pointer id and item are recorded, the behaviours registered under the disable ID are switched
 * off, and OnBeginPressureDrag runs. Drag events from the same pointer then become hovered-item
 * changes. The end of the pressure touch, the end of the drag or destruction restores those
 * behaviours and calls OnEndPressureDrag. Subclasses supply the visible behaviour through the
 * three virtual hooks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our.UI
{
    /// <summary>
    /// Our pressure drag root base.
    /// </summary>
    public class PressureDragRootBase : MonoBehaviour
    {
        private const string TAG = "PressureDragRootBase: ";
        private const int _DefaultPointerID = 0;

        /// <summary>
        /// All objects that should not do anything while dragging - drags should do nothing... 
        /// </summary>
        private List<Behaviour> _DisableOnPressureDrag;

        [SerializeField]
        [RequiredComponentID (typeof (Behaviour), true)]
        protected string _DisableOnPressureDragComponentID = "disable_on_pressure_drag";

        private NewRequiredComponentsWithID _NewComponentsWithID;
        // Is pressure drag enabled?
        private bool _EnabledDrag;
        // Current drag&drop pointerID
        private int _PointerID;
        // Last gameObject that was under pointer
        private GameObject _LastGameObject;
        /// <summary>
        /// Item that held the last pressure drag - reference to object that we drag
        /// </summary>
        private PressureDragItem _DraggedItem;
        /// <summary>
        /// The last pressure touched item.
        /// </summary>
        private PressureDragItem _LastItem;

        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }

        private void UpdateComponentsWithID()
        {
            // Read from Awake, so the list holds the components registered under the ID at that
            // moment.
            _DisableOnPressureDrag = NewComponentsWithID.GetRegisteredComponents<Behaviour>(_DisableOnPressureDragComponentID);
        }

        public void OnBeginPressureTouch(PressureDragItem item, PointerEventData eventData)
        {
            EnablePress(eventData, item);
        }

        public void OnEndPressureTouch(PressureDragItem item, PointerEventData eventData)
        {
            DisablePress(eventData);
        }

        #region IDraggable

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Drag events from any pointer other than the one that started the pressure drag are
            // ignored.
            if(_EnabledDrag && IsInterested(eventData))
            {
                GameObject go = eventData.pointerCurrentRaycast.gameObject;

                // Comparing the raw hit object first skips the parent search while the pointer
                // stays over the same object.
                if (_LastGameObject != go)
                {
                    _LastGameObject = go;

                    // Example: the pointer moves from a child of item A onto a child of item B, so
                    // the hit object changes, B is found among its parents and the hook receives
                    // B; moving onto empty space sends null.
                    PressureDragItem hoveredItem = go != null ? go.GetComponentInParent<PressureDragItem>() : null;

                    if (_LastItem != hoveredItem)
                    {
                        _LastItem = hoveredItem;

                        OnChangedHoveredItem(hoveredItem);
                    }
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            DisablePress(eventData);
        }

        #endregion

        protected virtual void OnBeginPressureDrag(PressureDragItem item)
        {

        }

        protected virtual void OnChangedHoveredItem(PressureDragItem item)
        {
            
        }

        /// <summary>
        /// Fired at end dragging end (pressure release) event.
        /// </summary>
        protected virtual void OnEndPressureDrag()
        {

        }

        private bool IsInterested(PointerEventData eventData)
        {
            // A null event matches any pointer; OnDestroy passes null so an active drag ends
            // regardless of which pointer started it.
            return eventData == null || eventData.pointerId == _PointerID;
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
        }

        protected void OnDestroy()
        {
            DisablePress(null);
        }

        private void EnablePress(PointerEventData eventData, PressureDragItem item)
        {
            // A second pressure touch while a drag is active is ignored, even from another pointer
            // or item.
            if (!_EnabledDrag)
            {
                _EnabledDrag = true;
                _PointerID = eventData.pointerId;
                // Clearing the last hit object makes the next drag event recheck what is under the
                // pointer, while the last item starts as the touched item, so hovering it raises
                // no change.
                _LastGameObject = null;
                _DraggedItem = item;
                _LastItem = item;

                _DisableOnPressureDrag.ForEach((behaviour)=> { behaviour.enabled = false; });

                OnBeginPressureDrag(item);
            }
        }

        private void DisablePress(PointerEventData eventData)
        {
            // Only the pointer that started the drag can end it, apart from a null event.
            if (_EnabledDrag && IsInterested(eventData))
            {
                _EnabledDrag = false;
                _PointerID = _DefaultPointerID;
                _LastGameObject = null;
                _DraggedItem = null;
                _LastItem = null;

                _DisableOnPressureDrag.ForEach((behaviour)=> { behaviour.enabled = true; });

                OnEndPressureDrag();
            }
        }
    }
}
