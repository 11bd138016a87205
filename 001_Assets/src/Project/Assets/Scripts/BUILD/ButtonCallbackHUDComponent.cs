using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Our;
using Maths;
using Our.UI;


namespace Our.UI
{
    /// <summary>
    /// The Graphic gives uGUI something to raycast against, so the pointer handlers receive events.
    /// The callbacks default to no-ops, so invoking them needs no null check.
    /// </summary>
    [RequireComponent(typeof(Graphic))]
    public class ButtonCallbackHUDComponent : MonoBehaviour,
        IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        public delegate void Callback(PointerEventData data);

        /// <summary>
        /// Called when the button is clicked, pressed or dragged (and released) to take action
        /// </summary>
        /// <value>
        /// The on button up.
        /// </value>
        public Callback OnButtonUp      = a => { },
                        OnButtonDown    = a => { },
                        OnButtonDrag    = a => { };

        
        private const string TAG = "ButtonCallbackHUDComponent: ";

        public virtual void OnDrag(PointerEventData data)
        {
            OnButtonDrag(data);
        }

        public virtual void OnPointerDown(PointerEventData data)
        {
            OnButtonDown(data);
        }

        public virtual void OnPointerUp(PointerEventData data)
        {
            OnButtonUp(data);
        }
    }
}
