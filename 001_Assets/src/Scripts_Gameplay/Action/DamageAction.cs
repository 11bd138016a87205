/*
 * Builds damage actions that pair a record for the target with an optional record for cover, and
 * applies them through each receiver's DamageHandlerComponent. Static factories cover single
 * shots, damage over time, grid-radius explosions and short-range explosions. The explosion
 * factories return one action per receiver. When damage is applied depends on _DoDamage: on
 * activation, on the first update, or never, in which case the action finishes once its linked
 * shoot action does. Each record takes its cover reduction effectiveness from the instigator when
 * the instigator is a turret, throwable or trap, and uses 1 otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Our
{
    public class DamageAction : Action
    {
        /// <summary>
        /// Damage record for one receiver, applied by passing it to that receiver's
        /// DamageHandlerComponent.
        /// </summary>
        public class ReceiverDamageInfo
        {
            /// <summary>
            /// Null for the constructors that take no shoot action; GetShootAction and Update read
            /// it.
            /// </summary>
            public Action ShootAction;

            public MonoBehaviour Instigator;
            public MonoBehaviour Receiver;
            public float Damage;
            /// <summary>
            /// NumTicks 1 with Duration 0 describes a single hit; only the five-argument
            /// constructor sets other values.
            /// </summary>
            public int NumTicks;
            public float Duration;
            /// <summary>
            /// Every constructor overwrites this value, choosing from the instigator type.
            /// </summary>
            public float CoverReductionEffectiveness = 1.0f;

            /// <summary>
            /// Takes the instigator from the shoot action's Creator, so shootAction must not be
            /// null.
            /// </summary>
            public ReceiverDamageInfo(Action shootAction, MonoBehaviour receiver, float damage)
            {
                ShootAction = shootAction;
                Instigator = shootAction.Creator;
                Receiver = receiver;
                Damage = damage;
                NumTicks = 1;
                Duration = 0.0f;

                // Turret is tested first, then throwable, then trap; an instigator that is none of
                // these keeps full effectiveness of 1.
                TurretBase turretInstigator = Instigator as TurretBase;
                WeaponThrowableBase throwableInstigator = Instigator as WeaponThrowableBase;
                TrapBase trapInstigator = Instigator as TrapBase;

                if(turretInstigator != null) 
                {
                    CoverReductionEffectiveness = turretInstigator.CachedTurretProperties._CoverReductionEffectiveness;
                }
                else if(throwableInstigator != null) 
                {
                    CoverReductionEffectiveness = throwableInstigator._CoverReductionEffectiveness;
                }
                else if(trapInstigator != null) 
                {
                    CoverReductionEffectiveness = trapInstigator._CoverReductionEffectiveness;
                }
                else 
                {
                    CoverReductionEffectiveness = 1.0f;
                }
            }

            /// <summary>
            /// Same as above but with an explicit instigator and no shoot action.
            /// </summary>
            public ReceiverDamageInfo(MonoBehaviour instigator, MonoBehaviour receiver, float damage)
            {
                ShootAction = null;
                Instigator = instigator;
                Receiver = receiver;
                Damage = damage;
                NumTicks = 1;
                Duration = 0.0f;

                TurretBase turretInstigator = Instigator as TurretBase;
                WeaponThrowableBase throwableInstigator = Instigator as WeaponThrowableBase;
                TrapBase trapInstigator = Instigator as TrapBase;

                if(turretInstigator != null) 
                {
                    CoverReductionEffectiveness = turretInstigator.CachedTurretProperties._CoverReductionEffectiveness;
                }
                else if(throwableInstigator != null) 
                {
                    CoverReductionEffectiveness = throwableInstigator._CoverReductionEffectiveness;
                }
                else if(trapInstigator != null) 
                {
                    CoverReductionEffectiveness = trapInstigator._CoverReductionEffectiveness;
                }
                else 
                {
                    CoverReductionEffectiveness = 1.0f;
                }
            }

            /// <summary>
            /// Explicit instigator, but still linked to a shoot action, so Update can wait for that
            /// action.
            /// </summary>
            public ReceiverDamageInfo(MonoBehaviour instigator, MonoBehaviour receiver, Action shootAction, float damage)
            {
                ShootAction = shootAction;
                Instigator = instigator;
                Receiver = receiver;
                Damage = damage;
                NumTicks = 1;
                Duration = 0.0f;

                TurretBase turretInstigator = Instigator as TurretBase;
                WeaponThrowableBase throwableInstigator = Instigator as WeaponThrowableBase;
                TrapBase trapInstigator = Instigator as TrapBase;

                if(turretInstigator != null) 
                {
                    CoverReductionEffectiveness = turretInstigator.CachedTurretProperties._CoverReductionEffectiveness;
                }
                else if(throwableInstigator != null) 
                {
                    CoverReductionEffectiveness = throwableInstigator._CoverReductionEffectiveness;
                }
                else if(trapInstigator != null) 
                {
                    CoverReductionEffectiveness = trapInstigator._CoverReductionEffectiveness;
                }
                else 
                {
                    CoverReductionEffectiveness = 1.0f;
                }
            }

	        /// <summary>
	        /// Damage over time: duration and tick count are stored unchecked for the damage
	        /// handler to interpret.
	        /// </summary>
	        public ReceiverDamageInfo(MonoBehaviour instigator, MonoBehaviour receiver, float damage, float damageDuration, int numTicks)
	        {
		        ShootAction = null;
		        Instigator = instigator;
		        Receiver = receiver;
		        Damage = damage;
		        Duration = damageDuration;
		        NumTicks = numTicks;

                TurretBase turretInstigator = Instigator as TurretBase;
                WeaponThrowableBase throwableInstigator = Instigator as WeaponThrowableBase;
                TrapBase trapInstigator = Instigator as TrapBase;

                if(turretInstigator != null) 
                {
                    CoverReductionEffectiveness = turretInstigator.CachedTurretProperties._CoverReductionEffectiveness;
                }
                else if(throwableInstigator != null) 
                {
                    CoverReductionEffectiveness = throwableInstigator._CoverReductionEffectiveness;
                }
                else if(trapInstigator != null) 
                {
                    CoverReductionEffectiveness = trapInstigator._CoverReductionEffectiveness;
                }
                else 
                {
                    CoverReductionEffectiveness = 1.0f;
                }
	        }
        }

        /// <summary>
        /// Ignore means neither Activate nor Update applies damage; it is also the default for
        /// factories that never set _DoDamage.
        /// </summary>
        public enum EDoDamage
        {
            Ignore,
            WhenActivated,
            WhenUpdated
        }
    
        /// <summary>
        /// Protected, so actions are built only through the factories; auto-activation is switched
        /// on for each of them.
        /// </summary>
        protected DamageAction(MonoBehaviour creator) : base(creator)
        {
            _AutoActivate = true;
        }

        /// <summary>
        /// Either record may be null; DoDamage, GetTarget and GetShootAction check both.
        /// </summary>
        public ReceiverDamageInfo DamageInfoTarget { get; protected set; }
        public ReceiverDamageInfo DamageInfoCover { get; protected set; }

        public EDoDamage _DoDamage { get; protected set; }

        /// <summary>
        /// Damage is split across the shots of one attack, e.g. 30 damage with ShotsPerAttack 3
        /// gives 10 per action, and a count of 0 leaves the full amount. Objectives get the flat
        /// soldier damage, while other targets get distance-scaled damage. The cover record
        /// receives the same amount, and _DoDamage stays Ignore.
        /// </summary>
        public static DamageAction WeaponFire(Soldier instigator, SoldierShootAction shootAction)
        {
            DamageAction damageAction = new DamageAction(instigator);

            float finalDamage;

            Soldier targetSoldier = shootAction.Target as Soldier;
            if(shootAction.Target is Our.Objective) 
            {
                finalDamage = instigator.SoldierProperties._Damage;
            }
            else 
            {
                finalDamage = instigator.GetDamageOverDistance(shootAction.Target);
            }
            if(shootAction.ShotsPerAttack != 0) 
            {
                finalDamage /= shootAction.ShotsPerAttack;
            }
            damageAction.DamageInfoTarget = new DamageAction.ReceiverDamageInfo(shootAction, shootAction.Target, finalDamage);

            if(targetSoldier != null && targetSoldier.GetCurrentCover() != null) 
            {
                damageAction.DamageInfoCover = new DamageAction.ReceiverDamageInfo(shootAction, targetSoldier.GetCurrentCover(), finalDamage);
            }

            return damageAction;
        }

        /// <summary>
        /// The target gets a record only if it is a MonoBehaviour. Cover is the soldier's current
        /// cover, or the target itself when the target is a Cover.
        /// </summary>
        public static DamageAction WeaponFire(MonoBehaviour instigator, IDamageReceiver target, float damageToTarget, EDoDamage doDamage)
        {
            DamageAction damageAction = new DamageAction(instigator);

            var targetMono = target as MonoBehaviour;
            var targetSoldier = target as Soldier;
            var targetCover = targetSoldier != null ? targetSoldier.GetCurrentCover() : (target as Cover);

            if(targetMono != null) 
            {
                damageAction.DamageInfoTarget = new DamageAction.ReceiverDamageInfo(instigator, targetMono, damageToTarget);
            }
            // Stops a Cover target from being hit twice: it gets a target record only, since
            // targetCover equals targetMono.
            if(targetCover != null && targetCover != targetMono) 
            {
                damageAction.DamageInfoCover = new DamageAction.ReceiverDamageInfo(instigator, targetCover, damageToTarget);
            }

            damageAction._DoDamage = doDamage;
            return damageAction;
        }

        /// <summary>
        /// Unlike the overload above, only a Soldier gets a target record, and a Cover target gets
        /// only a cover record. Other receivers get neither, leaving both records null.
        /// </summary>
        public static DamageAction WeaponFire(MonoBehaviour instigator, IDamageReceiver target, Action shootAction, float damageToTarget, EDoDamage doDamage)
        {
            DamageAction damageAction = new DamageAction(instigator);

            var targetSoldier = target as Soldier;
            var targetCover = targetSoldier != null ? targetSoldier.GetCurrentCover() : (target as Cover);

            if(targetSoldier != null) 
            {
                damageAction.DamageInfoTarget = new DamageAction.ReceiverDamageInfo(instigator, targetSoldier, shootAction, damageToTarget);
            }
            if(targetCover != null) 
            {
                damageAction.DamageInfoCover = new DamageAction.ReceiverDamageInfo(instigator, targetCover, shootAction, damageToTarget);
            }

            damageAction._DoDamage = doDamage;
            return damageAction;
        }

        /// <summary>
        /// Same receiver rules as the shoot-action overload, but the records carry a duration and
        /// tick count for damage over time.
        /// </summary>
        public static DamageAction WeaponFire(MonoBehaviour instigator, IDamageReceiver target, float damageToTarget, float duration, int numTicks, EDoDamage doDamage)
        {
            DamageAction damageAction = new DamageAction(instigator);

            var targetSoldier = target as Soldier;
            var targetCover = targetSoldier != null ? targetSoldier.GetCurrentCover() : (target as Cover);

            if(targetSoldier != null) 
            {
                damageAction.DamageInfoTarget = new DamageAction.ReceiverDamageInfo(instigator, targetSoldier, damageToTarget, duration, numTicks);
            }
            if(targetCover != null) 
            {
                damageAction.DamageInfoCover = new DamageAction.ReceiverDamageInfo(instigator, targetCover, damageToTarget, duration, numTicks);
            }

            damageAction._DoDamage = doDamage;
            return damageAction;
        }

        /// <summary>
        /// Uses distance-scaled damage without splitting across shots and without a shoot action;
        /// _DoDamage stays Ignore.
        /// </summary>
        public static DamageAction WeaponFire(Soldier instigator, Soldier target)
        {
            DamageAction damageAction = new DamageAction(instigator);

            float finalDamage = instigator.GetDamageOverDistance(target);
            damageAction.DamageInfoTarget = new DamageAction.ReceiverDamageInfo(instigator, target, finalDamage);

            if(target.GetCurrentCover() != null) 
            {
                damageAction.DamageInfoCover = new DamageAction.ReceiverDamageInfo(instigator, target.GetCurrentCover(), finalDamage);
            }

            return damageAction;
        }

        /// <summary>
        /// Hits every IDamageReceiver that the active grid reports within gridRadius cells of the
        /// cell closest to the centre. Each one gets its own action that applies damage on
        /// activation.
        /// </summary>
        public static List<DamageAction> Explosion(MonoBehaviour instigator, Vector3 centerPosition, int gridRadius, float damage, ExplosionFalloffType falloffType, bool dealDamageToCovers)
        {
            List<DamageAction> explosionDamageActions = new List<DamageAction>();

            // Get receivers
            CombatSceneController gameLevelController = CombatSceneController.Get();
            GridCell cell = gameLevelController.ActiveGrid.GetClosestCell(centerPosition);
            List<MonoBehaviour> receivers = gameLevelController.ActiveGrid.GetOccupiersWithinRealRange(cell, gridRadius);
            
            // Prepare damage info
            for(int index = 0; index < receivers.Count; ++index) 
            {
                MonoBehaviour receiver = receivers[index];

                var damageReceiver = receiver as IDamageReceiver;
                if(damageReceiver == null)
                    continue;

                GridCell receiverCell = gameLevelController.ActiveGrid.GetClosestCell(receiver.transform.position);
                int cellDiffX = Mathf.Abs(receiverCell.CellIndexX-cell.CellIndexX);
		        // The falloff per axis is 1 - diff/(gridRadius+1), clamped to 0..1, so a receiver
		        // at the edge of the radius still takes some damage. For example, with radius 2
		        // and 1 cell off in X, the factor is 1 - 1/3 ≈ 0.67.
		        float damageFallOff = 1.0f - Mathf.Clamp01((float)cellDiffX/(float)(gridRadius+1));
                int cellDiffY = Mathf.Abs(receiverCell.CellIndexY-cell.CellIndexY);
                float damageFallOffY = 1.0f - Mathf.Clamp01((float)cellDiffY/(float)(gridRadius+1));

                float finalDamage = damage;

                if(falloffType == ExplosionFalloffType.Linear) 
                {
                    // Linear multiplies both axes: with radius 2 and offsets of 1 in X and 2 in Y,
                    // the factor is 0.67 × 0.33 ≈ 0.22 of the damage.
                    finalDamage *= damageFallOff * damageFallOffY;
                }
                else if(falloffType == ExplosionFalloffType.LinearSquare) 
                {
                    // LinearSquare uses only the factor of the larger offset, so the same offsets
                    // give 0.33; any other falloff type applies full damage.
                    finalDamage *= cellDiffX <= cellDiffY ? damageFallOffY : damageFallOff;
                }

                DamageAction.ReceiverDamageInfo receiverDamageInfo = new DamageAction.ReceiverDamageInfo(instigator, receiver, finalDamage);
                DamageAction.ReceiverDamageInfo coverDamageInfo = null;

			    Soldier receiverSoldier = receiver as Soldier;
			    // Cover takes the same reduced damage as its soldier, and only when
			    // dealDamageToCovers is set.
			    if(dealDamageToCovers == true && receiverSoldier != null) 
			    {
	        	    Cover cover = receiverSoldier.GetCurrentCover();
				    if(cover != null) 
				    {
					    coverDamageInfo = new DamageAction.ReceiverDamageInfo(instigator, cover, finalDamage);
				    }
			    }

                // The receiver record was just created, so each damage-receiving occupier produces
                // one action.
                if(receiverDamageInfo != null || coverDamageInfo != null) 
                {
                    DamageAction damageAction = new DamageAction(instigator);
                    damageAction.DamageInfoTarget = receiverDamageInfo;
                    damageAction.DamageInfoCover = coverDamageInfo;
                    damageAction._DoDamage = DamageAction.EDoDamage.WhenActivated;
                    explosionDamageActions.Add(damageAction);
                }
            }

            return explosionDamageActions;
        }

        /// <summary>
        /// Uses three tiers: destructable objectives by world distance, soldiers by grid distance,
        /// and cover and other occupiers in the 3×3 cells around the impact. Non-positive
        /// mainDamage returns an empty list.
        /// </summary>
        public static List<DamageAction> ShortRangedExplosion(MonoBehaviour instigator, Vector3 centerPosition, float mainDamage, float splashDamage)
        {
            List<DamageAction> explosionDamageActions = new List<DamageAction>();
            if(mainDamage <= 0.0f) 
            {
                return explosionDamageActions;
            }

            Grid grid = Grid.GetActiveGrid();
            GridCell cell = grid.GetClosestCell(centerPosition);

            // Objectives
            bool directHit = false;
            foreach(Objective objective in ObjectiveManager.Get().AllObjectives)
            {
                DestructableObjective objectiveD = objective as DestructableObjective;
                if(objectiveD == null)
                    continue;

                Vector3 vectorDiff = objectiveD.transform.position - centerPosition;
                // Measures distance in the x–z plane, ignoring height differences.
                Vector2 distanceVector = new Vector2(vectorDiff.x, objectiveD.transform.position.z - centerPosition.z);
                float distanceInUnits = distanceVector.magnitude;

                float finalDamage = 0.0f;

                // Within one cell width counts as a direct hit with main damage; within two widths
                // gets splash damage; beyond that the objective is skipped.
                if(distanceInUnits < grid.CellInfo.CellWorldSizeX) 
                {
                    directHit = true;
                    finalDamage = mainDamage;
                }
                else if(distanceInUnits < (grid.CellInfo.CellWorldSizeX*2.0f)) 
                {
                    finalDamage = splashDamage;
                }

                if(finalDamage <= 0.0f) 
                {
                    continue;
                }

                DamageAction.ReceiverDamageInfo objectiveDamageInfo = null;
                objectiveDamageInfo = new DamageAction.ReceiverDamageInfo(instigator, objectiveD, finalDamage);

                DamageAction damageAction = new DamageAction(instigator);
                damageAction.DamageInfoTarget = objectiveDamageInfo;
                damageAction._DoDamage = DamageAction.EDoDamage.WhenActivated;
                explosionDamageActions.Add(damageAction);
            }

            // A direct hit on any objective returns only objective damage, so soldiers and cover
            // nearby are spared.
            if(directHit == true) 
            {
                return explosionDamageActions;
            }

            // Prepare damage info for soldiers
            foreach(Soldier soldier in SoldierManager.Get().AllSoldiers) 
            {
                if(soldier.CurrentGridCell == null)
                    continue;

                // Calculate damage 
                float finalDamage = splashDamage;

                // Grid distance 0 takes main damage and 1 takes splash damage; soldiers farther
                // away are skipped.
                int distance = grid.GetGridDistance(cell, soldier.CurrentGridCell);
                if(distance > 1) 
                {
                    continue;
                }
                if(distance == 0) 
                {
                    finalDamage = mainDamage;
                }

                DamageAction.ReceiverDamageInfo receiverDamageInfo = null;
                receiverDamageInfo = new DamageAction.ReceiverDamageInfo(instigator, soldier, finalDamage);

                DamageAction damageAction = new DamageAction(instigator);
                damageAction.DamageInfoTarget = receiverDamageInfo;
                damageAction._DoDamage = DamageAction.EDoDamage.WhenActivated;
                explosionDamageActions.Add(damageAction);
            }

            // Prepare damage info for cover
            for(int x = cell.CellIndexX-1; x <= cell.CellIndexX+1; ++x) 
            {
                for(int y = cell.CellIndexY-1; y <= cell.CellIndexY+1; ++y) 
                {
                    // Cells outside the grid come back null and are skipped below; the centre cell
                    // takes main damage and the eight neighbours take splash.
                    GridCell neighbourCell = grid.GetCell(x,y);

                    float finalDamage = splashDamage;
                    if(cell == neighbourCell) 
                    {
                        finalDamage = mainDamage;
                    }

                    // With splashDamage at or below 0, only the centre cell is processed.
                    if(neighbourCell == null || finalDamage <= 0.0f) 
                    {
                        continue;
                    }

                    DamageAction.ReceiverDamageInfo receiverDamageInfo = null;
                    foreach(var occupier in neighbourCell.GetTargettableOccupiers())
                    {
                        if(occupier != null) 
                        {
                            receiverDamageInfo = new DamageAction.ReceiverDamageInfo(instigator, occupier, finalDamage);

                            DamageAction damageAction = new DamageAction(instigator);
                            // Cover goes into the cover record. Soldiers were already handled
                            // above, so their action is dropped here. Any other occupier becomes a
                            // target record.
                            if(occupier is Cover) 
                            {
                                damageAction.DamageInfoCover = receiverDamageInfo;
                            }
                            else if(occupier is Soldier) 
                            {
                                continue;
                            }
                            else 
                            {
                                damageAction.DamageInfoTarget = receiverDamageInfo;
                            }

                            damageAction._DoDamage = DamageAction.EDoDamage.WhenActivated;
                            explosionDamageActions.Add(damageAction);
                        }
                    }
                }
            }

            return explosionDamageActions;
        }

        /// <summary>
        /// With WhenActivated, damage is applied and the action finishes inside activation, so it
        /// never waits for an update.
        /// </summary>
        public override void Activate(object activator)
        {
            base.Activate(activator);
            if(_DoDamage == EDoDamage.WhenActivated) 
            {
                DoDamage();
                Finish(this);
            }
          }

        /// <summary>
        /// WhenUpdated applies damage on the first update. In the other modes, the action stays
        /// alive until its shoot action is missing or finished.
        /// </summary>
        public override void Update()
        {
            if(_DoDamage == EDoDamage.WhenUpdated) 
            {
                DoDamage();
                Finish(this);
            }
            else 
            {
                Action shootAction = GetShootAction();
                if(shootAction == null || shootAction.Finished) 
                {
                    Finish(this);
                }
            }
        }

        /// <summary>
        /// Applies the target record first and then the cover record. A receiver without a
        /// DamageHandlerComponent is skipped silently.
        /// </summary>
        public void DoDamage()
        {
            DamageHandlerComponent receiverComponent;

            if(DamageInfoTarget != null) 
            {
                receiverComponent = DamageInfoTarget.Receiver.GetComponent<DamageHandlerComponent>();
                if(receiverComponent) 
                {
                    receiverComponent.OnDamageAction(DamageInfoTarget);
                }
            }
            if(DamageInfoCover != null) 
            {
                // For soldiers, we don't want to damage their cover if they are no longer there
                if(DamageInfoTarget != null && DamageInfoTarget.Receiver is Soldier) 
                {
                    var soldier = DamageInfoTarget.Receiver as Soldier;
                    // The cover is compared with the soldier's cover as it is now, not when the
                    // action was built, so moving out of that cover spares it.
                    if(soldier.GetCurrentCover() != DamageInfoCover.Receiver || DamageInfoCover.Receiver == null) 
                    {
                        return;
                    }
                }

                receiverComponent = DamageInfoCover.Receiver.GetComponent<DamageHandlerComponent>();
                if(receiverComponent) 
                {
                    receiverComponent.OnDamageAction(DamageInfoCover);
                }
            }
        }

        /// <summary>
        /// Prefers the target receiver and falls back to the cover receiver.
        /// </summary>
        public MonoBehaviour GetTarget()
        {
            if(DamageInfoTarget != null) 
            {
                return DamageInfoTarget.Receiver;
            }
            else if(DamageInfoCover != null) 
            {
                return DamageInfoCover.Receiver;
            }
            else 
            {
                return null;
            }
        }

        /// <summary>
        /// Prefers the target record's shoot action, so Update keys its lifetime to that action
        /// when both records exist.
        /// </summary>
        public Action GetShootAction()
        {
            if(DamageInfoTarget != null) 
            {
                return DamageInfoTarget.ShootAction;
            }
            else if(DamageInfoCover != null) 
            {
                return DamageInfoCover.ShootAction;
            }
            else 
            {
                return null;
            }
        }
    }
}
