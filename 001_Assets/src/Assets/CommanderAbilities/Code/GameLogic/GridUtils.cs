/*
 * Static helpers that connect soldiers and cover to the combat scene's active grid. They check
 * placements, optionally paint the result, record or clear grid occupancy, and fire the scene's
 * grid events. They also clamp positions to the grid bounds and measure cell distances. Every call
 * reads the grid again through CombatSceneController, so a scene controller with an active grid
 * must exist first. Placement is kept apart from events: PlaceSoldier, RemoveSoldier, PlaceCover
 * and RemoveCover fire an event, while MoveSoldier fires only a "will move" event before it
 * changes occupancy.
 */
using UnityEngine;

namespace Our
{
	public class GridUtils
	{
		/// <summary>
		/// Resolved again on every access, so the helpers follow whichever grid the scene
		/// controller currently holds.
		/// </summary>
		public static Grid ActiveGrid
		{
			get
			{
				return CombatSceneController.Get().ActiveGrid;
			}
		}

		public static bool CheckPlacement( GridPlaceableObject gridObject, Vector3 cellWorldPosition, bool visualize )
		{
			// The footprint comes from the object itself, so multi-cell objects are checked over
			// their whole width and height.
			bool result = ActiveGrid.CheckPlacement( gridObject, cellWorldPosition, gridObject.GetGridSizeX(), gridObject.GetGridSizeY() );
			
			if ( visualize )
			{
				ActiveGrid.VisualizePlacement( cellWorldPosition, gridObject.GetGridSizeX(), gridObject.GetGridSizeY(), result );
			}

			return result;
		}
		public static bool CheckSoldierPlacement( Soldier soldier, Vector3 cellWorldPosition, bool visualize )
		{
			bool result = ActiveGrid.CheckPlacement( soldier, cellWorldPosition, 1, 1 );

			if ( visualize )
			{
				ActiveGrid.VisualizePlacement( cellWorldPosition, 1, 1, result );
			}

			return result;
		}
        public static bool CheckSoldierSpawnPlacement(Soldier soldier, GridCell cell, bool visualize)
        {
            // The plain cell check runs first without painting, so the painted result below also
            // covers the spawn-path test.
            bool result = CheckSoldierPlacement(soldier, cell.GetWorldPos(), false);

            // Outside the tutorial scene, a free cell is still rejected when no spawn path to it
            // can be found.
            if (result && TutorialCombatSceneController.Get() == null)
            {
                GridNavigation.Path outPath;
                if (!ActiveGrid.GridNavigation.FindSpawnPath(soldier, cell, out outPath))
                {
                    result = false;
                }
            }

            if (visualize)
            {
                ActiveGrid.VisualizePlacement(cell, 1, 1, result);
            }
            return result;
        }
        public static bool CheckSoldierPlacement( Soldier soldier, bool visualize )
		{
			// The soldier's current position is snapped to its nearest cell, and that cell's
			// position is checked.
			Vector3 worldPosition = ActiveGrid.GetClosestCell( soldier.transform.position ).GetWorldPos();

			bool result = ActiveGrid.CheckPlacement( soldier, worldPosition, 1, 1 );

			if ( visualize )
			{
				ActiveGrid.VisualizePlacement( worldPosition, 1, 1, result );
			}

			return result;
		}
		public static void SnapToCell( Soldier soldier, GridCell cell )
		{
			if ( soldier == null || cell == null )
			{
				return;
			}

			Vector3 cellPos = cell.GetWorldPos();
			// The visual position gets an offset, but occupancy below is recorded at the plain
			// cell position.
			Vector3 offset = GetSoldiersGridCellPositionOffset( soldier, cell );

			soldier.transform.position = cellPos + offset;

			// Friendly soldiers face world +X and every other team faces -X.
			if ( soldier.Team == Team.Friendly )
			{
				soldier.transform.rotation = Quaternion.LookRotation( Vector3.right );
			}
			else
			{
				soldier.transform.rotation = Quaternion.LookRotation( Vector3.left );
			}

			// Goes through PlaceSoldier, so LockedGridCell is set and GridOnSoldierAdded fires.
			PlaceSoldier( soldier, cellPos );
		}
		
