/*
 * Restarts the level through the App singleton when Unity's event system reports a pointer click
 * on this object. That needs an EventSystem and a raycaster that can hit it. The click data itself
 * is not read.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Quanolix.Utility;


namespace Our.UI
{
    public class PauseScreenRestartButtonUIComponent : MonoBehaviour
      , IPointerClickHandler
    {
        // ATTRIBUTES ------------------------
        private const string TAG = "PauseScreenRestartButtonUIComponent: ";
        // ATTRIBUTES ......................

        // Operations ------------------------
        public void OnPointerClick(PointerEventData data)
        {
            App.Get().RestartLevel();
        }
        // OPERATIONS ......................
    } // class PauseScreenRestartButtonUIComponent
} // namespace Our.UI
