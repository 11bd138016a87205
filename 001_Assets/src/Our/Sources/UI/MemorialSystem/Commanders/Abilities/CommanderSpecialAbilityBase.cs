/*
 * Base for commander abilities that act on grid cells. Execute stores the cells, activates the
 * game object, runs the subclass's OnExecute, logs the use and registers the ability in a static
 * running list that IsAnyAbilityRunning reads. Subclasses call RemoveFromScene when they finish;
 * after _TimeToWaitBeforeFinished seconds, the ability leaves the list and its component is
 * destroyed. Ability data is resolved lazily from the ID each subclass provides, and the affected
 * area comes from the grid range around the object's position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	public abstract class CommanderSpecialAbilityBase : MonoBehaviour
	{
		private const string TAG = "CommanderSpecialAbilityBase: ";

		#region Static Fields
		/// <summary>
		/// This static list is shared by all abilities; removal in OnDestroy keeps destroyed
		/// components from staying counted.
		/// </summary>
		private static List<CommanderSpecialAbilityBase> _RunningAbilities = new List<CommanderSpecialAbilityBase>();
		#endregion

		#region Static Properties
		public static bool IsAnyAbilityRunning
		{
			get { return _RunningAbilities.Count > 0; }
		}
		#endregion

		#region Fields
		[System.NonSerialized]
		private CommanderAbilityDataHandler _CommanderAbilityDataHandler;
		#endregion

		#region Properties
		protected abstract string CommanderAbilityDataHandlerGameDataID
		{
			get;
		}

		public CommanderAbilityDataHandler CommanderAbilityDataHandler
		{
			get
			{
				// Resolved on first use and then kept; a later change to the ID is not picked up.
				if (_CommanderAbilityDataHandler == null)
				{
					_CommanderAbilityDataHandler = GameData.Get().ArsenalBuildingDataHandler.GetCommanderAbilityHandler(CommanderAbilityDataHandlerGameDataID);
				}

				return _CommanderAbilityDataHandler;
			}
		}

		public CommanderAbilityDataBase.AbilityPropertiesBase CommanderAbilityProperties
		{
			get { return this.CommanderAbilityDataHandler.CurrentAbilityProperties; }
		}
		#endregion

		#region Fields
		protected List<GridCell> _AffectedCells = new List<GridCell>();
		protected int _TimeToWaitBeforeFinished = 3;
		#endregion
		#region Methods
		public void Execute(List<GridCell> affectedCells)
		{
			_AffectedCells = affectedCells;
			// Activation comes first so that coroutines started in OnExecute and Update can run on
			// this object.
			gameObject.SetActive(true);

			OnExecute(affectedCells);

			GameplayEventLogger.Get().SendCommanderAbilityUsed(this.CommanderAbilityDataHandler.AbilityName);

			_RunningAbilities.Add(this);
		}

		public void Execute()
		{
			Execute(GetAffectedCellsFromCurrentPosition());
		}

		protected abstract void OnExecute(List<GridCell> affectedCells);

		protected void RemoveFromScene()
		{
			// Invoke calls the method by name after the delay in seconds, 3 by default.
			Invoke("RemoveFromSceneInternal", _TimeToWaitBeforeFinished);
		}

		private void RemoveFromSceneInternal()
		{
			_RunningAbilities.Remove(this);

			// This destroys only the component, not its game object; the removal in OnDestroy then
			// finds nothing more to remove.
			Destroy(this);
		}

		private void OnDestroy()
		{
			_RunningAbilities.Remove(this);
		}

		public void CalcGridRange(out GridCell centerCell, out int startIndexX, out int endIndexX, out int startIndexY, out int endIndexY)
		{
			int rangeX = this.CommanderAbilityDataHandler.CurrentAbilityProperties._AbilityRangeX;
			int rangeY = this.CommanderAbilityDataHandler.CurrentAbilityProperties._AbilityRangeY;
			Grid grid = CombatSceneController.Get().ActiveGrid;

			// The centre is the grid cell closest to this object's position, and the bounds on
			// each axis come from the ability's range.
			centerCell = grid.GetClosestCell(transform.position);
			grid.GetGridBoundsX(centerCell, rangeX, out startIndexX, out endIndexX);
			grid.GetGridBoundsY(centerCell, rangeY, out startIndexY, out endIndexY);
		}

		public void CalcGridRange(out int startIndexX, out int endIndexX, out int startIndexY, out int endIndexY)
		{
			GridCell centerCell;
			CalcGridRange(out centerCell, out startIndexX, out endIndexX, out startIndexY, out endIndexY);
		}

		public List<GridCell> GetAffectedCellsFromCurrentPosition()
		{
			List<GridCell> cells = new List<GridCell>();
			Grid grid = CombatSceneController.Get().ActiveGrid;

			int startingIndexX, endingIndexX;
			int startingIndexY, endingIndexY;
			CalcGridRange(out startingIndexX, out endingIndexX, out startingIndexY, out endingIndexY);

			// End indices are treated as exclusive, e.g. a start of 2 and an end of 5 yields 2, 3
			// and 4.
			for (int x = startingIndexX; x < endingIndexX; ++x)
			{
				for (int y = startingIndexY; y < endingIndexY; ++y)
				{
					cells.Add(grid.GetCell(x, y));
				}
			}

			return cells;
		}
		#endregion
	}
}
