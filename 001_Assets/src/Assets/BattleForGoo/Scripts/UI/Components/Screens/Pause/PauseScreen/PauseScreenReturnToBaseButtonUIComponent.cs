/*
 * Leaves the current mission through the MissionController singleton on pointer click. The handler
 * is virtual, so subclasses can replace or extend what the click does.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our.UI
{
    public class PauseScreenReturnToBaseButtonUIComponent : MonoBehaviour
      , IPointerClickHandler
    {
        private const string TAG = "PauseScreenReturnToBaseButtonUIComponent: ";

        public virtual void OnPointerClick(PointerEventData data)
        {
            MissionController.Get().LeaveMission();
        }
    } // class PauseScreenReturnToBaseButtonUIComponent
} // namespace Our.UI
