/*
 * Toggles the pause screen when clicked, reusing GameplayScreenPauseButtonUIComponent as its base.
 */
using UnityEngine;

namespace Our.UI
{
    public class PauseScreenPauseButtonUIComponent : GameplayScreenPauseButtonUIComponent
    {
        // ATTRIBUTES ----------------------
        private const string TAG = "PauseScreenPauseButtonUIComponent: ";
        // ATTRIBUTES ......................

        // OPERATIONS -----------------------
        public void OnClick()
        {
            // Only the Opened state closes the screen; every other ScreenState value calls
            // OpenScreen.
            if (PauseScreen.Get().CurrentScreenState == ScreenState.Opened)
            {
                PauseScreen.Get().CloseScreen();
            } // if
            else
            {
                PauseScreen.Get().OpenScreen();
            } // else
        }
        // OPERATIONS .........................
    } // class PauseScreenPauseButtonUIComponent
} // namespace Our.UI
