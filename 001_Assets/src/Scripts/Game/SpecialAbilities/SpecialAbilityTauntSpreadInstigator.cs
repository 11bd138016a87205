/*
 * Component that carries a taunt from its host target to nearby turrets over time. Awake loads
 * taunt parameters for the machine gunner's current level. Start taunts the host and schedules the
 * first spread. Each spread tick taunts the nearest untaunted turret within range, subtracts one
 * tick from the remaining duration, and then either reschedules itself or removes this component.
 * _SpecialAbilityInstigator and _AbilityInfo must be set before Start.
 */
using System;
using System.Collections.Generic;
using Quanolix.Utility;
using UnityEngine;

namespace Our
{
    public class SpecialAbilityTauntSpreadInstigator : MonoBehaviour
    {
        private const string TAG = "SpecialAbilityTauntSpreadInstigator: ";

        
        //
        //	FIELDS
        /////////////////////////////////////////

        [HideInInspector]
        public Soldier _SpecialAbilityInstigator;

        [HideInInspector]
        public SpecialAbilityTaunt _AbilityInfo;


        private float _DurationLeft;
        private List<ISpecialAbilityTarget> _TauntedTargets = new List<ISpecialAbilityTarget>();
        private SpecialAbilityTauntAbilityData _CachedTauntData;


        //
        //	UNITY
        /////////////////////////////////////////

        private void Awake()
        {
            // The parameters come from the machine gunner's current level, not from the ability
            // instance that added this component.
            int cachedCurrentLevel = GameData.Get().MachineGunnerDataHandler.CurrentLevel;
            _CachedTauntData = GameData.Get().MachineGunnerDataHandler.GetSoldierLevelData(cachedCurrentLevel)._TauntAbilityData;
            // Remaining time budget for spreading, reduced by one tick on every SpreadTaunt call.
            _DurationLeft = _CachedTauntData._Duration;
        }

        private void Start()
        {
            AddTauntActionToTarget(GetComponent<ISpecialAbilityTarget>());
            Invoke("SpreadTaunt", _CachedTauntData._SpreadTickDuration);
        }

        private void OnDestroy()
        {
            // Stops a pending SpreadTaunt once the component or its object is destroyed.
            CancelInvoke();
        }


        //
        //	INTERNAL
        /////////////////////////////////////////

        private void SpreadTaunt()
        {
            ISpecialAbilityTarget newTarget = FindAnotherTarget();
            if (newTarget != null)
            {
                AddTauntActionToTarget(newTarget);
            }

            _DurationLeft -= _CachedTauntData._SpreadTickDuration;

            // Spreading continues while a full tick remains and the list, host included, has at
            // most _MaxSecondaryTaunts entries. With duration 6 and tick 2, attempts run at 2, 4
            // and 6 seconds; the third leaves 0, which ends the spread.
            if ((_DurationLeft >= _CachedTauntData._SpreadTickDuration) && _TauntedTargets.Count <= _CachedTauntData._MaxSecondaryTaunts)
            {
                Invoke("SpreadTaunt", _CachedTauntData._SpreadTickDuration);
            }
            else
            {
                // Removes only this component, and OnDestroy then cancels any remaining invokes.
                Destroy(this);
            }
        }

        private void AddTauntActionToTarget(ISpecialAbilityTarget target)
        {
            // The target is listed first so that FindAnotherTarget skips it on later ticks.
            _TauntedTargets.Add(target);
            target.ActionCentral.DoAction(EffectOverTimeTaunted.Create(_CachedTauntData._Duration, target, _SpecialAbilityInstigator, _AbilityInfo._TauntedParticlesPrefab));
        }

        private ISpecialAbilityTarget FindAnotherTarget()
        {
            Grid grid = Grid.GetActiveGrid();
            TurretBase target = null;
            // The search starts at the spread range, so only turrets within it qualify, and each
            // closer turret lowers the bound until the nearest remains. Because the comparison is
            // <=, a tie goes to the later turret in the list.
            int minRange = _CachedTauntData._SpreadRange;

            foreach (TurretBase turret in TurretManager.Get().AllTurrets)
            {
                // Taunted turrets are skipped; the host is excluded only if it is itself one of
                // the turrets.
                if (_TauntedTargets.Contains(turret)) continue;

                int targetToTauntDistance = grid.GetGridDistance(turret.transform.position, transform.position);
                if (targetToTauntDistance <= minRange)
                {
                    minRange = targetToTauntDistance;
                    target = turret;
                }
            }

            return target;
        }
    }
}
