/*
 * Decides, at the start of each drag on this element, whether the gesture creates a unit or
 * scrolls the enclosing list. On begin-drag it asks the indicator parent for a free drag
 * indicator. If there is one, the data handler allows creation and the first movement is more
 * vertical than horizontal, it sets the indicator up at this transform and hands it the gesture.
 * Otherwise it passes the gesture to the ScrollRectCenteringContent found among the parents.
 * OnDrag and OnEndDrag route by whether _CurrentDragIndicator is set, so the choice holds for the
 * whole gesture. Initialize must run before any drag event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our.UI
{
    public class UnitCreationStartByDrag : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
    {
        public delegate void OnDragStartedDelegate();
        /// <summary>
        /// Raised only when a drag begins a unit creation, never when the gesture goes to the
        /// scroll rect.
        /// </summary>
        public OnDragStartedDelegate _OnDragStarted;

        private const string TAG = "UnitCreationStartByDrag: ";

        private IUnitCreationDataHandler _UnitCreationDataHandler;
        private UnitCreationStartByDragIndicatorParent _UnitCreationStartByDragIndicatorParent;
        private UnitCreationStartByDragIndicator _CurrentDragIndicator;

        private ScrollRectCenteringContent _ScrollRect;

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            // May clone a new indicator when all are busy, and returns null when the parent has
            // none registered.
            _CurrentDragIndicator = _UnitCreationStartByDragIndicatorParent.GetFreeDragIndicator();
            bool canCreateUnit = false;
            if (_CurrentDragIndicator != null && _UnitCreationDataHandler.CanStartCreating())
            {
                // A first delta of (2, 10) is vertical and starts creation; (10, 2) is horizontal
                // and scrolls; equal magnitudes also scroll.
                if ((Mathf.Abs(eventData.delta.y) > Mathf.Abs(eventData.delta.x)))
                {
                    _CurrentDragIndicator.Initialize(_UnitCreationDataHandler, transform);
                    _CurrentDragIndicator.OnBeginDrag(eventData);
                    if (_OnDragStarted != null)
                    {
                        _OnDragStarted();
                    }
                    canCreateUnit = true;
                }
            }

            if (!canCreateUnit)
            {
                // Clearing the fetched indicator makes the following OnDrag and OnEndDrag calls go
                // to the scroll rect; the indicator stays unused.
                _CurrentDragIndicator = null;
                if (_ScrollRect != null)
                {
                    _ScrollRect.OnBeginDrag(eventData);
                }
            }
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (_CurrentDragIndicator != null)
            {
                _CurrentDragIndicator.OnDrag(eventData);
            }
            else if (_ScrollRect != null)
            {
                _ScrollRect.OnDrag(eventData);
            }
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            if (_CurrentDragIndicator != null)
            {
                _CurrentDragIndicator.OnEndDrag(eventData);
                // Reset so the next gesture makes its own choice.
                _CurrentDragIndicator = null;
            }
            else if (_ScrollRect != null)
            {
                _ScrollRect.OnEndDrag(eventData);
            }
        }

        public void Initialize(IUnitCreationDataHandler unitCreationDataHandler, UnitCreationStartByDragIndicatorParent unitCreationStartByDragIndicatorParent)
        {
            _UnitCreationDataHandler = unitCreationDataHandler;
            _UnitCreationStartByDragIndicatorParent = unitCreationStartByDragIndicatorParent;

            // Null when no such parent exists; drags not used for creation are then dropped.
            _ScrollRect = GetComponentInParent<ScrollRectCenteringContent>();
        }
    }
}
