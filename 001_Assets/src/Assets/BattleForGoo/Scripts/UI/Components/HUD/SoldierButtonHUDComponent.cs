/*
 * Relays Unity's pointer-down, drag and pointer-up events on this object to three public
 * callbacks, so other code reacts to soldier button input by assigning or adding handlers.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Our.UI
{
    [RequireComponent(typeof(DummyUIComponent))]
    public class SoldierButtonHUDComponent : MonoBehaviour
      , IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        private const string TAG = "SoldierButtonHUDComponent: ";

        /// <summary>
        /// Each callback starts as an empty lambda, so the handlers below can invoke it without a
        /// null check; plain assignment replaces it, while += adds to it.
        /// </summary>
        public SoldierHUDCallback OnSoldierPointerUp = (a) => { };
        public SoldierHUDCallback OnSoldierPointerDown = (a) => { };
        public SoldierHUDCallback OnSoldierDrag = (a) => { };

        public delegate void SoldierHUDCallback(PointerEventData data);
        public void OnDrag(PointerEventData data)
        {
            OnSoldierDrag(data);
        }
        public void OnPointerDown(PointerEventData data)
        {
            OnSoldierPointerDown(data);
        }
        public void OnPointerUp(PointerEventData data)
        {
            OnSoldierPointerUp(data);
        }
    } // class SoldierButtonHUDComponent
} // namespace Our.UI
