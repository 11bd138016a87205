/*
 * Moves a soldier along a grid path cell by cell. Activate resolves a start cell, asks the grid
 * navigation for a path, calls GridUtils.MoveSoldier for the destination, removes the soldier as a
 * navigation obstacle and subscribes to grid changes. Each LateUpdate either interpolates a jump
 * or walks toward the current waypoint, and SetMoveDestination advances along the path. When the
 * path runs out, a final turn toward the team's facing plays before Finish. Finish adds the
 * soldier back as an obstacle and unsubscribes. A cover placed on the path finishes the action and
 * enqueues a replacement move to the same destination.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Our
{
    public class SoldierMoveAction : Action
    {
        /// <summary>
        /// The jump start position and facing; DoJump interpolates from these using JumpProgress.
        /// </summary>
        private Vector3 _JumpStartPosition;
        private Rotation _JumpStartRotation;
        /// <summary>
        /// Holds the previous frame's Jump value, so DoJump runs for one more frame after Jump is
        /// cleared.
        /// </summary>
        private bool _DoJump = false;
        /// <summary>
        /// Set once the path is exhausted. From then on DoMove only turns toward the team facing,
        /// and the action finishes when that turn fits in a frame.
        /// </summary>
        private bool _DoFinalRotation = false;
        /// <summary>
        /// Defaults to a no-op, so it can be invoked without a null check.
        /// </summary>
        protected System.Action<SoldierMoveAction> _PathNotFoundDelegate = (a) => { };

        private GridCell _StartCell;
        private GridCell _DestinationCell;

        /// <summary>
        /// The world-space waypoint being walked to, including the soldier's in-cell offset.
        /// </summary>
        private Vector3 _Destination;

        /// <summary>
        /// The cells before and after the current waypoint; CurrentCell picks between them.
        /// </summary>
        private GridCell _PrevCell;
        private GridCell _NextCell;

        // Pathfinding
        private GridNavigation.Path _Path = null;

        /// <summary>
        /// Degrees per second, overwritten by the body's rotation speed when the creator is a
        /// Soldier with a Body; RotateToTarget converts it to radians.
        /// </summary>
        private float _RotationSpeed = 360.0f;

        // Controller
        private Soldier _Soldier;

        /// <summary>
        /// start may be null, in which case Activate derives it. BlendWeight starts at 0, so
        /// nothing moves or turns until something raises it.
        /// </summary>
        protected SoldierMoveAction(MonoBehaviour creator, GridCell start, GridCell destination, System.Action<SoldierMoveAction> pathNotFound)
            : base(creator)
        {
            _StartCell = start;
            _DestinationCell = destination;

            if (pathNotFound != null)
                _PathNotFoundDelegate = pathNotFound;

            _Unique = true;
            BlendWeight = 0.0f;
            SpeedModificator = 1.0f;

            Soldier soldier = creator as Soldier;
            if ((soldier != null) && (soldier.Body != null))
                _RotationSpeed = soldier.Body.RotationSpeed;
        }

        /// <summary>
        /// Scales both the walking step and the turning weight; at 0 the soldier neither walks nor
        /// turns.
        /// </summary>
        public float BlendWeight { get; set; }
        /// <summary>
        /// The fraction (0..1) of the possible step actually taken this frame; it is eased to 0
        /// during the final turn.
        /// </summary>
        public float SpeedScale { get; set; }
        public float MudWalk { get; private set; }
        public float SpeedModificator { get; set; }
        public bool Jump { get; set; }
        public float JumpProgress { get; set; }
        public bool TriggerJump { get; set; }

        public GridCell DestinationCell { get { return _DestinationCell; } }

        /// <summary>
        /// Between two waypoints this returns whichever cell is nearer horizontally, with ties
        /// going to the next cell. With no previous cell it returns null off the grid and the next
        /// cell otherwise.
        /// </summary>
        public GridCell CurrentCell { get
            {
                if (_PrevCell != null)
                {
                    if (_NextCell != null)
                    {
                        Vector3 pos = Creator.transform.position;
                        float sqrDist0 = SqrDistanceOnPlane(pos, _PrevCell.GetWorldPos(), Vector3.up);
                        float sqrDist1 = SqrDistanceOnPlane(pos, _NextCell.GetWorldPos(), Vector3.up);

                        return (sqrDist0 < sqrDist1) ? _PrevCell : _NextCell;
                    }
                    return _PrevCell;
                }

                Vector3 position = Creator.transform.position;
                if (Grid.GetActiveGrid().IsOutOfBounds(position))
                    return null;
                return _NextCell;
            } }
        public GridNavigation.Path Path { get { return _Path; } }

        /// <summary>
        /// Leaves the start null, so Activate picks it from the running move action or the
        /// soldier's current cell, or requests a spawn path when the soldier is off the grid.
        /// </summary>
        public static SoldierMoveAction Create(Soldier instigator, GridCell destination, System.Action<SoldierMoveAction> pathNotFound)
        {
            return new SoldierMoveAction(instigator, null, destination, pathNotFound);
        }

        public static SoldierMoveAction Create(Soldier instigator, GridCell start, GridCell destination, System.Action<SoldierMoveAction> pathNotFound)
        {
            return new SoldierMoveAction(instigator, start, destination, pathNotFound);
        }

        public override void OnReceived(ActionCentral receiver)
        {
            base.OnReceived(receiver);
            _Soldier = Central.GetComponent<Soldier>();
        }

        /// <summary>
        /// Captures the previously active move action first; its CurrentCell becomes the start when
        /// this action has none.
        /// </summary>
        public override void Activate(object activator)
        {
            SoldierMoveAction activeAction = (SoldierMoveAction)Central.GetActiveAction<SoldierMoveAction>();
            base.Activate(activator);

            //if currently the unit has no active action we wanna make sure he spawns in the moveaction and is not being reset to a fallback nextt move cell. therefore we force the startcell to be the current cell as a workaround
            if (_StartCell == null)
            {
                // Off the grid there is no start cell, so a spawn path is requested. _StartCell
                // stays null, which skips the regular FindPath below.
                if (CombatSceneController.Get().ActiveGrid.IsOutOfBounds(_Soldier.transform.position))
                {
                    if(!Grid.GetActiveGrid().GridNavigation.FindSpawnPath(_Soldier, _DestinationCell, out _Path))
                    {
                        Finish(this);
                        _PathNotFoundDelegate(this);
                        return;
                    }
                } else
                {
                    _StartCell = (activeAction == null || activeAction.CurrentCell == null) ? _Soldier.CurrentGridCell : activeAction.CurrentCell;
                }
            }

            // Finish runs before the callback, so the callback sees an already finished action.
            if (_StartCell != null && !Grid.GetActiveGrid().GridNavigation.FindPath(_Soldier, _StartCell, _DestinationCell, out _Path))
            {
                Finish(this);
                _PathNotFoundDelegate(this);
                return;
            }

            _Soldier.AudioHandler.PlayLegalMovement();

            GridUtils.MoveSoldier(_Soldier, _DestinationCell);

            // Board workaround
            _PrevCell = _NextCell = _StartCell;
            SetMoveDestination();

            // The moving soldier stops blocking navigation until Stop restores it.
            Grid.GetActiveGrid().GridNavigation.RemoveObstacle(_Soldier);
            Grid.GetActiveGrid().GridNavigation.OnNavigationGridChanged += OnNavigationGridChanged;
        }   

        public override void Finish(object finisher)
        {
            base.Finish(finisher);

            Stop();
        }

        /// <summary>
        /// A jump takes over from walking; mud state is refreshed every frame the action is
        /// running.
        /// </summary>
        public override void LateUpdate()
        {
            if (!Finished)
            {
                if (Jump || _DoJump)
                    DoJump();
                else
                    DoMove();

                UpdateMoveType();
            }
        }

        /// <summary>
        /// Removes each point's component along the normal, which must be unit length, then
        /// measures the distance. With the normal up, (0,5,0) and (3,0,4) are 5 apart.
        /// </summary>
        public static float DistanceOnPlane(Vector3 a, Vector3 b, Vector3 normal)
        {
            Vector3 aPlane = a - Vector3.Dot(a, normal) * normal;
            Vector3 bPlane = b - Vector3.Dot(b, normal) * normal;

            return Vector3.Magnitude(aPlane - bPlane);
        }

        /// <summary>
        /// Squared form of DistanceOnPlane; it avoids the square root and is used only for
        /// comparisons.
        /// </summary>
        public static float SqrDistanceOnPlane(Vector3 a, Vector3 b, Vector3 normal)
        {
            Vector3 aPlane = a - Vector3.Dot(a, normal) * normal;
            Vector3 bPlane = b - Vector3.Dot(b, normal) * normal;

            return Vector3.SqrMagnitude(aPlane - bPlane);
        }

        /// <summary>
        /// Offset from 'from' to 'to' with the component along the normal removed.
        /// </summary>
        public static Vector3 DeltaOnPlane(Vector3 from, Vector3 to, Vector3 normal)
        {
            Vector3 delta = to - from;
            return delta - Vector3.Dot(delta, normal) * normal;
        }

        /// <summary>
        /// Friendly soldiers end facing yaw +π/2 and others −π/2. While the turn needs more than
        /// one frame, SpeedScale eases toward 0. While walking, DoMoveInternal hands back any time
        /// left over after reaching a waypoint, so several short segments can be covered in one
        /// frame until less than 0.0001 s remains.
        /// </summary>
        private void DoMove()
        {
            if (_DoFinalRotation)
            {
                Rotation targetRot = new Rotation();
                if (_Soldier.Team == Team.Friendly)
                    targetRot = new Rotation(0.0f, Mathf.PI / 2.0f, 0.0f);
                else
                    targetRot = new Rotation(0.0f, -Mathf.PI / 2.0f, 0.0f);

                float rotDuration = RotateToTarget(Creator.transform, targetRot);
                if (rotDuration > Time.deltaTime)
                    SpeedScale = Mathf.Lerp(SpeedScale, 0.0f, Time.deltaTime / rotDuration);
                else { SpeedScale = 0.0f; Finish(this); }
            }
            else
            {
                float remainingTime = Time.deltaTime;
                while (remainingTime > 0.0001f)
                    DoMoveInternal(ref remainingTime);
            }
        }

        /// <summary>
        /// The step d is BlendWeight × movement speed × time × slowdown. If the waypoint is farther
        /// than d, the soldier turns toward it, moves, and uses up the frame's time. Otherwise it
        /// snaps to the waypoint and keeps the unused fraction of time: with d = 2 and 0.5 left,
        /// 75% of deltaTime remains.
        /// </summary>
        private void DoMoveInternal(ref float deltaTime)
        {
            if (BlendWeight > 0.0f)
            {
                Transform trans = _Creator.transform;
                float deltaMove = BlendWeight * _Soldier.SoldierProperties._MovementSpeed * deltaTime;
                float d = deltaMove * _Soldier.GetSlowdownCoefficient();
                float dist0 = DistanceOnPlane(_Destination, trans.position, trans.up);

                if (d < dist0)
                {
                    SpeedScale = 0.0f;
                    Rotation targetRot = Rotation.FromDirYaw(_Destination - trans.position);
                    RotateToTarget(trans, targetRot);

                    float dist1 = DistanceOnPlane(_Destination, trans.position + d * trans.forward, trans.up);
                    if (dist1 < dist0)
                    {
                        // Progress relative to the unslowed step, so a soldier facing away gains
                        // little and barely moves until turned. Facing straight with slowdown 0.5
                        // and deltaMove 2: d = 1, SpeedScale = 0.5, and the soldier moves 1.
                        SpeedScale = Mathf.Clamp((dist0 - dist1) / deltaMove, 0.0f, 1.0f);
                        trans.position = trans.position + SpeedScale * deltaMove * trans.forward;
                    }
                    deltaTime = 0.0f;
                }
                else
                {
                    trans.position = _Destination;
                    // With no further waypoint, SetMoveDestination has either started the final
                    // turn or finished, so the remaining time is dropped.
                    if (SetMoveDestination())
                        deltaTime *= 1.0f - dist0 / d;
                    else
                        deltaTime = 0.0f;
                }
            }
            else
                deltaTime = 0.0f;
        }

        /// <summary>
        /// Position is a straight lerp from the jump start to the destination by JumpProgress. The
        /// yaw reaches its target at half progress because the factor is 2×progress, capped at 1.
        /// Turning is skipped within about 0.03 units horizontally, where the direction would be
        /// unreliable.
        /// </summary>
        private void DoJump()
        {
            Transform trans = Creator.transform;

            Vector3 deltaMove = _Destination - trans.position;
            deltaMove.y = 0.0f;
            if (deltaMove.sqrMagnitude > 0.001f)
            {
                Rotation targetRot = Rotation.FromDirYaw(deltaMove);
                trans.rotation = _JumpStartRotation.LerpTo(targetRot, Mathf.Min(2.0f * JumpProgress, 1.0f)).ToQuaternion();
            }

            trans.position = Vector3.Lerp(_JumpStartPosition, _Destination, JumpProgress);
            _DoJump = Jump;
        }

        /// <summary>
        /// Returns true when a new waypoint is set. At the end of the path, the first call starts
        /// the final turn and the next call finishes the action. Off the grid the waypoint is the
        /// path start. A jump marker makes the following point the destination and records the jump
        /// start.
        /// </summary>
        private bool SetMoveDestination()
        {
            // Truncate path
            if (Path.EndOfPath())
            {
                if (_DoFinalRotation)
                    Finish(this);
                else
                    _DoFinalRotation = true;

                return false;
            }

            bool jump = false;

            // find destination - UGLY
            if (Grid.GetActiveGrid().IsOutOfBounds(Creator.transform.position))
            {
                _Destination = Path.GetPathStart();
            }
            else if (Path.GetNextDestination(ref _Destination, out jump))
            {
                if (jump)
                {
                    // now set destination to the cell after that
                    Path.GetNextDestination(ref _Destination, out jump);

                    Jump = true;
                    JumpProgress = 0.0f;
                    TriggerJump = true;
                    _JumpStartPosition = Creator.transform.position;
                    _JumpStartRotation = Rotation.FromDirYaw(Creator.transform.forward);
                }
            }
            else
            {
                Finish(this);
                return false;
            }

            _PrevCell = _NextCell;
            // Move destination indexing
            _NextCell = Grid.GetActiveGrid().GetClosestCell(_Destination);
            // The offset is added after GetClosestCell, so the cell lookup uses the raw path
            // point.
            _Destination += GetCellOffset(_NextCell);
            return true;
        }

        private Vector3 GetCellOffset(GridCell cell)
        {
            return GridUtils.GetSoldiersGridCellPositionOffset(_Soldier, cell);
        }

        /// <summary>
        /// Undoes the obstacle removal and subscription from Activate. On a path failure there is
        /// no subscription yet, and removing an absent handler does nothing.
        /// </summary>
        private void Stop()
        {
            Grid.GetActiveGrid().GridNavigation.OnNavigationGridChanged -= OnNavigationGridChanged;
            Grid.GetActiveGrid().GridNavigation.AddObstacle(_Creator);
        }

        /// <summary>
        /// Reacts only to cover objects whose cells lie on this path. It frees the destination
        /// occupancy and enqueues a new move to the same destination. The new move starts from the
        /// jump target's nearest cell while jumping, otherwise from CurrentCell. Off the grid it
        /// gets no start and resolves one itself.
        /// </summary>
        private void OnNavigationGridChanged(GameObject gameObject, List<GridNavigation.GridPoint> obstacleCoordinates)
        {
            if (gameObject.GetComponent<Cover>() == null)
                return;

            if (Finished)
                return;

            if (!Path.AreCoordiantesOnPath(obstacleCoordinates))
                return;

            Finish(this);
            _DestinationCell.RemoveOccupier(_Soldier);

            if (CurrentCell == null)
            {
                _Soldier.Body.Brain.EnqueueAction(Create(_Soldier, _DestinationCell, _PathNotFoundDelegate));
            }
            else
            {
                GridCell cell = Jump ? CombatSceneController.Get().ActiveGrid.GetClosestCell(_Destination) : CurrentCell;
                if (cell != null)
                    _Soldier.Body.Brain.EnqueueAction(Create(_Soldier, cell, _DestinationCell, _PathNotFoundDelegate));
            }
        }

        /// <summary>
        /// Returns the seconds the remaining yaw turn would take. It turns fully if that fits in
        /// this frame, otherwise by deltaTime/duration, scaled by BlendWeight. Example: 90° at
        /// 360°/s takes 0.25 s, so with deltaTime 0.05 and BlendWeight 1 the weight is 0.2.
        /// </summary>
        float RotateToTarget(Transform transform, Rotation targetRot)
        {
            Rotation trans = Rotation.FromDirYaw(transform.forward);

            float rotDuration = Mathf.Abs(Rotation.NormaliseAngle(targetRot.Yaw - trans.Yaw)) / (_RotationSpeed * Mathf.Deg2Rad);
            float weight = BlendWeight * (Time.deltaTime > rotDuration ? 1.0f : Time.deltaTime / rotDuration);

            transform.rotation = trans.LerpTo(targetRot, weight).ToQuaternion();

            return rotDuration;
        }

        /// <summary>
        /// Horizontal distance to the cell's offset position divided by half the smaller cell side,
        /// so 1.0 is the inscribed radius. With 2-unit cells, 1.5 units away gives 1.5.
        /// </summary>
        private float GetRelativeDistanceToGridCellCenter(GridCell cell)
        {
            Grid grid = Grid.GetActiveGrid();
            Vector3 pos0 = _Creator.transform.position;
            Vector3 pos1 = cell.GetWorldPos() + GetCellOffset(cell);
            float x = pos0.x - pos1.x;
            float z = pos0.z - pos1.z;
            return Mathf.Sqrt(x * x + z * z) / (0.5f * Mathf.Min(grid.CellInfo.CellWorldSizeX, grid.CellInfo.CellWorldSizeZ));
        }

        /// <summary>
        /// Mud applies within 1.4 of a mud cell but is cleared only within 1.0 of a mud-free cell,
        /// so its effect lasts until the soldier is well inside the next cell. Mud trap speed is
        /// floored at 0.05.
        /// </summary>
        private void UpdateMoveType()
        {
            if (_NextCell != null)
            {
                float dist0 = GetRelativeDistanceToGridCellCenter(_NextCell);

                TrapMud mud = _NextCell.TrapLayer.GetActiveOccupier() as TrapMud;
                if (mud != null)
                {
                    if (dist0 < 1.4f)
                    {
                        _Soldier.MudWalk = 1.0f;
                        _Soldier.TrapSpeedModificator = Mathf.Max(mud.TrapMudProperties._SpeedModificator, 0.05f);
                    }
                }
                else if (dist0 < 1.0f)
                {
                    _Soldier.MudWalk = 0.0f;
                    _Soldier.TrapSpeedModificator = 1.0f;
                }
                MudWalk = _Soldier.MudWalk;
            }
        }
    }
}
