/*
 * Forwards pointer down, up, click and drag events from the EventSystem to delegates that other
 * code adds and removes through the paired Register and UnRegister methods. An event fires only
 * while the component is enabled. Every delegate starts as an empty anonymous method so invoking
 * it needs no null check, and OnDestroy drops all subscribers by setting the fields to null.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Our.UI
{
    public class SimpleEventTrigger : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IDragHandler, IPointerUpHandler
    {
        private const string TAG = "SimpleEventTrigger: ";

        public delegate void UIEventDelegate(PointerEventData data);

        /// <summary>
        /// The empty starting delegate stays in the chain, so unregistering every added handler
        /// leaves a callable delegate rather than null.
        /// </summary>
        protected UIEventDelegate OnPointerUpCallbacks = delegate(PointerEventData a) {};
        protected UIEventDelegate OnPointerDownCallbacks = delegate(PointerEventData a) {};
        protected UIEventDelegate OnPointerClickCallbacks = delegate(PointerEventData a) {};
        protected UIEventDelegate OnDragCallbacks = delegate (PointerEventData a) { };

        protected virtual void OnDestroy()
        {
            // Clearing the fields releases references to every registered handler;
            // TutorialImportantButtonUIComponent calls this base version after its own cleanup.
            OnPointerUpCallbacks = null;
            OnPointerDownCallbacks = null;
            OnPointerClickCallbacks = null;
            OnDragCallbacks = null;
        }

        public void OnPointerUp(PointerEventData data)
        {
            if(enabled)
            {
                OnPointerUpCallbacks(data);
            }
        }

        public void OnPointerDown(PointerEventData data)
        {
            if(enabled)
            {
                OnPointerDownCallbacks(data);
            }
        }

        public void OnPointerClick(PointerEventData data)
        {
            if (enabled)
            {
                OnPointerClickCallbacks(data);
            }
        }

        public void OnDrag(PointerEventData data)
        {
            if (enabled)
            {
                OnDragCallbacks(data);
            }
        }

        public void RegisterPointerUpDelegate(SimpleEventTrigger.UIEventDelegate del)
        {
            OnPointerUpCallbacks += del;
        }

        public void RegisterPointerDownDelegate(SimpleEventTrigger.UIEventDelegate del)
        {
            OnPointerDownCallbacks += del;
        }

        public void RegisterPointerClickDelegate(SimpleEventTrigger.UIEventDelegate del)
        {
            OnPointerClickCallbacks += del;
        }

        public void RegisterDragDelegate(SimpleEventTrigger.UIEventDelegate del)
        {
            OnDragCallbacks += del;
        }

        public void UnRegisterPointerUpDelegate(SimpleEventTrigger.UIEventDelegate del)
        {
            // Removing a delegate that was never added leaves the chain unchanged; if it was added
            // twice, one removal takes out only the last occurrence.
            OnPointerUpCallbacks -= del;
        }

        public void UnRegisterPointerDownDelegate(SimpleEventTrigger.UIEventDelegate del)
        {
            OnPointerDownCallbacks -= del;
        }

        public void UnRegisterPointerClickDelegate(SimpleEventTrigger.UIEventDelegate del)
        {
            OnPointerClickCallbacks -= del;
        }

        public void UnRegisterDragDelegate(SimpleEventTrigger.UIEventDelegate del)
        {
            OnDragCallbacks -= del;
        }
    }
}
