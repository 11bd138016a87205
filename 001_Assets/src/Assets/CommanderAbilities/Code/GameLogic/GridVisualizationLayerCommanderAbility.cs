/*
 * Shows a pulsing sprite over a given set of cells while a commander ability is being targeted.
 * Start paints the cells once, Update scales every bound sprite by a sine wave each frame, and
 * Stop returns them all to the pool. The running flag makes both Start and Stop no-ops when
 * repeated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	public class GridVisualizationLayerCommanderAbility : GridVisualizationLayerBase
	{
		private const string TAG = "GridVisualizationLayerCommanderAbility: ";
		
		[SerializeField]
		protected float _AnimSpeed = 1.0f;

		[SerializeField]
		protected float _AnimStrength = 1.0f;

		[SerializeField]
		protected Color _Color = Color.white;

		protected Sprite _AbilityIndicator;

		private bool _VisualizationRunning = false;

		protected override string GetVisualizationLayerName()
		{
			return "ability_visualizations";
		}

		public void StartAbilityVisualization( List<GridCell> cells, Sprite icon )
		{
			// While running, a new cell list is ignored; Stop must be called before another set
			// can be shown.
			if ( _VisualizationRunning )
			{
				return;
			}

			_AbilityIndicator = icon;

			foreach( GridCell cell in cells )
			{
				AddVisualization( cell, _AbilityIndicator, _Color );
			}

			_VisualizationRunning = true;
		}

		private void Update()
		{
			if ( _VisualizationRunning )
			{
				// With _AnimStrength 0.2, the scale swings between 0.8 and 1.2 times
				// _ElemenToCellSize.
				float strength = 1.0f + Mathf.Sin( Time.timeSinceLevelLoad * _AnimSpeed ) *_AnimStrength;
				Vector3 scale = new Vector3( strength, strength, strength ) * _ElemenToCellSize;

				foreach ( SpriteRenderer spriteRenderer in _CellToSpriteBinder.Values )
				{
					spriteRenderer.transform.localScale = scale;
				}
			}
		}

		public void StopAbilityVisualization()
		{
			if ( !_VisualizationRunning )
			{
				return;
			}

			ClearVisualization();

			_VisualizationRunning = false;
		}


	}
}
