/*
 * Eases a sibling ScrollRect's horizontal normalized position toward a target. The public methods
 * only set the target, clamped to 0..1, reset the remaining duration and clear the finished flag.
 * Update then moves the position by part of the remaining gap each frame, using unscaled time so
 * that Time.timeScale has no effect on the motion. Start must run before Update or any of the
 * scroll methods, because they all read the cached ScrollRect.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Our
{
    [RequireComponent(typeof(ScrollRect))]
    public class SmoothScrollRect : MonoBehaviour
    {
        private const string TAG = "SmoothScrollRect: ";

        private ScrollRect _CachedScrollRect;
        private float _HorizontalDesiredPos;
        [SerializeField]
        private float _ScrollToItemDurationSeconds = 0.5f;

        private bool _TransitionFinished = true;
        private float _HorizontalDuration = 1f;

        private void Start()
        {
            _CachedScrollRect = GetComponent<ScrollRect>();
        }

        private void Update()
        {
            // A gap under 0.001 in normalized units ends the transition, and no further steps are
            // taken until a new target is set.
            if(Mathf.Abs(_HorizontalDesiredPos - _CachedScrollRect.horizontalNormalizedPosition) < 0.001f)
            {
                _TransitionFinished = true;
            }
            if(!_TransitionFinished)
            {
                // Each frame covers gap * deltaTime / duration; for example, a gap of 0.2, a
                // duration of 0.5 and a frame of 0.016 moves 0.0064. The duration shrinks on the
                // next line, so later frames cover a larger share of what is left.
                _CachedScrollRect.horizontalNormalizedPosition += (_HorizontalDesiredPos - _CachedScrollRect.horizontalNormalizedPosition) / _HorizontalDuration * Time.unscaledDeltaTime;
                _HorizontalDuration -= Time.unscaledDeltaTime * 0.25f;
            }
        }

        /// <summary>
        /// Converts one item's pixel width into normalized scroll units by dividing it by the
        /// scrollable range (content width minus viewport width). Example: content 1000, viewport
        /// 400 and item 150 give a range of 600, which is 4 steps, so 0.25 per item. Returns 0 when
        /// the content fits the viewport.
        /// </summary>
        private float GetItemOnScrollbarSize(float itemPixelWidth)
        {
            float containedSize;
            float viewportSize;

            Rect contentRect = _CachedScrollRect.content.transform.GetRectTransform().rect;
            containedSize = contentRect.width;
            viewportSize = transform.GetRectTransform().rect.width;

            float remainingSpace = containedSize - viewportSize;
            if(remainingSpace <= 0)
            {
                return 0; // we can't scroll anymore!
            }

            float numLevelsAfterUnlock = remainingSpace / itemPixelWidth;
            float containedToMoveRation = 1f / numLevelsAfterUnlock;
            return containedToMoveRation;
        }

        public void ScrollToNextItem(float singleItemPixelWidth)
        {
            float itemSize = this.GetItemOnScrollbarSize(singleItemPixelWidth);
            if(itemSize <= 0)
            {
                return;
            }

            // The step is added to the current target, not the current position, so repeated calls
            // during a transition add up; the setter clamps the result.
            SetHorizontalNormalizedPosition(_HorizontalDesiredPos + itemSize);
        }

        public void ScrollToPreviousItem(float singleItemPixelWidth)
        {
            float itemSize = this.GetItemOnScrollbarSize(singleItemPixelWidth);
            if(itemSize <= 0)
            {
                return;
            }

            SetHorizontalNormalizedPosition(_HorizontalDesiredPos - itemSize);
        }

        public void SetHorizontalNormalizedPosition(float desiredPosition)
        {
            Debug.Log(TAG + desiredPosition);
            _HorizontalDesiredPos = Mathf.Clamp01(desiredPosition);
            // Each new target restarts the easing from the serialized duration.
            this._HorizontalDuration = _ScrollToItemDurationSeconds;
            this._TransitionFinished = false;
        }
    }
}
