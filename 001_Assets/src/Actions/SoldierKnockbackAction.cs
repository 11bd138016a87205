/*
 * Pushes a soldier backward one grid cell at a time, moving it along the plane at a decelerating
 * speed in each late update. Activation finishes any active move actions and then claims the first
 * destination. The action finishes at once if no cell can be claimed. Each claimed cell takes over
 * the soldier's occupancy and LockedGridCell before the visual movement reaches it. _NumberOfCells
 * counts down the cells still to take.
 */
using Quanolix.Utility;
using UnityEngine;

namespace Our
{
	public class SoldierKnockbackAction : Action
	{
		// data
		protected int		_NumberOfCells;
		protected float		_Speed;
		protected float		_Deceleration;
		protected Vector3	_Destination;

		// functions
		protected SoldierKnockbackAction(MonoBehaviour creator)
			: base(creator)
		{
			_Unique			= true;
			_AutoActivate	= true;
		}

		public static SoldierKnockbackAction Create(Soldier instigator, int numberOfCells)
		{
			SoldierKnockbackAction action	= new SoldierKnockbackAction(instigator);
			action._NumberOfCells			= numberOfCells;
			// Starts at 10 units per second and loses 2 per second in LateUpdate, with a floor of
			// 1.
			action._Speed					= 10f;
			action._Deceleration			= 2f;

			return action;
		}

		public override void Activate(object activator)
		{
			base.Activate(activator);

			// finish active move actions
			_Central.FinishActiveActions<SoldierMoveAction>(this);

			if (!GetDestination(out _Destination))
			{
				Finish(this);
			}
		}

		public override void Finish(object finisher)
		{
			base.Finish(finisher);
		}
		
		public override void LateUpdate()
		{
			if (!Finished)
			{
				float movementDistance	= _Speed * Time.deltaTime;
				// The distance is taken before the slowdown, so a frame moves at the old speed:
				// speed 10 and deltaTime 0.1 move 1.0 and leave speed at 9.8.
				_Speed					= Mathf.Max(_Speed - _Deceleration * Time.deltaTime, 1f);

				// Leftover distance carries into the next claimed cell, so one fast frame can
				// cross several cells; the small threshold ends the loop on float remainders.
				while (movementDistance > 0.001f)
				{
					Vector3 destDelta	= SoldierMoveAction.DeltaOnPlane(Creator.transform.position, _Destination, Vector3.up);
					float remainingDist	= destDelta.magnitude;

					// simple move
					if (movementDistance < remainingDist)
					{
						Creator.transform.position	= Creator.transform.position + (movementDistance / remainingDist * destDelta);
						movementDistance			= 0f;
					}
					// reached destination
					else
					{
						Creator.transform.position	= Creator.transform.position + (destDelta);

						// On arrival the next cell is claimed at once. If none is available, the
						// action finishes and the loop is ended through the zeroed distance.
						if (!GetDestination(out _Destination))
						{
							Finish(this);
							movementDistance = 0f;
						}
						else
						{
							movementDistance -= remainingDist;
						}
					}
				}
			}
		}

		protected bool GetDestination(out Vector3 destination)
		{
			if (_NumberOfCells > 0)
			{
				//try going back ....
				Grid grid		= CombatSceneController.Get().ActiveGrid;
				GridCell start	= grid.GetClosestCell(Creator.transform.position);
				// Backward means the cell whose X index is one lower; only that cell is tried, and
				// only when it is empty.
				GridCell cell	= grid.GetCell(start.CellIndexX - 1, start.CellIndexY);

				// if there is a cell ...
				if (cell != null && cell.IsEmpty())
				{
					start.RemoveOccupier(Creator);
					cell.AddOccupier(Creator);

					// Create takes a Soldier as creator, so for actions built through it this cast
					// yields the soldier.
					Soldier soldier = Creator as Soldier;
					soldier.LockedGridCell = cell;

					destination = cell.GetWorldPos() + GridUtils.GetSoldiersGridCellPositionOffset(soldier, cell);
					_NumberOfCells--;
					return true;
				}
			}

			destination = Vector3.zero;
			return false;
		}
	}
}
