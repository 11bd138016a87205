/*
 * Toggles the pause screen when clicked. If the PauseScreen instance exists and reports Opened,
 * the click closes it; otherwise the click asks it to open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace Our.UI
{
    /// <summary>
    /// Handles opening and closing PauseScreen - supposed
    /// to be inside gameplay HUD.
    /// </summary>
    public class GameplayScreenPauseButtonUIComponent : MonoBehaviour, IPointerClickHandler
    {
        private const string TAG = "GameplayScreenPauseButtonUIComponent: ";

        public virtual void OnPointerClick(PointerEventData data)
        {
            if (IsPauseScreenOpenned())
            {
                ClosePauseScreen();
            }
            else
            {
                OpenPauseScreen();
            }
        }

        #region InnerFunction
        private bool IsPauseScreenOpenned()
        {
            // A missing PauseScreen instance counts as not opened.
            if (PauseScreen.Get() != null)
            {
                // Only the Opened state counts as open; any other state leads to OpenScreen being
                // called.
                return PauseScreen.Get().CurrentScreenState == ScreenState.Opened;
            }
            return false;
        }

        private void OpenPauseScreen()
        {
            PauseScreen.Get().OpenScreen();
        }

        private void ClosePauseScreen()
        {
            PauseScreen.Get().CloseScreen();
        }
        #endregion
    }
}
