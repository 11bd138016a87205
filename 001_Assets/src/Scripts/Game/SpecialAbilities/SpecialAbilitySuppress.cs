/*
 * Special ability that suppresses every interactable soldier of the target team within grid range
 * of the caster. On execution it schedules repeated cosmetic machine-gun shots on the owner. For
 * each target in range it then queues a damage action spread over the duration plus a suppressed
 * effect, and finally sets the owner's ability duration to match. StartSpecialAbility additionally
 * switches the owner's trigger-only-once flag on.
 */
using UnityEngine;
using System.Collections.Generic;
using Quanolix.Utility;

namespace Our
{
    public class SpecialAbilitySuppress : SpecialAbilityBase
    {
        //
        //	FIELDS
        /////////////////////////////////////////

        [SerializeField]
        protected GameObject _SuppressedParticlesPrefab = null;

        [SerializeField, Tooltip("This is total DamageMult, Damage itself comes from AI data.")]
        protected float _DamageMultiplier = 0.5f;

        [SerializeField]
        protected float _CoverDamageModifier = 1.0f;

        [SerializeField]
        protected float _Duration = 8.1f;

        /// <summary>
        /// Seconds between cosmetic shot repeats. The field is not serialized, so it keeps 0.1.
        /// </summary>
        protected float _EffectsRepeatDelay = 0.1f;


        //
        //	PROPERTIES
        /////////////////////////////////////////

        public override string AnimationTrigger
        {
            get { return "TriggerSuppress"; }
        }


        //
        //	EXECUTION
        /////////////////////////////////////////

        public override void StartSpecialAbility(SoldierSpecialAbilityHandler owner)
        {
            base.StartSpecialAbility(owner);
            owner.SetTriggerOnlyOnce(true);
        }
        
        public override bool ExecuteSpecialAblity(SoldierSpecialAbilityHandler owner)
        {
            // The owner calls its method named ExecuteSpecialAblityInternal by name, first after
            // 0.05 s and then every _EffectsRepeatDelay seconds.
            owner.InvokeRepeating("ExecuteSpecialAblityInternal", 0.05f, _EffectsRepeatDelay);

            List<Soldier> targetsInRange = SoldierManager.Get().GetSoldiersInGridRange(TargetTeam, owner.transform.position, MaxRangeX, MaxRangeY);
            // The loop walks backwards so that RemoveAt does not shift entries still to be
            // visited. Null and non-interactable soldiers are dropped without damage.
            for (int i = targetsInRange.Count - 1; i >= 0; --i)
            {
                if (targetsInRange[i] == null || targetsInRange[i].IsInteractable() == false)
                {
                    targetsInRange.RemoveAt(i);
                    continue;
                }

                ActionCentral targetActionCentral = targetsInRange[i].Body.ActionCentral;

                // For example, distance damage 20 with multiplier 0.5 gives 10, which WeaponFire
                // receives together with _Duration and 10.
                float totalDamage = owner.Soldier.GetDamageOverDistance(targetsInRange[i]) * _DamageMultiplier;

                targetActionCentral.DoAction(DamageAction.WeaponFire(owner.Soldier, targetsInRange[i], totalDamage, _Duration, 10, DamageAction.EDoDamage.WhenActivated));
                targetActionCentral.DoAction(EffectOverTimeSuppressed.Create(_Duration, targetsInRange[i], _SuppressedParticlesPrefab));
            }

            // Ties the owner's ability duration to the suppression duration, so both last
            // _Duration seconds.
            owner.SetDuration(_Duration);

            return true;
        }

        public override void ExecuteSpecialAblityInternal(SoldierSpecialAbilityHandler owner)
        {
            CombatSceneController combatSceneController = CombatSceneController.Get();

            float cellSize = combatSceneController.ActiveGrid.CellInfo.CellWorldSizeX;
            float maxDistance = cellSize * MaxRangeX;
            // Each cosmetic shot aims along the muzzle at a random distance between half and full
            // range in world units. For example, cell size 2 and MaxRangeX 5 give a distance
            // between 5 and 10.
            owner.Soldier.weaponHolder.GetComponentInChildren<WeaponMachinegun>().PlayShotEffects(Random.Range(maxDistance * 0.5f, maxDistance));
            owner.Soldier.AudioHandler.PlayShot();
        }
    }
}
