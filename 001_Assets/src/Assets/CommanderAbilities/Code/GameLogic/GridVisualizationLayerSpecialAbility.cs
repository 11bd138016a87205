/*
 * Outlines the border of a rectangular range around the cell nearest a given origin. A range r
 * becomes a span of 2r+1 cells, which the grid turns into start and end indices with the end
 * exclusive. Only the four edges get sprites, and earlier outlines stay until
 * StopGridRangeVisualization clears them.
 */
using UnityEngine;

namespace Our
{
	public class GridVisualizationLayerSpecialAbility : GridVisualizationLayerBase
	{
		private const string TAG = "GridVisualizationLayerSpecialAbility: ";
				
		[SerializeField]
		protected Color _AbilityColor = Color.white;

		protected Vector3 _LastOrigin;
		protected int _LastGridRangeX = 0;
		protected int _LastGridRangeY = 0;

		protected override string GetVisualizationLayerName()
		{
			return "SpecialAbilityVisualization";
		}

		public void VisualizeSpecialAbilityRange( Vector3 origin, int gridRangeX, int gridRangeY, Sprite icon )
		{
			GridCell targetCell = _CachedGridComponent.GetClosestCell(origin);

			// Range 2 asks for 5 cells: the center cell plus 2 on each side.
			int gridX = ( gridRangeX * 2) + 1;
			int gridY = ( gridRangeY * 2) + 1;

			int gridStartX;
			int gridEndX;
			_CachedGridComponent.GetGridBoundsX(targetCell, gridX, out gridStartX, out gridEndX);

			int gridStartY;
			int gridEndY;
			_CachedGridComponent.GetGridBoundsY(targetCell, gridY, out gridStartY, out gridEndY);

			for (int x = gridStartX; x < gridEndX; ++x)
			{
				// Top edge, at the last row of the span.
				GridCell cell = _CachedGridComponent.Cells[x, gridEndY - 1];
				AddVisualization(cell, icon, _AbilityColor);
			} 

			for (int y = gridEndY - 1; y >= gridStartY; --y)
			{
				// The corner cells are visited twice; the second AddVisualization call only
				// updates the existing sprite.
				GridCell cell = _CachedGridComponent.Cells[gridEndX-1, y];
				AddVisualization(cell, icon, _AbilityColor);
			}

			for (int x = gridEndX - 1; x >= gridStartX ; --x)
			{
				GridCell cell = _CachedGridComponent.Cells[x, gridStartY];
				AddVisualization(cell, icon, _AbilityColor);
            }
            
            for (int y = gridEndY - 1; y >= gridStartY; --y)
            {
                GridCell cell = _CachedGridComponent.Cells[gridStartX, y];
                AddVisualization(cell, icon, _AbilityColor);
                
            }
            
            // The last range and origin are stored for subclasses.
            _LastGridRangeX = gridRangeX;
			_LastGridRangeY = gridRangeY;
			_LastOrigin = origin;
		}

		public void StopGridRangeVisualization()
		{
			ClearVisualization();
		}
	}
}
