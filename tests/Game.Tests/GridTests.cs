/*
 * Builds battle grids in code and checks them through the grid's own queries and GridUtils:
 * placement against cells locked by actors and the grid bounds, clamping of far points to the
 * closest cell, energy summed or maxed over a footprint, pathfinding round blocked cells, and a
 * soldier's place, move and remove cycle. MakeGrid ensures a combat scene controller exists, then
 * sets every grid field while the grid object is inactive. Blockers are positioned first and only
 * then re-enabled, so each grid object starts up with its values already in place. Cells map to
 * world space as (x, y) → (-x, 0, y).
 */
using Our;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GridTests : EngineTest
    {
        // A battle grid of sizeX x sizeY unit cells at the origin (cells run to -x and +z), in a combat scene.
        internal static Our.Grid MakeGrid(int sizeX, int sizeY, bool visualize = true)
        {
            // Only the first grid in a test creates the controller; a later MakeGrid in the same
            // test reuses it.
            if (CombatSceneController.Get() == null)
            {
                Create<CombatSceneController>();
            }
            var go = new GameObject("grid");
            // Size, cell size and flags are set while the object is inactive, so when it is
            // activated at the end the grid starts up with them; the placement test relies on
            // this, since the new grid is its controller's ActiveGrid.
            go.SetActive(false);
            var grid = go.AddComponent<Our.Grid>();
            // Unit cells mean cell (x, y) lies at world (-x, 0, y); cell (2, 1), for example, is
            // at (-2, 0, 1).
            grid.CellInfo = new Our.Grid.CellDefinition { CellWorldSizeX = 1f, CellWorldSizeZ = 1f };
            grid.GridSizeX = sizeX;
            grid.GridSizeY = sizeY;
            grid.ProgressiveGrid = false;
            grid.VisualizeGrid = visualize;
            go.SetActive(true);
            return grid;
        }

        static GridActor Block(int x, int y)
        {
            var actor = new GameObject("block").AddComponent<GridActor>();
            // The same mapping as MakeGrid: Block(2, 1) stands at (-2, 0, 1), on cell (2, 1).
            actor.transform.position = new Vector3(-x, 0f, y);
            // The toggle re-runs the actor's enable step after its position is set, and the cell
            // underneath then reads DisabledByActors, as checked below.
            actor.gameObject.SetActive(false);
            actor.gameObject.SetActive(true);
            return actor;
        }

        // A15: a locked cell refuses placement, a free one inside the bounds takes it; power adds up over a range.
        [Fact]
        public void PlacementFollowsLockedCellsAndBoundsAndPowerSumsOverRange()
        {
            // Cells run x 0..4 and y 0..3.
            var grid = MakeGrid(5, 4);
            Assert.Same(grid, CombatSceneController.Get().ActiveGrid);
            var actor = Block(2, 1);

            Assert.True(grid.Cells[2, 1].DisabledByActors);
            // The blocked cell (2, 1) refuses a 1x1 placement, while its free neighbour (3, 1)
            // takes one.
            Assert.False(grid.CheckPlacement(actor, new Vector3(-2f, 0f, 1f), 1, 1));
            Assert.True(grid.CheckPlacement(actor, new Vector3(-3f, 0f, 1f), 1, 1));
            // A 3x3 footprint centred on corner cell (4, 3) would cover x 3..5 and y 2..4, past
            // the grid on both axes, so it is refused.
            Assert.False(grid.CheckPlacement(actor, new Vector3(-4f, 0f, 3f), 3, 3));
            // A point far outside the grid clamps to the nearest cell, here the corner (4, 3).
            Assert.Same(grid.Cells[4, 3], grid.GetClosestCell(new Vector3(-9f, 0f, 9f)));

            grid.Cells[1, 1].EnergyStrength = 2;
            grid.Cells[3, 2].EnergyStrength = 5;
            // A 3x3 around cell (2, 1) covers x 1..3 and y 0..2, so it holds (1, 1) = 2 and (3, 2)
            // = 5: sum 7, max 5; the 1x1 at (1, 1) sees only its own 2.
            Assert.Equal(7, grid.GetPowerInCells(new Vector3(-2f, 0f, 1f), 3, 3));
            Assert.Equal(5, grid.GetMaxPowerInCells(new Vector3(-2f, 0f, 1f), 3, 3));
            Assert.Equal(2, grid.GetPowerInCells(new Vector3(-1f, 0f, 1f), 1, 1));
        }

        // C24: a path goes round locked cells; a walled-off goal has none.
        [Fact]
        public void PathGoesRoundLockedCellsAndNoneReachesAWalledOffCell()
        {
            // With (2, 0) and (2, 1) blocked, column 2 is open only at (2, 2), so any route from
            // (4, 0) to (0, 0) must pass there.
            var grid = MakeGrid(5, 3);
            Block(2, 0);
            Block(2, 1);

            GridNavigation.Path path;
            Assert.True(grid.GridNavigation.FindPath(null, grid.Cells[4, 0], grid.Cells[0, 0], out path));
            var onPath = new System.Collections.Generic.List<GridNavigation.GridPoint> { new GridNavigation.GridPoint(2, 2) };
            Assert.True(path.AreCoordiantesOnPath(onPath));
            Vector3 next = Vector3.zero;
            bool jump;
            // Advances until the path has no next destination or reports its end; next then holds
            // the last waypoint, which must be the goal cell's world position.
            while (path.GetNextDestination(ref next, out jump) && !path.EndOfPath()) { }
            Assert.Equal(grid.Cells[0, 0].GetWorldPos(), next);

            // Blocking (2, 2) closes column 2 completely: FindPath returns false and gives out a
            // null path.
            Block(2, 2);
            Assert.False(grid.GridNavigation.FindPath(null, grid.Cells[4, 0], grid.Cells[0, 0], out path));
            Assert.Null(path);
        }

        // A16: a soldier placed, moved and removed through GridUtils holds one cell at a time and raises the grid
        // events; it works with the preview mesh off too.
        [Fact]
        public void SoldierPlacedMovedAndRemovedOnTheGrid()
        {
            // Created before the subscriptions below so that CombatSceneDelegates.Get() returns
            // this instance.
            Create<CombatSceneDelegates>();
            var grid = MakeGrid(4, 3, false);
            var go = new GameObject("soldier");
            // The soldier's object is never activated; GridUtils places, moves and removes it all
            // the same.
            go.SetActive(false);
            var soldier = go.AddComponent<Soldier>();
            var events = new System.Collections.Generic.List<string>();
            CombatSceneDelegates.Get().GridOnSoldierAdded += s => events.Add("added");
            CombatSceneDelegates.Get().GridOnSoldierWillMove += s => events.Add("move");
            CombatSceneDelegates.Get().GridOnSoldierRemoved += s => events.Add("removed");

            GridUtils.PlaceSoldier(soldier, grid.Cells[1, 1].GetWorldPos());
            Assert.True(grid.Cells[1, 1].HasSoldier());
            // The cell the soldier now holds refuses a further placement of that same soldier.
            Assert.False(GridUtils.CheckSoldierPlacement(soldier, grid.Cells[1, 1].GetWorldPos(), false));

            // Moving frees the old cell, locks the new one on the soldier and raises the will-move
            // event once.
            GridUtils.MoveSoldier(soldier, grid.Cells[2, 2]);
            Assert.True(grid.Cells[1, 1].IsEmpty());
            Assert.Same(grid.Cells[2, 2], soldier.LockedGridCell);

            GridUtils.RemoveSoldier(soldier);
            Assert.True(grid.Cells[2, 2].IsEmpty());
            // Exactly one event per operation, in the order the calls were made.
            Assert.Equal(new[] { "added", "move", "removed" }, events);
        }
    }
}
