/*
 * Drives a special ability HUD slot: a foreground image whose fill amount shows cooldown progress,
 * a background image that shares the same icon, and a highlight object switched on for the active
 * state. Start records both images' colors as set in the scene so that SetDisabled can restore
 * them later. If SetDisabled runs before Start, it restores the white defaults instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class SpecialAbilityHUDComponent : MonoBehaviour
    {
        // ATTRIBUTES --------------------------
        private const string TAG = "SpecialAbilityHUDComponent: ";

        [SerializeField] protected Image _SpecialAbilityImageObject = null;
        [SerializeField] protected Image _SpecialAbilityBackgroundImageObject = null;
        [SerializeField] protected GameObject _SpecialAbilityActiveHighlight = null;

        protected Color _OriginalColorImage = Color.white;
        protected Color _OriginalColorBackground = Color.white;
        // ATTRIBUTES ..............................

        // OPERATIONS -----------------------
        // MonoBehaviour implementation
        void Start()
        {
            this._OriginalColorImage = this._SpecialAbilityImageObject.color;
            this._OriginalColorBackground = this._SpecialAbilityBackgroundImageObject.color;
        }

        // OPERATIONS .......................

        public void SetRelativeCooldownState(float relCooldown)
        {
            // Clamp01 keeps the fill in range: for example, 1.3 gives a full image and -0.2 gives
            // an empty one.
            this._SpecialAbilityImageObject.fillAmount = Mathf.Clamp01(relCooldown);
        }

        public void SetAbilityClassIcon(Sprite sprite)
        {
            this._SpecialAbilityImageObject.sprite = sprite;
            // Both images get the sprite, so the background shows the full icon behind the partly
            // filled foreground.
            this._SpecialAbilityBackgroundImageObject.sprite = sprite;
        }

        public void SetActive(bool active)
        {
            this._SpecialAbilityActiveHighlight.SetActive(active);
        }

        public void SetDisabled(bool disabled)
        {
            if (disabled)
            {
                // A fully transparent color hides the foreground icon, leaving only the background
                // visible.
                var cl = new Color(0f, 0f, 0f, 0f);
                _SpecialAbilityImageObject.color = cl;
                _SpecialAbilityBackgroundImageObject.color = _OriginalColorBackground;
            }
            else
            {
                this._SpecialAbilityImageObject.color = this._OriginalColorImage;
                this._SpecialAbilityBackgroundImageObject.color = this._OriginalColorBackground;
            } // else
        }

        public void OnClick()
        {
        }

    }
} // namespace Our.UI
