/*
 * Special ability that throws a static shock grenade from the soldier's weapon holder. It aims at
 * the visual root of a grid-placed target when there is one, and otherwise at the ability's target
 * transform. The grenade receives the impact point, the target and this ability's static shock
 * data, and it handles everything on landing.
 */
using UnityEngine;

namespace Our
{
    public class SpecialAbilityStaticShock : SpecialAbilityBase
    {
        private const string TAG = "SpecialAbilityStaticShock: ";

        //
        //	FIELDS
        /////////////////////////////////////////

        [SerializeField]
        public GameObject _StaticShockGrenadePrefab;


        //
        //	PROPERTIES
        /////////////////////////////////////////

        public SpecialAbilityStaticShockData StaticShockData
        {
            get
            {
                return SpecialAbilityDataBase as SpecialAbilityStaticShockData;
            }
        }


        //
        //	EXECUTION
        /////////////////////////////////////////

        public override bool ExecuteSpecialAblity(SoldierSpecialAbilityHandler owner)
        {
            if (_StaticShockGrenadePrefab == null)
            {
                // Logging does not stop execution, so the code below runs whether or not the
                // prefab is set.
                Debug.LogError("SpecialAbilityStaticShock: StaticShock grenade prefab is not set, special ability static shock will not work.");
            }

            Vector3 impactPosition;

            GridPlaceableObject targetGridObject = owner.CurrentSpecialAbilityAction.Target as GridPlaceableObject;
            // Grid-placed targets are aimed at their VisualRoot position. Any other target, or a
            // null target, falls back to AbilityTransformTarget.
            if (targetGridObject != null)
            {
                impactPosition = targetGridObject.VisualRoot.position;
            }
            else
            {
                impactPosition = owner.CurrentSpecialAbilityAction.AbilityTransformTarget.position;
            }

            GameObject shockObject = Instantiate(
                _StaticShockGrenadePrefab,
                owner.Soldier.weaponHolder.transform.position,
                Quaternion.identity
                ) as GameObject;

            WeaponStaticShockGrenade staticShockGrenade = shockObject.GetComponent<WeaponStaticShockGrenade>();
            // The grenade gets the whole data object and reads its own parameters from it.
            staticShockGrenade.Throw(impactPosition, owner.CurrentSpecialAbilityAction.Target, StaticShockData);

            return true;
        }
    }
}
