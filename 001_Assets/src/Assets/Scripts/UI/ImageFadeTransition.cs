/*
 * Fades the attached Image's alpha using the move function evaluated at the current normalized
 * position, scaled by the alpha the Image had in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
    [RequireComponent(typeof(Image))]
    public class ImageFadeTransition : TutorialUITransitionsBase
    {
        private const string TAG = "ImageFadeTransition: ";

        Image _CachedImage;

        float _OriginalValue = 1.0f;

        void Awake()
        {
            _CachedImage = this.GetComponent<Image>();
            _OriginalValue = _CachedImage.color.a;
        }

        protected override void UpdateTransition()
        {
            float value = _MoveFunction.Evaluate(_NormalizedPosition);
            Color newColor = _CachedImage.color;
            if (_TransitionIn)
            {
                newColor.a = value * _OriginalValue;
            }
            else
            {
                // Fading out inverts the curve value: with an original alpha of 0.8 and a value of
                // 0.25, alpha becomes 0.75 × 0.8 = 0.6.
                newColor.a = (1-value) * _OriginalValue;
            }
            _CachedImage.color = newColor;
        }

    }
    
}
