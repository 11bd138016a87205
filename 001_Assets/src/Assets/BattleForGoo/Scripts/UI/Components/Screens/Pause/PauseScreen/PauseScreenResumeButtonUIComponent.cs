/*
 * Closes the pause screen whenever this object receives a pointer click, regardless of the
 * screen's current state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our.UI
{
    public class PauseScreenResumeButtonUIComponent : MonoBehaviour
      , IPointerClickHandler
    {
        private const string TAG = "PauseScreenResumeButtonUIComponent: ";

        public void OnPointerClick(PointerEventData data)
        {
            PauseScreen.Get().CloseScreen();
        }
    }
} // namespace Our.UI
