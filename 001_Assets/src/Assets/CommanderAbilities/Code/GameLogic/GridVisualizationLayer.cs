/*
 * Base for grid overlay layers that draw one sprite per grid cell. Sprite renderers are pooled
 * under a child object created in Awake. A dictionary binds each visualized cell to its renderer,
 * so a cell holds at most one sprite. Subclasses add, remove or clear cells, and freed renderers
 * are disabled and returned to the pool instead of being destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

//base class for any grid visualization layer handling communication between the grid and visualizaton
namespace Our
{
	[RequireComponent(typeof(Grid))]
	public abstract class GridVisualizationLayerBase : MonoBehaviour
	{
		private const string TAG = "GridVisualizationLayer: ";

		[SerializeField]
		protected Vector3 _ElemenToCellOffset;

		[SerializeField]
		protected float _ElemenToCellSize = 1.0f;

		protected abstract string GetVisualizationLayerName();

		protected Grid _CachedGridComponent;

		protected GameObject _CachedSpritesHolder;

		protected List<SpriteRenderer> _UnusedSprites = new List<SpriteRenderer>();

		protected Dictionary<GridCell, SpriteRenderer> _CellToSpriteBinder = new Dictionary<GridCell, SpriteRenderer>();
		
		protected virtual void Awake()
		{
			_CachedGridComponent = GetComponent<Grid>();

			// The holder object is named by the subclass, so each layer's sprites are grouped
			// separately under the grid.
			_CachedSpritesHolder = new GameObject( GetVisualizationLayerName() );

			_CachedSpritesHolder.transform.parent = transform;
			_CachedSpritesHolder.transform.Reset();
		}

		protected void AddVisualization( int cellIdxX, int cellIdxY, Sprite sprite, Color color )
		{
			GridCell cell = _CachedGridComponent.Cells[cellIdxX, cellIdxY];
			AddVisualization( cell, sprite, color );
		}

		protected bool AddVisualization( GridCell cell, Sprite sprite, Color color )
		{
			SpriteRenderer spriteRenderer = null;
			// A cell that already has a sprite is only updated and keeps its renderer. The false
			// return tells callers that no new sprite was taken.
			if ( _CellToSpriteBinder.TryGetValue( cell, out spriteRenderer ))
			{
				//already visualized
				spriteRenderer.transform.position = cell.GetWorldPos() + _ElemenToCellOffset;
				spriteRenderer.sprite = sprite;
				spriteRenderer.color = color;
				return false;
			}
				
			spriteRenderer = GetUnusedSprite();
			_CellToSpriteBinder.Add( cell, spriteRenderer );

			spriteRenderer.transform.position = cell.GetWorldPos() + _ElemenToCellOffset;
			spriteRenderer.sprite = sprite;
			spriteRenderer.color = color;

			return true;
		}

		protected bool RemoveVisualization( GridCell cell )
		{
			SpriteRenderer spriteRenderer = null;
			if ( _CellToSpriteBinder.TryGetValue( cell, out spriteRenderer ) )
			{
				// The renderer is disabled and pooled rather than destroyed, so it can be reused
				// by GetUnusedSprite.
				spriteRenderer.enabled = false;
				_UnusedSprites.Add( spriteRenderer );
				_CellToSpriteBinder.Remove( cell );
				return true;
			}

			return false;
		}

		protected void ClearVisualization()
		{
			foreach ( SpriteRenderer spriteRenderer in _CellToSpriteBinder.Values )
			{
				spriteRenderer.enabled = false;
				_UnusedSprites.Add( spriteRenderer );
			}
			_CellToSpriteBinder.Clear();
		}

		protected SpriteRenderer GetVisualization( GridCell cell )
		{
			// Throws KeyNotFoundException for a cell that is not currently visualized.
			return _CellToSpriteBinder[ cell ];
		}

		protected SpriteRenderer GetUnusedSprite()
		{
			if ( _UnusedSprites.Count < 1 )
			{
				CreateUnusedSprite();
			}

			// Takes the last pooled renderer and enables it. When the pool is empty, one is
			// created first.
			SpriteRenderer spriteRenderer = _UnusedSprites[_UnusedSprites.Count - 1];
			_UnusedSprites.Remove( spriteRenderer );
			spriteRenderer.enabled = true;
			return spriteRenderer;
		}

		protected void CreateUnusedSprite()
		{
			GameObject spriteObj = new GameObject( "grid_visualization_sprite" );
			SpriteRenderer spriteRenderer = spriteObj.AddComponent<SpriteRenderer>();
			spriteObj.transform.parent = _CachedSpritesHolder.transform;
			spriteObj.transform.Reset();

			//rotate to be horizontal with the game world up vector
			spriteObj.transform.rotation = Quaternion.LookRotation( -Vector3.up, Vector3.forward );

			spriteObj.transform.localScale = new Vector3(_ElemenToCellSize, _ElemenToCellSize, _ElemenToCellSize);

			//lets start with the spriteRenderer disabled
			spriteRenderer.enabled = false;

			_UnusedSprites.Add( spriteRenderer );
		}

	}
}
