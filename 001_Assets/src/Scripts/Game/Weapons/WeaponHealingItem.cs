/*
 * Weapon subclass that only overrides the log tag, adding no behaviour.
 */
using UnityEngine;

namespace Our
{
    public class WeaponHealingItem : Weapon
    {
        protected override string TAG()
        {
            return "WeaponHealingItem: ";
        }
    }
}
