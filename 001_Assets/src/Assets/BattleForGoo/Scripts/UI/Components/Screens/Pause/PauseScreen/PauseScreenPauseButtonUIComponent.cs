using UnityEngine;

namespace Our.UI
{
    public class PauseScreenPauseButtonUIComponent : GameplayScreenPauseButtonUIComponent
    {
        // ATTRIBUTES ----------------------
        private const string TAG = "PauseScreenPauseButtonUIComponent: ";

        private bool _ScreenEnabled;
        // ATTRIBUTES ......................

        // OPERATIONS -----------------------
        public void OnClick()
        {
            if (_ScreenEnabled)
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
