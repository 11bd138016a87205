/*
 * An objective that succeeds when a soldier of its team walks into its trigger box. That soldier
 * is recorded as the instigator, so the reward goes to them. Until then the objective keeps its XZ
 * position snapped to the nearest cell of the active grid, and on completion it hides every
 * renderer under it.
 */
using System.Collections;
using UnityEngine;

namespace Our
{
	// pick up item to succeed
	[RequireComponent(typeof (BoxCollider))]
	public class PickupObjective : Objective
	{
		private BoxCollider _BoxCollider;
		private bool _PickedUp = false;

		private void Awake()
		{
			_BoxCollider = GetComponent<BoxCollider>();
		}

		protected override void UpdateInternal()
		{
			// Runs only until completion, because the base Update stops calling UpdateInternal
			// after that.
			SnapToGrid();
		}

		public override bool Succeeded()
		{
			return _PickedUp;
		}

		public override bool Failed()
		{
			return false;
		}

		protected override IEnumerator HandleCompleted()
		{
			foreach( Renderer r in GetComponentsInChildren<Renderer>() )
				r.enabled = false;
			yield return null;
		}

		private void OnTriggerEnter( Collider collider )
		{
			Soldier soldier = collider.GetComponent<Soldier>();
			if( soldier != null )
			{
				if( soldier.Team == _ForTeam )
				{
					Instigator = soldier.gameObject;

					// Disabled so that no later soldier can replace the recorded instigator.
					_BoxCollider.enabled = false;

					_PickedUp = true;
				}
			}
		}

		private void SnapToGrid()
		{
			Grid grid = CombatSceneController.Get().ActiveGrid;

			GridCell closestCell = grid.GetClosestCell( transform.position );
			Vector3 pos = closestCell.GetWorldPos();

			// Height is kept; only x and z move to the cell's world position.
			transform.position = new Vector3( pos.x, transform.position.y, pos.z );
		}
	}
}
