/*
 * Special ability that throws a coffee item at the current target. It spawns the serialized prefab
 * at the soldier's weapon holder and hands it the target, the impact point and the duration from
 * this ability's data. The thrown item then applies its own effect when it lands.
 */
using UnityEngine;

namespace Our
{
    public class SpecialAbilityCofeeShock : SpecialAbilityBase
    {
        private const string TAG = "SpecialAbilityCofeeShock: ";

        //
        //	FIELDS
        /////////////////////////////////////////

        [SerializeField]
        protected WeaponCoffee _CoffeeItemPrefab;

        //
        //	PROPERTIES
        /////////////////////////////////////////

        public SpecialAbilityCoffeeShockData CoffeeShockData
        {
            get
            {
                // Precondition: the assigned data must be a SpecialAbilityCoffeeShockData,
                // otherwise this returns null.
                return SpecialAbilityDataBase as SpecialAbilityCoffeeShockData;
            }
        }

        //
        //	EXECUTION
        /////////////////////////////////////////

        public override bool ExecuteSpecialAblity(SoldierSpecialAbilityHandler owner)
        {
            Vector3 impactPosition = owner.CurrentSpecialAbilityAction.AbilityTransformTarget.position;

            GameObject coffeeObject = Instantiate(_CoffeeItemPrefab.gameObject,
                owner.Soldier.weaponHolder.transform.position,
                Quaternion.identity
                ) as GameObject;

            WeaponCoffee coffee = coffeeObject.GetComponent<WeaponCoffee>();
            // The item spawns with identity rotation, and Throw carries it from the weapon holder
            // toward impactPosition.
            coffee.Throw(owner.CurrentSpecialAbilityAction.Target, impactPosition, CoffeeShockData._Duration);

            return true;
        }
    }
}
