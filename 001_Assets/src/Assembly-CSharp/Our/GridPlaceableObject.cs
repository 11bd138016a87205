using UnityEngine;

namespace Our
{
	// base class for things which can be placed in a grid, eg soldiers, traps, obstacles, cover etc.
	public abstract class GridPlaceableObject : MonoBehaviour
	{
		private Transform 		_VisualRoot;

		public Transform 		VisualRoot { get{ return _VisualRoot; } }

		protected virtual void Awake()
		{
			// Looked up again in Start so a VisualRoot child added after Awake is still found.
			_VisualRoot = FindVisualRoot();
		}

		protected virtual void Start()
		{
			_VisualRoot = FindVisualRoot();
		}

		protected virtual Transform FindVisualRoot() 
		{ 
			VisualRoot visualRoot = GetComponentInChildren<VisualRoot>();
			if (visualRoot != null)
				return visualRoot.transform; 
			// Falls back to this object's own transform, so VisualRoot is not null once Awake has
			// run.
			return this.transform;
		}

		public virtual void OnAddedToGridCell()
		{}

		public virtual void OnRemovedFromGridCell()
		{}

		// generic public function for placing on grid
		public virtual void SnapToGrid(Grid grid)
		{
			// Only x and z snap to the cell; height is kept. At (3.4,2,7.8) near a cell at (3,0,8)
			// it ends at (3,2,8).
			Vector3 snappedPos = grid.GetClosestCell(transform.position).GetWorldPos(grid.transform.position);
			snappedPos.y = transform.position.y;
            transform.position = snappedPos;
		}

		// implemented by derived classes
		public abstract bool	CheckPlacement(GridCell cell);

		public abstract bool	IsGridCollision(); // should this object block other objects from being placed on it?
		public abstract bool	IsGridObstacle(); // should this object blcok the travel path of a soldier

		public abstract int 	GetGridSizeX();
		public abstract int 	GetGridSizeY();
	}
}
