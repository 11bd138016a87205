/*
 * Base for touch providers: callers read TouchCount and fetch touches by index, and the index is
 * range-checked before the subclass's GetTouchImpl runs.
 */
using UnityEngine;

namespace Our
{
    public abstract class BaseTouchSource
    {
        private const string TAG = "BaseTouchSource: ";

        protected abstract OurTouch GetTouchImpl(int index);
        public abstract int TouchCount { get; }

        public OurTouch this[int index] => GetTouch(index);

        public OurTouch GetTouch(int index)
        {
            // An out-of-range index logs and returns default instead of throwing.
            if (index < 0 || index >= TouchCount)
            {
                Debug.LogError(TAG + StringExtensions.Format_("Bad touch index: {0} (touch count: {1})!", index, TouchCount));
                return default;
            }
            return GetTouchImpl(index);
        }
    }
}