		/// <summary>
		/// Returns Vector3.zero when either argument is null.
		/// </summary>
		public static Vector3 GetSoldiersGridCellPositionOffset( Soldier soldier, GridCell cell )
		{
			Vector3 offset = Vector3.zero;
			if ( soldier != null && cell != null )
			{
				Grid grid = CombatSceneController.Get().ActiveGrid;
				CoverPoint coverPoint = cell.CoverPointLayer.GetActiveOccupier( soldier.Team );
				// With a cover point held for the soldier's team, the X part of the offset runs
				// along that cover point's rotated right axis. Otherwise it runs along world X.
				// For an offset of (0.3, 0.2) with no cover, the result is (0.3, 0, -0.2).
				if ( coverPoint != null )
				{
					Vector3 normal = (coverPoint.transform.rotation * Vector3.right);
					offset = new Vector3( 0f, 0f, -grid.SoldiersOnCellPositionOffset.y) + normal*grid.SoldiersOnCellPositionOffset.x;
				}
				else
				{
					offset = new Vector3( grid.SoldiersOnCellPositionOffset.x, 0f, -grid.SoldiersOnCellPositionOffset.y);
				}
			}

			return offset;
		}

		public static void PlaceSoldier( Soldier soldier, Vector3 worldPosition )
		{
			PlaceSoldierInternal( soldier, worldPosition );
			// The event fires only after occupancy and LockedGridCell are updated, so listeners
			// see the new state.
			CombatSceneDelegates.Get().GridOnSoldierAdded.Invoke( soldier );
		}

		private static void PlaceSoldierInternal( Soldier soldier, Vector3 worldPosition )
		{
			CombatSceneController sceneController = CombatSceneController.Get();

			sceneController.ActiveGrid.AddOccupier( soldier, worldPosition, 1, 1 );
			
			// LockedGridCell is what RemoveSoldierInternal later uses to find the occupied cell.
			soldier.LockedGridCell = sceneController.ActiveGrid.GetClosestCell( worldPosition );
		}

		public static void RemoveSoldier( Soldier soldier )
		{
			// The removed event fires only when the soldier had a locked cell to remove from.
			if ( RemoveSoldierInternal( soldier ) )
			{
				CombatSceneDelegates.Get().GridOnSoldierRemoved.Invoke( soldier );
			}
		}
		
		private static bool RemoveSoldierInternal( Soldier soldier )
		{
			if ( soldier.LockedGridCell != null )
			{
				CombatSceneController sceneController = CombatSceneController.Get();
				sceneController.ActiveGrid.RemoveOccupier( soldier, soldier.LockedGridCell.GetWorldPos(), 1, 1 );
				return true;
			}
			return false;
		}

		public static void MoveSoldier( Soldier soldier, Vector3 worldPosition )
		{
			// Listeners are told before occupancy changes. No removed or added event fires for a
			// move.
			CombatSceneDelegates.Get().GridOnSoldierWillMove.Invoke( soldier );
			RemoveSoldierInternal( soldier );
			PlaceSoldierInternal( soldier, worldPosition );
		}

		public static void MoveSoldier( Soldier soldier, GridCell destination )
		{
			CombatSceneDelegates.Get().GridOnSoldierWillMove.Invoke( soldier );
			RemoveSoldierInternal( soldier );
			PlaceSoldierInternal( soldier, destination.GetWorldPos() );
		}

		public static bool CheckCoverPlacement( Cover cover, Vector3 worldPosition, bool visualize )
		{
			CombatSceneController sceneController = CombatSceneController.Get();
			bool result = true;

			// check if this area can accept cover
			result &= sceneController.ActiveGrid.CheckPlacement( cover, worldPosition, cover.GridSizeX, cover.GridSizeY );
			
			// The loop stops at the first cover point that fails. Each point is checked as 1x1 at
			// its own transform position.
			for( int i = 0; i < cover.CoverPoints.Length && result; ++i)
			{
				CoverPoint point = cover.CoverPoints[i];
				result &= sceneController.ActiveGrid.CheckPlacement( point, point.transform.position, 1, 1);
			}

			if ( visualize )
			{
				// The footprint and all cover points are painted with the one combined result, so
				// a single blocked point shows the whole cover as invalid.
				sceneController.ActiveGrid.VisualizePlacement( worldPosition, cover.GridSizeX, cover.GridSizeY, result );
				foreach ( CoverPoint point in cover.CoverPoints )
				{
					sceneController.ActiveGrid.VisualizePlacement( point.transform.position, 1, 1, result );
				}
			}

			return result;
		}

		public static void PlaceCover( Cover cover, Vector3 worldPosition )
		{
			CombatSceneController sceneController = CombatSceneController.Get();
			
			// Each cover point gets its nearest cell as CurrentCell and is added as an occupier
			// before the cover's own footprint.
			foreach ( CoverPoint point in cover.CoverPoints )
			{
				GridCell cell = sceneController.ActiveGrid.GetClosestCell( point.transform.position );
				point.CurrentCell = cell; 
				sceneController.ActiveGrid.AddOccupier( point, point.transform.position, 1, 1 );
			}
			sceneController.ActiveGrid.AddOccupier( cover, worldPosition, cover.GridSizeX, cover.GridSizeY );

			CombatSceneDelegates.Get().GridOnCoverAdded.Invoke( cover );
		}

