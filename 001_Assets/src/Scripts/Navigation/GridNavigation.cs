/*
 * Finds walkable routes across a Grid and keeps per-cell blocking data in step with it. The grid's
 * lock, unlock, enable and disable events feed a collision flag array and an array of cell owners,
 * and obstacle changes are announced through OnNavigationGridChanged. A search starts at the goal
 * and works toward the start. It is a greedy best-first expansion over eight neighbours that ranks
 * cells only by straight-line distance to the start, kept in buckets indexed by whole distance.
 * The node that reaches the start becomes a Path whose Parent links lead to the goal. Search
 * buffers are shared fields, so searches must not overlap.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Our
{
    public class GridNavigation
    {
        private const bool IgnoreSoldierObstacles = true;

        /// <summary>
        /// Cursor over a chain of nodes. _StartNode stays fixed for GetPathStart, while _Node
        /// advances toward the goal through Parent links.
        /// </summary>
        public class Path
        {
            private Node _StartNode;
            private Node _Node;
            private Grid _Grid;

            public Path(Grid grid, Node node)
            {
                _Grid = grid;
                _StartNode = node;
                _Node = node;
            }

            /// <summary>
            /// Counts nodes from the cursor to the goal, including the cursor. For start→A→goal
            /// with the cursor on start this is 3; it is 0 once the path has ended.
            /// </summary>
            public int Length
            {
                get
                {
                    Node currentNode = _Node;
                    int length = 0;

                    for (; currentNode != null; currentNode = currentNode.Parent)
                    {
                        length++;
                    }

                    return length;
                }
            }

            public Vector3 GetPathStart()
            {
                return _Grid.GetCellPosition(_StartNode.X, _StartNode.Y);
            }

            /// <summary>
            /// Reads the current node, then advances. At the end it returns false and leaves
            /// destination unchanged.
            /// </summary>
            public bool GetNextDestination(ref Vector3 destination, out bool triggerJump)
            {
                if (!PeekNextDestination(ref destination, out triggerJump))
                {
                    return false;
                }

                _Node = _Node.Parent;

                return true;
            }

            /// <summary>
            /// Does not move the cursor. triggerJump is true when the current cell holds a Cover
            /// object.
            /// </summary>
            public bool PeekNextDestination(ref Vector3 destination, out bool triggerJump)
            {
                triggerJump = false;

                if (_Node == null)
                {
                    return false;
                }

                destination = _Grid.GetCellPosition(_Node.X, _Node.Y);
                triggerJump = JumpOver(_Node);

                return true;
            }

            /// <summary>
            /// Node.Obstacle is the grid's own per-cell holder, not a copy, so this reads what
            /// occupies the cell now rather than at search time. The goal node carries no holder
            /// and never triggers a jump.
            /// </summary>
            private bool JumpOver(Node node)
            {
                return node != null && node.Obstacle != null 
                    && node.Obstacle.Object is Cover;
            }

            public bool EndOfPath()
            {
                return _Node == null;
            }

            /// <summary>
            /// Checks only nodes still ahead of the cursor, comparing each one with every
            /// coordinate. An empty list returns false.
            /// </summary>
            public bool AreCoordiantesOnPath(List<GridPoint> coordinates)
            {
                Node currentNode = _Node;

                for (; currentNode != null; currentNode = currentNode.Parent)
                {
                    for (int i = 0; i < coordinates.Count; i++)
                    {
                        GridPoint coordinate = coordinates[i];

                        if (currentNode.X == coordinate.X && currentNode.Y == coordinate.Y)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Drops the start cell the soldier stands on. It does so only when a next node exists
            /// (Length above 1 guarantees _Node.Parent is not null) and that node is not Cover.
            /// With start→Cover→goal the cursor stays on start.
            /// </summary>
            public void SkipToNext()
            {
                if (Length > 1 && !JumpOver(_Node.Parent))
                {
                    _Node = _Node.Parent;
                }
            }
        }

        /// <summary>
        /// One instance per cell, created in the constructor and only emptied by Clear, so nodes
        /// and the grid share the same holder.
        /// </summary>
        public class Obstacle
        {
            public MonoBehaviour Object { get; set; }

            public Obstacle()
            {

            }

            public void Clear()
            {
                Object = null;
            }
        }

        public struct GridPoint
        {
            public int X;
            public int Y;

            public GridPoint(int x, int y)
            {
                X = x;
                Y = y;
            }
        };

        /// <summary>
        /// Cost is the straight-line distance to the search start. Parent points one step closer to
        /// the goal.
        /// </summary>
        public class Node
        {
            public int X { get; set; }
            public int Y { get; set; }
            public Node Parent { get; set; }
            public float Cost { get; set; }
            public Obstacle Obstacle { get; set; }

            public Node(int x, int y, float cost, Node parent)
            {
                X = x;
                Y = y;
                Cost = cost;
                Parent = parent;
            }

            public Node(int x, int y, float cost, Node parent, Obstacle obstacle)
            {
                X = x;
                Y = y;
                Cost = cost;
                Parent = parent;
                Obstacle = obstacle;
            }
        }

        /// <summary>
        /// Raised after an obstacle is added or removed, carrying every cell it touched,
        /// cover-point cells included.
        /// </summary>
        public delegate void OnNavigationGridChangedDelegate(GameObject gameObject, List<GridPoint> obstalceCoordiantes);
        public OnNavigationGridChangedDelegate OnNavigationGridChanged;

        private Grid _Grid;

        /// <summary>
        /// Owner of each cell for pathing. Every entry holds a holder object, possibly with a null
        /// Object.
        /// </summary>
        private Obstacle[,] _ObstacleGrid;
        /// <summary>
        /// Set both for disabled cells and for cells locked by collision objects. One flag serves
        /// both cases, so whichever of AddCollision or RemoveCollision runs last decides.
        /// </summary>
        private bool[,] _CollisionGrid;
        /// <summary>
        /// Marks cells already inserted in the current search, so each cell is queued at most once.
        /// </summary>
        private bool[,] _Visit;
        private int _Width;
        private int _Height;
        private int _StartX;
        private int _StartY;

        /// <summary>
        /// Open list split into buckets by whole distance to the start. Width+Height buckets are
        /// enough because the largest distance, corner to corner, stays below that. For a 10×6
        /// grid, floor(sqrt(81+25)) is 10, under 16.
        /// </summary>
        List<Node>[] _OpenList;

        /// <summary>
        /// Lowest bucket that may hold nodes. A value of Width+Height means the open list is empty.
        /// </summary>
        int _Best;

        public GridNavigation(Grid grid)
        {
            _Grid = grid;
            _Grid.OnCellLock += OnCellLocked;
            _Grid.OnCellUnlock += OnCellUnlocked;
            _Grid.OnCellDisabled += OnCellDisabled;
            _Grid.OnCellEnabled += OnCellEnabled;
            _Width = grid.GridSizeX;
            _Height = grid.GridSizeY;
            _CollisionGrid = new bool[_Width, _Height];
            _Visit = new bool[_Width, _Height];
            _OpenList = new List<Node>[_Width + _Height];

            for (int i = 0; i < _Width + _Height; i++)
            {
                _OpenList[i] = new List<Node>();
            }

            _ObstacleGrid = new Obstacle[_Width, _Height];

            for (int i = 0; i < _Width; i++)
            {
                for (int j = 0; j < _Height; j++)
                {
                    _ObstacleGrid[i, j] = new Obstacle();
                }
            }
        }

        /// <summary>
        /// Obstacle objects take precedence and are registered over their whole footprint.
        /// Collision objects mark only the locked cell. Instigators that are not
        /// GridPlaceableObject are ignored.
        /// </summary>
        public void OnCellLocked(MonoBehaviour instigator, GridCell cell)
        {
            GridPlaceableObject gridPlaceableObject = instigator as GridPlaceableObject;

            if (gridPlaceableObject != null)
            {
                if (gridPlaceableObject.IsGridObstacle())
                {
                    AddObstacle(instigator);
                }
                else if (gridPlaceableObject.IsGridCollision())
                {
                    AddCollision(cell);
                }
            }
        }

        public void OnCellUnlocked(MonoBehaviour instigator, GridCell cell)
        {
            GridPlaceableObject gridPlaceableObject = instigator as GridPlaceableObject;

            if (gridPlaceableObject != null)
            {
                if (gridPlaceableObject.IsGridObstacle())
                {
                    RemoveObstacle(instigator);
                }
                else if (gridPlaceableObject.IsGridCollision())
                {
                    RemoveCollision(cell);
                }
            }
        }

        public void OnCellDisabled(GridCell cell)
        {
            AddCollision(cell);
        }

        public void OnCellEnabled(GridCell cell)
        {
            RemoveCollision(cell);
        }

        public void AddCollision(GridCell cell)
        {
            _CollisionGrid[cell.CellIndexX, cell.CellIndexY] = true;
        }

        public void RemoveCollision(GridCell cell)
        {
            _CollisionGrid[cell.CellIndexX, cell.CellIndexY] = false;
        }

        public void AddObstacle(MonoBehaviour obstacle)
        {
            GridPlaceableObject gridPlaceableObject = obstacle as GridPlaceableObject;

            if (gridPlaceableObject == null)
            {
                Debug.LogError("AddObstacle requires object which implements IGridPlaceableObject interface!");
                return;
            }

            // Soldiers are never written into the obstacle grid here.
            if (obstacle is Soldier)
                return;

            var obstalceCoordiantes = new List<GridPoint>();
            GridCell cell = _Grid.GetClosestCell(obstacle.transform.position);
            int minX, maxX;
            _Grid.GetGridBoundsX(cell, gridPlaceableObject.GetGridSizeX(), out minX, out maxX);
            int minY, maxY;
            _Grid.GetGridBoundsY(cell, gridPlaceableObject.GetGridSizeY(), out minY, out maxY);

            // Bounds are half-open: cells minX to maxX-1 and minY to maxY-1 are claimed,
            // overwriting any earlier owner.
            for (int i = minX; i < maxX; i++)
            {
                for (int j = minY; j < maxY; j++)
                {
                    _ObstacleGrid[i, j].Object = obstacle;
                    obstalceCoordiantes.Add(new GridPoint(i, j));
                }
            }

            Cover cover = obstacle as Cover;

            if (cover != null)
            {
                // Each cover point claims its closest cell. If that cell lies inside the
                // footprint, the cover point replaces the cover's own claim.
                foreach (var coverPoint in cover.CoverPoints)
                {
                    cell = _Grid.GetClosestCell(coverPoint.transform.position);
                    _ObstacleGrid[cell.CellIndexX, cell.CellIndexY].Object = coverPoint;
                    obstalceCoordiantes.Add(new GridPoint(cell.CellIndexX, cell.CellIndexY));
                }
            }

            if (OnNavigationGridChanged != null)
            {
                OnNavigationGridChanged(obstacle.gameObject, obstalceCoordiantes);
            }
        }

        public void RemoveObstacle(MonoBehaviour obstacle)
        {
            GridPlaceableObject gridPlaceableObject = obstacle as GridPlaceableObject;

            if (gridPlaceableObject == null)
            {
                Debug.LogError("RemoveObstacle requires object which implements IGridPlaceableObject interface!");
                return;
            }

            if (obstacle is Soldier)
                return;

            var obstalceCoordiantes = new List<GridPoint>();

            GridCell cell = _Grid.GetClosestCell(obstacle.transform.position);
            int minX, maxX;
            _Grid.GetGridBoundsX(cell, gridPlaceableObject.GetGridSizeX(), out minX, out maxX);
            int minY, maxY;
            _Grid.GetGridBoundsY(cell, gridPlaceableObject.GetGridSizeY(), out minY, out maxY);

            for (int i = minX; i < maxX; i++)
            {
                for (int j = minY; j < maxY; j++)
                {
                    // Stops at the first footprint cell owned by another object. Cells already
                    // cleared stay cleared, and the cover points and change event are skipped.
                    if (_ObstacleGrid[i, j].Object != obstacle)
                        return;

                    _ObstacleGrid[i, j].Clear();
                    obstalceCoordiantes.Add(new GridPoint(i, j));
                }
            }

            Cover cover = obstacle as Cover;

            if (cover != null)
            {
                foreach (var coverPoint in cover.CoverPoints)
                {
                    cell = _Grid.GetClosestCell(coverPoint.transform.position);
                    _ObstacleGrid[cell.CellIndexX, cell.CellIndexY].Clear();
                    obstalceCoordiantes.Add(new GridPoint(cell.CellIndexX, cell.CellIndexY));
                }
            }

            if (OnNavigationGridChanged != null)
            {
                OnNavigationGridChanged(obstacle.gameObject, obstalceCoordiantes);
            }
        }

        /// <summary>
        /// A destination that holds a soldier is refused before any search runs.
        /// </summary>
        public bool FindPath(Soldier soldier, GridCell start, GridCell end, out Path path)
        {
            if (end.HasSoldier())
            {
                path = null;
                return false;
            }

            if (FindPath(soldier, start.CellIndexX, start.CellIndexY, end.CellIndexX, end.CellIndexY, out path))
            {
                // The start cell is the soldier's own, so SkipToNext makes the first destination
                // the following cell where that is allowed.
                path.SkipToNext();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts in the last column on the destination's row. If that fails, it tries rows
        /// alternating below and above with a growing offset, up to _Height away; for row 3 the
        /// order is 3, 4, 2, 5, 1 and so on. Rows where GetCell yields null are passed over, and
        /// the first path found wins.
        /// </summary>
        public bool FindSpawnPath(Soldier soldier, GridCell end, out Path path)
        {
            path = null;
            GridCell start = null;
            start = _Grid.GetCell(_Grid.GridSizeX - 1, end.CellIndexY);

            if (FindPath(soldier, start, end, out path))
                return true;

            var length = _Height;
            var offset = 1;

            while (length > 0)
            {
                start = _Grid.GetCell(_Grid.GridSizeX - 1, end.CellIndexY + offset);

                if (start != null && FindPath(soldier, start, end, out path))
                    return true;

                start = _Grid.GetCell(_Grid.GridSizeX - 1, end.CellIndexY - offset);

                if (start != null && FindPath(soldier, start, end, out path))
                    return true;

                offset++;
                length--;
            }

            return false;
        }

        /// <summary>
        /// Searches from the goal toward the start, so the node that reaches the start heads a
        /// chain leading to the goal. Out-of-bounds coordinates fail before any buffer is touched.
        /// </summary>
        private bool FindPath(Soldier soldier, int startx, int starty, int goalx, int goaly, out Path path)
        {
            path = null;

            if (TestWidthBounds(startx) == false)
                return false;

            if (TestHeightBounds(starty) == false)
                return false;

            if (TestWidthBounds(goalx) == false)
                return false;

            if (TestHeightBounds(goaly) == false)
                return false;

            _StartX = startx;
            _StartY = starty;

            // Clears what the previous search left in the shared buffers.
            Array.Clear(_Visit, 0, _Width * _Height);

            for (int i = 0; i < _Width + _Height; i++)
                _OpenList[i].Clear();

            _Best = _Width + _Height;

            // The goal has no parent and no obstacle holder, and it is not marked visited.
            Insert(null, goalx, goaly, null);
            Node node = GetBest();

            while (node != null)
            {
                // Popping the start node ends the search; node then heads the route.
                if (node.X == startx && node.Y == starty)
                    break;

                // Vertical and diagonal steps refuse Cover cells, so only horizontal steps enter
                // or leave cover.
                VisitDiagonal(soldier, node, node.X - 1, node.Y + 1); // Top Left
                VisitVertical(soldier, node, node.X, node.Y + 1); // Top
                VisitDiagonal(soldier, node, node.X + 1, node.Y + 1); // Top Right
                VisitHorizontal(soldier, node, node.X - 1, node.Y); // Left
                VisitHorizontal(soldier, node, node.X + 1, node.Y); // Right
                VisitDiagonal(soldier, node, node.X - 1, node.Y - 1); // Bottom Left
                VisitVertical(soldier, node, node.X, node.Y - 1); // Bottom
                VisitDiagonal(soldier, node, node.X + 1, node.Y - 1); // Bottom Right
                node = GetBest();
            }

            // The open list ran out before the start was reached.
            if (node == null)
            {
                Debug.LogWarning("No path found");
                return false;
            }

            path = new Path(_Grid, node);

            return true;
        }

        /// <summary>
        /// Horizontal steps skip the Cover test, so routes cross cover only along X. A cover point
        /// taken by another soldier blocks the step, as does a cell held by another soldier.
        /// </summary>
        private void VisitHorizontal(Soldier soldier, Node parent, int x, int y)
        {
            if (TestWidthBounds(x) == false)
                return;

            if (TestHeightBounds(y) == false)
                return;

            if (_Visit[x, y] == true)
                return;
            
            if (_CollisionGrid[x, y])
                return;
                        
            var obstacle = _ObstacleGrid[x, y];

            CoverPoint coverPoint = obstacle.Object as CoverPoint;

            if (coverPoint != null)
            {
                if (coverPoint.Occupier != null && coverPoint.Occupier != soldier)
                {
                    return;
                }
            }

            Soldier ssoldier = obstacle.Object as Soldier;

            if (ssoldier != null)
            {
                if (ssoldier != soldier)
                {
                    return;
                }
            }

            // A cell is marked only when inserted, so one refused from one direction can still be
            // reached later from another neighbour.
            _Visit[x, y] = true;
            Insert(parent, x, y, obstacle);
        }

        /// <summary>
        /// Besides the checks VisitHorizontal makes, refuses the step when either the parent cell
        /// or the target cell holds Cover.
        /// </summary>
        private void VisitDiagonal(Soldier soldier, Node parent, int x, int y)
        {
            if (TestWidthBounds(x) == false)
                return;

            if (TestHeightBounds(y) == false)
                return;

            if (_Visit[x, y])
                return;
            
            if (_CollisionGrid[x, y])
                return;

            Obstacle obstacle = _ObstacleGrid[parent.X, parent.Y];
            if (obstacle.Object is Cover)
                return;

            obstacle = _ObstacleGrid[x, y];
            
            if (obstacle.Object is Cover)
                return;

            CoverPoint coverPoint = obstacle.Object as CoverPoint;

            if (coverPoint != null)
            {
                if (coverPoint.Occupier != null && coverPoint.Occupier != soldier)
                {
                    return;
                }
            }

            Soldier ssoldier = obstacle.Object as Soldier;

            if (ssoldier != null)
            {
                if (ssoldier != soldier)
                {
                    return;
                }
            }

            _Visit[x, y] = true;
            Insert(parent, x, y, obstacle);
        }

        /// <summary>
        /// Applies the same rules as VisitDiagonal.
        /// </summary>
        private void VisitVertical(Soldier soldier, Node parent, int x, int y)
        {
            if (TestWidthBounds(x) == false)
                return;

            if (TestHeightBounds(y) == false)
                return;

            if (_Visit[x, y])
                return;
            
            if (_CollisionGrid[x, y])
                return;
            
            Obstacle obstacle = _ObstacleGrid[parent.X, parent.Y];
            if (obstacle.Object is Cover)
                return;

            obstacle = _ObstacleGrid[x, y];

            if (obstacle.Object is Cover)
                return;

            CoverPoint coverPoint = obstacle.Object as CoverPoint;

            if (coverPoint != null)
            {
                if (coverPoint.Occupier != null && coverPoint.Occupier != soldier)
                {
                    return;
                }
            }

            Soldier ssoldier = obstacle.Object as Soldier;

            if (ssoldier != null)
            {
                if (ssoldier != soldier)
                {
                    return;
                }
            }

            _Visit[x, y] = true;
            Insert(parent, x, y, obstacle);
        }

        /// <summary>
        /// Sorts by descending cost so each bucket's cheapest node sits at the end, where GetBest
        /// removes it without shifting the list.
        /// </summary>
        private static int CompareNodes(Node x, Node y)
        {
            if (x.Cost == y.Cost)
            {
                return 0;
            }
            else if (x.Cost < y.Cost)
            {
                return 1;
            }

            return -1;
        }

        private void Insert(Node parent, int x, int y, Obstacle obstacle)
        {
            // Cost is the distance to the start, not the distance travelled, which makes the
            // search greedy. With the start at (0,0), cell (4,3) has cost 5 and goes to bucket 5;
            // cell (1,1) has cost 1.414 and goes to bucket 1.
            float cost = Mathf.Sqrt((x - _StartX) * (x - _StartX) + (y - _StartY) * (y - _StartY));
            int j = (int)cost;
            _OpenList[j].Add(new Node(x, y, cost, parent, obstacle));
            // Each insert re-sorts its bucket so the cheapest node stays last.
            _OpenList[j].Sort(CompareNodes);

            if (j < _Best)
                _Best = j;
        }

        /// <summary>
        /// Pops the cheapest node of the lowest non-empty bucket. When that bucket empties, _Best
        /// moves up to the next non-empty bucket, or to Width+Height, after which null is returned.
        /// </summary>
        private Node GetBest()
        {
            if (_Best < _Width + _Height)
            {
                Node node = _OpenList[_Best][_OpenList[_Best].Count - 1];
                _OpenList[_Best].RemoveAt(_OpenList[_Best].Count - 1);

                if (_OpenList[_Best].Count == 0)
                {
                    while (_Best < (_Width + _Height))
                    {
                        if (_OpenList[_Best].Count > 0)
                            break;

                        _Best++;
                    }
                }

                return node;
            }

            return null;
        }

        private bool TestWidthBounds(int q)
        {
            if (q >= 0 && q < _Width)
                return true;

            return false;
        }

        private bool TestHeightBounds(int q)
        {
            if (q >= 0 && q < _Height)
                return true;

            return false;
        }
    }
}
