/*
 * Marks every grid cell that has energy with an icon chosen by the cell's energy strength. After
 * Start subscribes to the grid's cell lock and unlock events, the layer is rebuilt from scratch
 * whenever the instigator is a PowerGeneratorBase. Drawing starts on demand, or at Start when
 * _ForceStartVisualizations is set.
 */
using System.Collections.Generic;
using UnityEngine;
using Quanolix.Utility;

namespace Our
{
	public class GridVisualizationLayerEnergy : GridVisualizationLayerBase
	{
		private const string TAG = "GridVisualizationLayerEnergy: ";

		public bool _ForceStartVisualizations = false;

		private bool _VisualizationRunning = false;

		[SerializeField]
		protected List<Sprite> _EnergyIndicators;
		[SerializeField]
		protected Color _EnergyColor = Color.white;
		protected override string GetVisualizationLayerName()
		{
			return "energy_visualizations";
		}

		private void Start()
		{
			// Subscription happens in Start, after the base Awake has cached the grid component.
			_CachedGridComponent.OnCellLock += OnCellLock;
			_CachedGridComponent.OnCellUnlock += OnCellUnlock;

			if ( _EnergyIndicators.Count < 1 )
			{
				Debug.LogError( TAG + "Energy Indicator icons are not set correctly."  );
			}

			if ( _ForceStartVisualizations )
			{
				StartEnergyVisualizations();
			}
		}

		private void OnDestroy()
		{
			// Unsubscription is skipped while the app is shutting down.
			if ( App.IsShuttingDown == false )
			{
				_CachedGridComponent.OnCellLock -= OnCellLock;
				_CachedGridComponent.OnCellUnlock -= OnCellUnlock;
			}
		}

		public void StartEnergyVisualizations()
		{
			if ( _VisualizationRunning )
			{
				return;
			}
			
			for ( int x = 0; x < _CachedGridComponent.GridSizeX; ++x )
			{
				for ( int y = 0; y < _CachedGridComponent.GridSizeY; ++y )
				{
					AddEnergyIndicator( _CachedGridComponent.Cells[x,y] );
				}
			}

			_VisualizationRunning = true;
		}

		public void UpdateEnergyVisualization()
		{
			if ( _VisualizationRunning )
			{
				// A full clear and repaint over every cell, so changed strengths and newly empty
				// cells are both picked up.
				StopEnergyVisualizations();
				StartEnergyVisualizations();
			}
		}

		public void StopEnergyVisualizations()
		{
			if ( !_VisualizationRunning )
			{
				return;
			}
			
			ClearVisualization();

			_VisualizationRunning = false;
		}
		
		protected bool AddEnergyIndicator( GridCell cell )
		{
			// Cells with strength below 1 get no sprite.
			if ( cell.EnergyStrength < 1 )
			{
				//No energy here
				return false;
			}

			// Strength picks the icon, clamped to the last one. With 3 icons, strength 1 uses
			// index 0 and strength 5 uses index 2.
			int iconIdx = Mathf.Clamp(cell.EnergyStrength, 1, _EnergyIndicators.Count ) - 1;				
			return AddVisualization( cell, _EnergyIndicators[ iconIdx ], _EnergyColor );
		}

		private void OnCellLock( MonoBehaviour instigator, GridCell cell ) 
        {
			if ( instigator is PowerGeneratorBase )
			{
				// Only power generators change energy, so other occupiers cause no repaint.
				UpdateEnergyVisualization();
			}
        }

		private void OnCellUnlock( MonoBehaviour instigator, GridCell cell ) 
        {
			if ( instigator is PowerGeneratorBase )
			{
				UpdateEnergyVisualization();
			}
        }
	}
}