		public static void RemoveCover( Cover cover )
		{
			CombatSceneController sceneController = CombatSceneController.Get();

			// The footprint is removed at the cover's current transform position, not at the
			// position passed to PlaceCover.
			sceneController.ActiveGrid.RemoveOccupier( cover, cover.transform.position, cover.GridSizeX, cover.GridSizeY );

			foreach ( CoverPoint point in cover.CoverPoints )
			{
				sceneController.ActiveGrid.RemoveOccupier( point, point.transform.position, 1, 1 );
			}

			CombatSceneDelegates.Get().GridOnCoverRemoved.Invoke( cover );
		}

		public static Vector3 ClampWorldPositionToGridBounds( Vector3 worldPosition )
		{
			CombatSceneController sceneController = CombatSceneController.Get();
			Bounds gridWorldBounds = sceneController.ActiveGrid.GetWorldSpaceBounds();

			Vector3 result = worldPosition;
			// Only X and Z are clamped; Y is passed through unchanged.
			result.x = Mathf.Clamp( result.x, gridWorldBounds.min.x, gridWorldBounds.max.x );
			result.z = Mathf.Clamp( result.z, gridWorldBounds.min.z, gridWorldBounds.max.z );
			return result;
		}

		public static Bounds ClampBoundsToGridGUIBounds( Bounds bounds )
		{
			CombatSceneController sceneController = CombatSceneController.Get();
			Bounds gridWorldBounds = sceneController.ActiveGrid.GetWorldSpaceBounds();

			Vector3 center = bounds.center;

			// The center is inset by the extents so the whole box stays inside the grid. For a
			// grid spanning X 0..10 with extents.x 2, the center is clamped to 2..8.
			center.x = Mathf.Clamp( center.x, gridWorldBounds.min.x + bounds.extents.x, gridWorldBounds.max.x - bounds.extents.x );
			center.z = Mathf.Clamp( center.z, gridWorldBounds.min.z + bounds.extents.z, gridWorldBounds.max.z - bounds.extents.z );
			bounds.center = center;

			return bounds;
		}

		public static int GetGridDistance( GridCell cell1, GridCell cell2 )
		{
			int distanceX = Mathf.Abs( cell2.CellIndexX - cell1.CellIndexX );
			int distanceY = Mathf.Abs( cell2.CellIndexY - cell1.CellIndexY );
			// Chebyshev distance, so diagonal steps count as one. Cells (1,2) and (4,3) give
			// max(3,1) = 3.
			return Mathf.Max( distanceX, distanceY );
		}

		public static void GetGridDistance( GridCell cell1, GridCell cell2, out int distanceX, out int distanceY )
		{
			distanceX = Mathf.Abs( cell2.CellIndexX - cell1.CellIndexX );
			distanceY = Mathf.Abs( cell2.CellIndexY - cell1.CellIndexY );
		}

		public static Vector3 GetOnGridWorldPosition( Vector3 worldPosition, int gridSizeX, int gridSizeY )
		{
			Grid activeGrid = CombatSceneController.Get().ActiveGrid;

			if ( activeGrid != null )
			{
				GridCell cell = activeGrid.GetClosestCell( worldPosition );
				if ( cell != null )
				{
					int gridStartX;
					int gridEndX;
					activeGrid.GetGridBoundsX( cell, gridSizeX, out gridStartX, out gridEndX );

					int gridStartY;
					int gridEndY;
					activeGrid.GetGridBoundsY( cell, gridSizeY, out gridStartY, out gridEndY );

					// The end bounds are used exclusively here. The result is the midpoint between
					// the first and last cell of the footprint, which centers even-sized
					// footprints between cells.
					return Vector3.Lerp( activeGrid.GetCellWorldPos( gridStartX, gridStartY ), activeGrid.GetCellWorldPos( gridEndX - 1, gridEndY - 1 ), 0.5f );
				}
			}

			// Falls back to the unchanged input when there is no grid or no nearest cell.
			return worldPosition;
		}

		public static Vector3 CalculateCenter( System.Collections.Generic.List<GridCell> cells )
		{
			Vector3 center = Vector3.zero;
			cells.ForEach( c => {center += c.GetWorldPos();} );
			// An empty list divides zero by zero, giving NaN components.
			center /= cells.Count;
			return center;
		}

	}
}
