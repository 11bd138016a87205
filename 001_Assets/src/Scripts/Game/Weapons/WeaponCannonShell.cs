/*
 * Straight-flying shell that hits grid occupiers near its path. Fire stores the instigator and a
 * damage callback, sets a velocity along the shell's forward axis, and places a target point at
 * the given distance. Update moves the shell each frame, damages every valid occupier within the
 * hit radius, and launches hit targets into a flying action. The shell is destroyed after the
 * first frame with a hit, or once it starts moving away from the target point. Fire must run
 * before the first Update, because the velocity and callback are set there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public class WeaponCannonShell : Weapon
    {
        private const string TAG = "WeaponCannonShell: ";

        //
        //	DELEGATES
        /////////////////////////////////////////

        public delegate float CalcDamageDelegate(WeaponCannonShell shell);


        //
        //	FIELDS
        /////////////////////////////////////////
        
        [SerializeField]
        private GameObject _FlyingParticlesPrefab;

        [SerializeField]
        private GameObject _FinishParticlesPrefab;

        /// <summary>
        /// These four flags select which occupier types IsValidTarget accepts; by default covers
        /// and generators are off, while soldiers and turrets are on.
        /// </summary>
        [SerializeField]
        private bool _StoppedByCover;

        [SerializeField]
        private bool _StoppedBySoldier = true;

        [SerializeField]
        private bool _StoppedByTurret = true;

        [SerializeField]
        private bool _StoppedByPowerGenerator;

        [SerializeField]
        private float _Speed = 20.0f;

        /// <summary>
        /// CanHitTarget measures this radius on the horizontal plane only, so height is ignored.
        /// </summary>
        [SerializeField, Tooltip("Radius around this shell to hit it's valid target.")]
        private float _HitRadius = 0.5f;

        [SerializeField, Tooltip("Configuration of flying movement of target when hit by this shell.")]
        private FlyingActionConfiguration _TargetHitFlyingConfiguration = new FlyingActionConfiguration();


        //
        //	PRIVATE FIELDS
        /////////////////////////////////////////

        private Vector3 _Velocity;
        /// <summary>
        /// Together with _LastTargetDistance, this detects overshoot: the squared distance to this
        /// point is tracked each frame, and the shell ends once that distance grows.
        /// </summary>
        private Vector3 _TargetPosition;
        private float _LastTargetDistance;

        /// <summary>
        /// Credited as the source of the damage and of the flying action.
        /// </summary>
        private MonoBehaviour _Instigator;
        /// <summary>
        /// Called once for every occupier hit to work out its damage, so the value can differ
        /// between targets and frames.
        /// </summary>
        private CalcDamageDelegate _CalcDamageCallback;


        //
        //	SHOOTING
        /////////////////////////////////////////
        
        public void Fire(MonoBehaviour instigator, CalcDamageDelegate calcDamageCallback, float targetDistance)
        {
            _Instigator = instigator;
            _CalcDamageCallback = calcDamageCallback;

            // Speed is measured in world units per second along forward, and Update scales it by
            // deltaTime.
            _Velocity = transform.forward * _Speed;

            _TargetPosition = transform.position + transform.forward * targetDistance;
            // MaxValue ensures that the first Update never counts as moving away.
            _LastTargetDistance = float.MaxValue;
        }


        //
        //	UPDATE
        /////////////////////////////////////////

        protected void Update()
        {
            //Update shells position
            transform.position = transform.position + _Velocity * Time.deltaTime;

            bool impactCurrentTarget = false;

            //Check occupiers
            if (!impactCurrentTarget)
            {
                Grid grid = CombatSceneController.Get().ActiveGrid;

                // Asks the grid for every occupier that passes CanHitTarget, meaning it lies
                // within the hit radius and is of an enabled type.
                List<MonoBehaviour> occupiers = grid.GetOccupiers(CanHitTarget);
                if (!occupiers.IsEmptyOrNull())
                {
                    // Any hit ends the shell this frame, but only after every occupier found
                    // together is damaged, so overlapping targets all take a hit.
                    impactCurrentTarget = true;

                    int occupiersRangeCount = occupiers.Count;
                    for (int i = 0; i < occupiersRangeCount; ++i)
                    {
                        MonoBehaviour target = occupiers[i];

                        // The damage callback runs here for each occupier, before the null check
                        // below.
                        DamageAction damageAction = DamageAction.WeaponFire(_Instigator, target as IDamageReceiver, _CalcDamageCallback(this), DamageAction.EDoDamage.WhenActivated);

                        // Go through all the targets found, check if they have ActionCentral and do damage action.
                        if (target != null)
                        {
                            ActionCentral targetActionCentral = target.GetComponent<ActionCentral>();
                            if (targetActionCentral != null)
                            {
                                targetActionCentral.DoAction(damageAction);

                                Soldier soldier = target as Soldier;
                                // Only special-ability targets are sent flying, and soldiers only
                                // if IsAlive still holds after the damage action was passed to
                                // DoAction.
                                if ((target as ISpecialAbilityTarget) != null)
                                {
                                    if (soldier == null || soldier.IsAlive())
                                    {
                                        _TargetHitFlyingConfiguration.PrepareAndExecuteFlyingAction(_Instigator, target as ISpecialAbilityTarget);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //Check target over pass
            float targetDistance = (transform.position - _TargetPosition).sqrMagnitude;
            // Squared distances of 4, 1, 0.25 and 0.5 on successive frames show the rise from 0.25
            // to 0.5 that marks passing the target point and destroys the shell.
            if (targetDistance > _LastTargetDistance)
            {
                impactCurrentTarget = true;
            }
            _LastTargetDistance = targetDistance;

            //Destroy shell
            if (impactCurrentTarget)
            {
                DestroyShell();
            }
        }

        private bool CanHitTarget(MonoBehaviour target, GridCell gridCell)
        {
            Vector3 shellPos = transform.position;
            Vector3 targetPos = target.transform.position;

            // Height is zeroed on both positions so that only horizontal distance counts.
            shellPos.y = targetPos.y = 0;

            // The comparison uses squared values to skip a square root: a radius of 0.5 accepts
            // squared distances up to 0.25.
            float radiusSqr = _HitRadius * _HitRadius;
            float targetShellDistanceSqr = (shellPos - targetPos).sqrMagnitude;

            return targetShellDistanceSqr <= radiusSqr && IsValidTarget(target);
        }

        private bool IsValidTarget(MonoBehaviour target)
        {
            // Soldiers must also be interactable and turrets alive, while covers and power
            // generators need only their flag.
            return (_StoppedBySoldier && target is Soldier && (target as Soldier).IsInteractable()) ||
                (_StoppedByCover && target is Cover) ||
                (_StoppedByTurret && target is TurretBase && (target as TurretBase).IsAlive())  ||
                (_StoppedByPowerGenerator && target is PowerGeneratorBase);
        }

        private void DestroyShell()
        {
            //Play finish shell particles
            if (_FinishParticlesPrefab != null)
            {
                // Finish particles spawn at the shell's last position and rotation, just before
                // the shell is destroyed.
                EffectsManager.Get().SpawnParticleEffect(_FinishParticlesPrefab, transform.position, transform.rotation, 1.0f);
            }

            Destroy(gameObject);
        }
    }
}
