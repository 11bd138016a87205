/*
 * Special ability that lobs a short-range grenade. It spawns the grenade prefab at the soldier's
 * weapon holder and throws it at the ability's target transform. Direct damage and splash damage
 * both come from this ability's data.
 */
using UnityEngine;

namespace Our
{
    public class SpecialAbilityExplosiveGrenade : SpecialAbilityBase
    {
        private const string TAG = "SpecialAbilityExplosiveGrenade: ";

        //
        //	FIELDS
        /////////////////////////////////////////

        [SerializeField]
        protected WeaponShortRangedGrenade _GrenadePrefab;

        //
        //	PROPERTIES
        /////////////////////////////////////////

        public SpecialAbilityExplosiveGrenadeData ExplosiveGrenadeData
        {
            get
            {
                return SpecialAbilityDataBase as SpecialAbilityExplosiveGrenadeData;
            }
        }

        //
        //	EXECUTION
        /////////////////////////////////////////

        public override bool ExecuteSpecialAblity(SoldierSpecialAbilityHandler owner)
        {
            Vector3 impactPosition = owner.CurrentSpecialAbilityAction.AbilityTransformTarget.position;

            // The local names mention coffee, but they hold the grenade object and its component.
            GameObject coffeeObject = Instantiate(_GrenadePrefab.gameObject,
                owner.Soldier.weaponHolder.transform.position,
                Quaternion.identity
                ) as GameObject;

            WeaponShortRangedGrenade coffee = coffeeObject.GetComponent<WeaponShortRangedGrenade>();
            // Splash is passed as a fraction of the direct damage: _Damage 100 with _SplashDamage
            // 0.3 passes 100 and 30.
            coffee.Throw(impactPosition, ExplosiveGrenadeData._Damage, ExplosiveGrenadeData._Damage * ExplosiveGrenadeData._SplashDamage);

            return true;
        }
    }
}
