/*
 * Marks an object as a pressure drag item: its pressure begin and end callbacks go to the screen's
 * pressure drag root along with a reference to this item, and the root maps hovered objects back
 * to items by searching their parents.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our.UI
{
    /// <summary>
    /// Our pressure drag item.
    /// </summary>
    public class PressureDragItem : ScreenComponentBase, IBeginPressureTouchHandler, IEndPressureTouchHandler
    {
        private const string TAG = "PressureDragItem: ";
        private PressureDragRootBase _Root;

        protected override void OnSetParentScreen(ScreenBase parentScreen)
        {
            base.OnSetParentScreen(parentScreen);

            // Same lookup as the drag events handler, so both reach the same root when the screen
            // holds exactly one.
            _Root = parentScreen.GetComponentInChildren<PressureDragRootBase>();

            if (_Root == null)
            {
                Debug.LogError(TAG + "Couldn't find presure drag root component!");
            }
        }

        public void OnBeginPressureTouch(PointerEventData eventData)
        {
            _Root.OnBeginPressureTouch(this, eventData);
        }

        public void OnEndPressureTouch(PointerEventData eventData)
        {
            _Root.OnEndPressureTouch(this, eventData);
        }
    }
}
