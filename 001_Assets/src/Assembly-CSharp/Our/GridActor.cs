/*
 * Marks grid cells as unusable for as long as this component is enabled. OnEnable disables the
 * active grid's cells under the actor's position over GridSizeX by GridSizeY, and OnDisable
 * re-enables them for this instigator. The active grid is read from CombatSceneController on each
 * call, so the controller and its grid must exist at both moments. The actor blocks placement but
 * not soldier paths.
 */
using UnityEngine;

namespace Our
{
	public class GridActor : GridPlaceableObject
	{
	    public int GridSizeX = 1;
	    public int GridSizeY = 1;

		void OnEnable()
		{
			DisableCells(); 
		}

		void OnDisable()
		{
			EnableCells(); 
		}

		// disable cells on this object
		protected void DisableCells()
		{
			GetActiveGrid().DisableCells(this, transform.position, GridSizeX, GridSizeY);
		}

		// enable cells on this object
		protected void EnableCells ()
		{
			// Only the instigator is passed, unlike DisableCells, which also passes the position
			// and footprint.
			GetActiveGrid().EnableCells(this);
		}

		protected Grid GetActiveGrid()
		{
			return CombatSceneController.Get().ActiveGrid;
		}

		void OnDrawGizmosSelected()
		{
			Gizmos.color = new Color(0, 0, 0, 0.25f);
			// The gizmo footprint follows the transform's scale, not GridSizeX and GridSizeY.
			Vector3 size = new Vector3 (transform.localScale.x, 0.1f, transform.localScale.z);
			Gizmos.DrawCube (transform.position, size);
		}

		// implementing GridPlaceableObject
		public override bool	CheckPlacement(GridCell cell)
		{
			// Uses the generic test: the cell must not be disabled and must hold no soldier,
			// cover, cover point, turret or generator.
			return GridCell.DefaultCheckPlacement(cell);
		}

		public override bool	IsGridObstacle()
		{
			return false;	
		}

		public override bool	IsGridCollision()
		{
			return true;	
		}

		public override int 	GetGridSizeX()
		{
			return GridSizeX;
		}

		public override int 	GetGridSizeY()
		{
			return GridSizeY;
		}
	}
}
