/*
 * Moves a target along a ballistic arc to a cell chosen by a supplied delegate. Flight needs both
 * activation and a call to StartMovement, in either order; whichever comes second computes the
 * path. The soldier's grid cell is moved to the destination before flight, and Update then
 * animates the transform frame by frame. On arrival the transform snaps to the destination, the
 * action finishes and the ground-hit callback runs. Create also cancels a soldier target's ability
 * targeting and records where its active move was heading.
 */
using System;
using UnityEngine;

namespace Our
{
    public class FlyingAction : Action
    {
        public ISpecialAbilityTarget Target { get; private set; }
        /// <summary>
        /// Set only when a soldier target had an active move at creation; otherwise it stays null.
        /// </summary>
        public GridCell MoveDestinationCell { get; private set; }

        public delegate void OnGroundHitDelegate(FlyingAction action);
        /// <summary>
        /// Invoked after Finish on arrival; it is not invoked when no destination cell is found.
        /// </summary>
        public OnGroundHitDelegate _OnGroundHit;

        public delegate GridCell FindDestinationCellDelegate(Vector3 instigatorPosition, Vector3 targetPosition);

        private const string TAG = "FlyingAction: ";

        /// <summary>
        /// Receives the creator's and the target's positions and returns the landing cell, or null
        /// to cancel the flight.
        /// </summary>
        private FindDestinationCellDelegate _FindDestinationCell;
        private Vector3 _DestinationPosition;
        private ThrowConfiguration _FlyingConfiguration;
        private Vector3 _Velocity;
        private Vector3 _Gravity;
        private Vector3 _CurrentPosition;
        private float _RemainingTime;
        private bool _CanFly;

        public FlyingAction(MonoBehaviour creator) : base(creator)
        {

        }

        public static FlyingAction Create(MonoBehaviour creator, ISpecialAbilityTarget target, FindDestinationCellDelegate findDestinationCell, ThrowConfiguration flyingConfiguration)
        {
            FlyingAction action = new FlyingAction(creator);
            action.Target = target;
            action._FindDestinationCell = findDestinationCell;
            action._FlyingConfiguration = flyingConfiguration;
            action.MoveDestinationCell = null;

            Soldier soldier = target as Soldier;
            if(soldier != null) 
            {
                soldier.SpecialAbility.CancelTargetSelection();
                SoldierMoveAction moveAction = soldier.Body.Brain.MoveAction;
                if(moveAction != null && moveAction.Active) 
                {
                    action.MoveDestinationCell = moveAction.DestinationCell;
                }
            }

            return action;
        }

        public override void Activate(object activator)
        {
            // A second activation logs an error and returns before base.Activate, so path
            // computation runs at most once through this route.
            if(Active)
            {
                Debug.LogError(TAG + "Reactivating flying action!");
                return;
            }

            base.Activate(activator);
            if(_CanFly)
            {
                CalculateMovement();
            }
        }

        public void StartMovement()
        {
            if(_CanFly)
            {
                Debug.LogError(TAG + "Restarting flying action movement!");
                return;
            }

            // Sets the flag first, so a later Activate computes the path itself if the action is
            // not yet active.
            _CanFly = true;
            if(Active)
            {
                CalculateMovement();
            }
        }

        public override void Update()
        {
            base.Update();

            if(_CanFly)
            {
                // Constant-acceleration step: p += v·dt + ½·g·dt², then v += g·dt. For example,
                // with v = (0,5,0), g = (0,−10,0) and dt = 0.1, the target rises 0.45 and v
                // becomes (0,4,0).
                _CurrentPosition += (_Velocity * Time.deltaTime) + ((0.5f * _Gravity * Time.deltaTime) * Time.deltaTime); 
                _Velocity += _Gravity * Time.deltaTime;
                Target.transform.position = _CurrentPosition;

                _RemainingTime -= Time.deltaTime;
                if(_RemainingTime <= 0.0f)
                {
                    // Snapping removes whatever overshoot the last frame's step produced.
                    Target.transform.position = _DestinationPosition;
                    Finish(this);

                    if (_OnGroundHit != null)
                        _OnGroundHit (this);
                }
            }
        }

        private void CalculateMovement()
        {
            GridCell destinationGridCell = _FindDestinationCell(Creator.transform.position, Target.transform.position);
            // With no landing cell, the target is placed in its closest cell and the action
            // finishes without flying.
            if(destinationGridCell == null)
            {
                MoveTargetToCellInGrid(Target.FindClosestCell());
                _DestinationPosition = Target.transform.position;
                Finish(this);
                return;
            }

            // The grid occupancy changes here, before any visible movement, so the grid already
            // shows the target at its landing cell during flight.
            MoveTargetToCellInGrid(destinationGridCell);
            _DestinationPosition = destinationGridCell.GetWorldPos();

            Vector3 currentPosition = Target.transform.position;
            _CurrentPosition = currentPosition;
            // Also outputs the flight time that Update counts down.
            _Velocity = _FlyingConfiguration.CalculateThrowVelocity(out _RemainingTime, currentPosition, _DestinationPosition);
            _Gravity = _FlyingConfiguration.CalcGravityVector();
        }

        private void MoveTargetToCellInGrid(GridCell cell)
        {
            var soldier = Target as Soldier;
            if(soldier != null)
            {
                GridUtils.MoveSoldier(soldier, cell);
                return;
            }
            // Targets that are not soldiers are only reported in the log; they are neither moved
            // in the grid nor otherwise handled.
            Debug.LogError(TAG + "Moving {0} is not implemented here!".Format_(Target));
        }
    }
}
