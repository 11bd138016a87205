/*
 * Passes the platform's touches straight through, wrapping each Input touch in an OurTouch on
 * request.
 */
using UnityEngine;

namespace Our
{
    public class NativeTouchSource : BaseTouchSource
    {
        private const string TAG = "NativeTouchSource: ";

        public override int TouchCount => Input.touchCount;

        protected override OurTouch GetTouchImpl(int index)
        {
            return new OurTouch(Input.GetTouch(index));
        }
    }
}
