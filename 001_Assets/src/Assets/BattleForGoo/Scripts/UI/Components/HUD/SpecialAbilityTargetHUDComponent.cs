/*
 * Shows or hides a special ability target marker. The Image on this object holds the icon, and its
 * parent game object is what gets activated or deactivated. Awake caches the Image and starts the
 * marker hidden with no sprite, so either overload needs Awake to have run first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
    [RequireComponent(typeof(Image))]
    public class SpecialAbilityTargetHUDComponent : MonoBehaviour
    {
        // ATTRIBUTES --------------------------
        private const string TAG = "SpecialAbilityTargetHUDComponent: ";

        private Image _TargetIcon = null;
        // ATTRIBUTES ..............................

        // OPERATIONS -----------------------
        // MonoBehaviour implementaton
        private void Awake()
        {
            this._TargetIcon = this.GetComponent<Image>();
            this.SetSpecialAbilityIconEnabled(false, (Sprite)null);
        }

        public void SetSpecialAbilityIconEnabled(bool enabled, Sprite targetSpecialAbilityIcon)
        {
            this._TargetIcon.sprite = targetSpecialAbilityIcon;
            // This toggles the parent rather than this object, so the marker's whole container
            // appears or disappears together.
            this._TargetIcon.transform.parent.gameObject.SetActive(enabled);
        }

        public void SetSpecialAbilityIconEnabled(bool enabled, SoldierSpecialAbilityHandler sourceAbility)
        {
            // A null ability clears the sprite instead of reading the soldier's GUI data.
            if (sourceAbility != null)
            {
                this._TargetIcon.sprite = sourceAbility.Soldier.GUIData._SpecialAbilityTargetIcon;
            } // if
            else
            {
                this._TargetIcon.sprite = null;
            } // else
            this._TargetIcon.transform.parent.gameObject.SetActive(enabled);

        }

        // OPERATIONS ............................
    } // class SpecialAbilityTargetHUDComponent
} // namespace Our
