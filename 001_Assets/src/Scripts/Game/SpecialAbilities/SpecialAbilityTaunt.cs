/*
 * Special ability that starts a spreading taunt. It attaches a SpecialAbilityTauntSpreadInstigator
 * to the target's ActionCentral object and records this ability and the casting soldier on that
 * component, which carries out the taunt itself.
 */
using UnityEngine;

namespace Our
{
    public class SpecialAbilityTaunt : SpecialAbilityBase
    {
        //
        //	FIELDS
        /////////////////////////////////////////

        [SerializeField]
        public GameObject _TauntedParticlesPrefab;


        //
        //	PROPERTIES
        /////////////////////////////////////////

        public override string AnimationTrigger
        {
            get { return "TriggerTaunt"; }
        }

        public SpecialAbilityTauntAbilityData TauntAbilityData
        {
            get
            {
                return SpecialAbilityDataBase as SpecialAbilityTauntAbilityData;
            }
        }

        //
        //	EXECUTION
        /////////////////////////////////////////

        public override bool ExecuteSpecialAblity(SoldierSpecialAbilityHandler owner)
        {
            ISpecialAbilityTarget target = owner.CurrentSpecialAbilityAction.Target;

            SpecialAbilityTauntSpreadInstigator instigator = target.ActionCentral.gameObject.AddComponent<SpecialAbilityTauntSpreadInstigator>();
            // Assigned right after AddComponent, before the component's Start runs and reads the
            // instigator and particle prefab; its Awake has already run and does not use these
            // fields.
            instigator._AbilityInfo = this;
            instigator._SpecialAbilityInstigator = owner.Soldier;

            return true;
        }
    }
}
