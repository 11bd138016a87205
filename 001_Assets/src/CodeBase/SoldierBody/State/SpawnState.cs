/*
 * Decides where a soldier goes when it leaves the spawn state. A friendly soldier is placed at its
 * current position. An enemy first uses a queued move impulse. Otherwise, off-grid it gets a move
 * impulse to the cell chosen by FindBestCellToMoveTo, and on-grid it snaps to its closest cell and
 * goes idle.
 */
using UnityEngine;
using Quanolix.Utility;

namespace Our {
	public class SpawnState : BaseState {
		/// <summary>
		/// Offsets in cell columns along X from the reference soldier.
		/// </summary>
		const int _MinDistanceFromFriendly = 2;
		const int _MaxDistanceFromFriendly = 7;

		public SpawnState(SoldierBody owner) : base(owner) {
			OnEnter = null;
			OnUpdate = null;
			OnExit = Exit;
		}

		void Exit() {
			if(Soldier.Team == Team.Enemy) {
				// Returning here also skips the UpdateCurrentCell call at the end of Exit.
				if(Brain.Impulses.Handle<MoveImpulse>()) {
					return;
				}

				Grid grid = CombatSceneController.Get().ActiveGrid;
				GridCell cellToMoveTo = null;
				if(grid.IsOutOfBounds(Soldier.transform.position)) {
					cellToMoveTo = FindBestCellToMoveTo();
					Brain.Impulses.MoveTo(cellToMoveTo);
				} else {
					cellToMoveTo = CombatSceneController.Get().ActiveGrid.GetClosestCell(Soldier.transform.position);
					if(cellToMoveTo != null) {
						GridUtils.SnapToCell(Soldier, cellToMoveTo);
						Soldier.ReachedDestination();
						ToIdle();
					}
				}
			} else {
				GridUtils.PlaceSoldier(Soldier, Soldier.transform.position);
			}
			// The cell it was placed on, before an order given meanwhile is carried out this frame.
			Soldier.UpdateCurrentCell();
		}

		/// <summary>
		/// Picks an X band of columns, then prefers cover in that band, then the empty cell
		/// farthest from enemies. The band's reference is the friendly soldier farthest along +X,
		/// searched from one grid width left of the grid origin. Failing that, it is the enemy
		/// farthest along -X, searched from one grid width right. With neither, it returns any
		/// cover or the first empty cell.
		/// </summary>
		public GridCell FindBestCellToMoveTo() {
			Grid grid = CombatSceneController.Get().ActiveGrid;

			// Find the furthest friendly soldier with an offset of 2-7 cells from the enemy.
			Vector3 fromPosition = grid.transform.position;
			fromPosition.x -= (grid.GridSizeX * grid.CellInfo.CellWorldSizeX);

			Soldier furthestSoldier = GameObjectManager<Soldier, SoldierManager>.Get().GetFurthestSoldierInDirection(fromPosition, Vector3.right, Team.Friendly);

			// We are amassing an enemy army. Deal with it. Backup and search for a cover.
			int minX = 0;
			int maxX = 0;
			if(furthestSoldier != null) {
				GridCell closestCell = grid.GetClosestCell(furthestSoldier.transform.position);
				minX = closestCell.CellIndexX + _MinDistanceFromFriendly;
				maxX = closestCell.CellIndexX + _MaxDistanceFromFriendly;
			} else {
				fromPosition = grid.transform.position;
				fromPosition.x += (grid.GridSizeX * grid.CellInfo.CellWorldSizeX);
				furthestSoldier = GameObjectManager<Soldier, SoldierManager>.Get().GetFurthestSoldierInDirection(fromPosition, Vector3.left, Team.Enemy);
				if(furthestSoldier != null) {
					GridCell closestCell = grid.GetClosestCell(furthestSoldier.transform.position);
					// Around an enemy the band runs from 7 columns behind it to 2 ahead.
					minX = closestCell.CellIndexX - _MaxDistanceFromFriendly;
					maxX = closestCell.CellIndexX + _MinDistanceFromFriendly;
				} else {
					CoverPoint cover = GameObjectManager<Cover, CoverManager>.Get().FindCover(Soldier);
					if(cover != null) {
						return cover.CurrentCell;
					}
					GridCell cell = grid.GetFirstEmptyCell(fromPosition, -1, 0);
					return cell;
				}
			}

			// With GridSizeX 20 and the friendly at column 3, the band starts as 5 to 10; maxX is
			// then raised to at least 14, giving 5 to 14.
			minX = Mathf.Clamp(minX, 0, grid.GridSizeX - 1);
			maxX = Mathf.Clamp(maxX, 14, grid.GridSizeX - 1);

			// Search Cover.
			CoverPoint bestCover = GameObjectManager<Cover, CoverManager>.Get().FindBestCoverWithinBorders(Team.Enemy, Soldier.transform.position, minX, maxX);

			if(bestCover != null) {
				return bestCover.CurrentCell;
			}

			// No cover found.
			// Pick the empty cell that lies furthest from the nearest enemy soldier.

			System.Collections.Generic.List<GridCell> enemySoldierCells = grid.GetSoldierCellList(Team.Enemy, Mathf.Clamp(minX, 0, grid.GridSizeX - 7), Mathf.Clamp(maxX + 2, 7, grid.GridSizeX - 1));
		    float maxSeparation = 0f;
			GridCell bestCell = null;
			for(int i = minX; i <= maxX; i++) {
				for(int j = 0; j < grid.GridSizeY; j++) {
					if(!grid.Cells[i, j].IsEmpty()) {
						continue;
					}

					// Squared distances are used, and 0 means no enemy measured yet; with no
					// enemies every cell scores 0, so the first empty cell scanned is kept.
					float minSepartion = 0f;
					foreach(GridCell enemyCell in enemySoldierCells) {
						float separation = (enemyCell.GetWorldPos() - grid.Cells[i, j].GetWorldPos()).sqrMagnitude;
						if(separation < minSepartion || minSepartion <= 0f) {
							minSepartion = separation;
						}
					}

					// Ties keep the earlier cell, scanning by column, then row.
					if(bestCell == null || minSepartion > maxSeparation) {
						maxSeparation = minSepartion;
						bestCell = grid.Cells[i, j];
					}
				}
			}

			if(bestCell != null) {
				return bestCell;
			}
			// All cells within borders are occupied. Let's try to find empty cell near furthest soldier.
			bestCell = grid.GetFirstEmptyCell(furthestSoldier.transform.position, 1, 0);
			if(bestCell == null) {
				Debug.LogError("Soldier.GoToFrontline(): Something went really wrong.");
			}
			return bestCell;
		}
	}
}
