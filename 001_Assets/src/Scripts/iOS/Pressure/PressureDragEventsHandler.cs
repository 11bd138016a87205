/*
 * Receives the standard drag callbacks on its own object and forwards each one unchanged to the
 * pressure drag root found under its parent screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our.UI
{
    /// <summary>
    /// Our pressure drag events handler.
    /// </summary>
    public class PressureDragEventsHandler : ScreenComponentBase, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private const string TAG = "PressureDragEventsHandler: ";
        /// <summary>
        /// Assigned only once the parent screen is resolved, so drag callbacks need that to have
        /// happened first.
        /// </summary>
        private PressureDragRootBase _Root;

        #region IDraggable

        public void OnBeginDrag(PointerEventData eventData)
        {
            _Root.OnBeginDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            _Root.OnDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _Root.OnEndDrag(eventData);
        }

        #endregion

        protected override void OnSetParentScreen(ScreenBase parentScreen)
        {
            base.OnSetParentScreen(parentScreen);

            // Searches the whole hierarchy below the screen and uses the first match found.
            _Root = parentScreen.GetComponentInChildren<PressureDragRootBase>();

            if (_Root == null)
            {
                Debug.LogError(TAG + "Couldn't find presure drag root component!");
            }
        }

    }
}
