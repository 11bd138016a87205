/*
 * Keeps a two-dimensional array of GridCell objects laid out from the grid's transform, maps world
 * positions to cells, and tracks per-cell occupancy, disabling and power for the combat scene.
 * Most operations snap a world position to its closest cell, turn a footprint size into clamped
 * index ranges with GetGridBoundsX and GetGridBoundsY, and then loop over that rectangle. A single
 * mesh with one quad per cell draws the grid. Its colors and second UV channel live in CPU arrays
 * that are written by index and uploaded in Update only when a dirty flag is set. Temporary tints
 * from placement previews and the progressive grid are undone on the next Update, and range
 * highlights fade in and out, so callers must repeat those requests every frame. OnEnable must run
 * before any other call, since it allocates the cells, lists, mesh and placeholder event handlers.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;
using Quanolix.Utility;

namespace Our
{
	/// <summary>
	/// ExecuteInEditMode makes OnEnable, Update and OnDisable also run in the editor, so the cell
	/// array and preview mesh exist outside play mode; work meant only for play mode is guarded by
	/// Application.isPlaying.
	/// </summary>
	[ExecuteInEditMode]
	public class Grid : MonoBehaviour
	{
		/// <summary>
		/// Every conversion between world positions and indices, and every preview quad size,
		/// divides or multiplies by these two values, so both must be non-zero.
		/// </summary>
		[System.Serializable]
		public class CellDefinition
		{
			public float CellWorldSizeX; // The actual size that the cell has in world space
			public float CellWorldSizeZ; // The actual size that the cell has in world space
		}

		/// <summary>
		/// Predicate for GetOccupiers: it receives one occupier and the cell it was found in, and
		/// returning true adds that occupier to the result.
		/// </summary>
		public delegate bool OccupierMatchDelegate(MonoBehaviour occupier, GridCell gridCell);

		private const string TAG = "Grid: ";

		private const string prevObjName = "preview_objects";

		protected GridNavigation _GridNavigation;

		public CellDefinition CellInfo;

		public int GridSizeX;

		public int GridSizeY;

		public Vector2 SoldiersOnCellPositionOffset = Vector2.zero;

		/// <summary>
		/// When true, Update disables every column from the furthest enemy soldier back to column 0
		/// for one frame at a time; see HandleProgressiveGrid.
		/// </summary>
		public bool ProgressiveGrid = true;

		/// <summary>
		/// Checked every Update: turning it off clears the mesh triangles, and turning it back on
		/// rebuilds the whole mesh.
		/// </summary>
		public bool VisualizeGrid;

		/// <summary>
		/// Scales each quad relative to its cell: 1 makes neighbouring quads touch, smaller values
		/// leave gaps. It is only read when the mesh is rebuilt.
		/// </summary>
		public float GridVisualizatingCellScale = 1f;

		public Color OccupiedColor = Color.red;

		public Color FreeColor = Color.green;

		public Color DisabledColor = Color.white;

		public Color SelectingColorPlaceable = Color.green;

		public Color SelectingColorNotPlaceable = Color.red;

		/// <summary>
		/// Blend units per second for range highlights; a cell fades from 0 to 1 in 1 / speed
		/// seconds, e.g. 0.5 seconds at a speed of 2.
		/// </summary>
		public float RangeVisualizationBlendSpeed = 1f;

		/// <summary>
		/// Raised per cell by AddOccupier. OnEnable subscribes an empty handler to this and the
		/// three events below, so they can be invoked without a null check while the component is
		/// enabled.
		/// </summary>
		public OnCellLockDelegate OnCellLock;

		public OnCellUnlockDelegate OnCellUnlock;

		public OnCellDisabledDelegate OnCellDisabled;

		public OnCellEnabledDelegate OnCellEnabled;

		/// <summary>
		/// Cells whose color was changed this frame by a placement preview or the progressive grid.
		/// ResetGridForNextFrame recolors them from their real state and empties the list, so a
		/// cell may appear here more than once.
		/// </summary>
		protected List<GridCell> PlacementPreviewCells;

		/// <summary>
		/// Cells whose range highlight is active or still fading out; entries are unique because
		/// ActivateCellRangePreview checks Contains before adding.
		/// </summary>
		protected List<GridCell> RangePreviewCells;

		protected Mesh PreviewMesh;

		/// <summary>
		/// CPU copy of the mesh vertex colors, four entries per cell in the order built by
		/// ReBuildGridPreviewObjects; Update copies it to the mesh when ColorsChanged is set.
		/// </summary>
		protected Color[] PrevMeshColors;

		/// <summary>
		/// Indexed [x, y]: x columns step toward negative local x and y rows toward positive local
		/// z from the transform origin.
		/// </summary>
		protected GridCell[,] _Cells;

		/// <summary>
		/// CPU copy of the mesh uv2 channel; its x component carries each cell's range-highlight
		/// blend from 0 to 1.
		/// </summary>
		protected Vector2[] PrevMeshAdditionalVertexData;

		protected bool ColorsChanged;

		protected bool AdditionalDataChanged;

		/// <summary>
		/// Returns whichever Grid most recently ran OnEnable while a CombatSceneController existed.
		/// </summary>
		public static Grid GetActiveGrid()
		{
			return CombatSceneController.Get().ActiveGrid;
		}

		/// <summary>
		/// Null in edit mode, because Awake only creates the navigation while playing.
		/// </summary>
		public GridNavigation GridNavigation
		{
			get
			{
				return _GridNavigation;
			}
		}

		public GridCell[,] Cells
		{
			get
			{
				return _Cells;
			}
		}

		private void DummyOnCellEnabled(GridCell cell)
		{
		}

		private void DummyOnCellDisabled(GridCell cell)
		{
		}

		private void DummyOnCellLock(MonoBehaviour instigator, GridCell cell)
		{
		}

		private void DummyOnCellUnlock(MonoBehaviour instigator, GridCell cell)
		{
		}

		private void Awake()
		{
			if (Application.isPlaying)
			{
				_GridNavigation = new GridNavigation(this);
			}
		}

		/// <summary>
		/// Each enable allocates a fresh cell array, so occupancy, disabling and power stored in
		/// earlier cells are discarded.
		/// </summary>
		private void OnEnable()
		{
			CombatSceneController combatSceneController = CombatSceneController.Get();
			_Cells = new GridCell[GridSizeX, GridSizeY];
			PlacementPreviewCells = new List<GridCell>();
			RangePreviewCells = new List<GridCell>();
			// Must come before ReBuildGridPreviewObjects, which reads each cell's Offset to place
			// the quads.
			InitializeGrid();
			if (combatSceneController != null)
			{
				combatSceneController.ActiveGrid = this;
			}
			PreviewMesh = new Mesh();
			MeshFilter meshFilter = gameObject.GetOrAddComponent<MeshFilter>();
			meshFilter.mesh = PreviewMesh;
			MeshRenderer meshRenderer = gameObject.GetOrAddComponent<MeshRenderer>();
			Material material = Resources.Load("Materials/grid_material") as Material;
			// Clones the loaded material so changes made through this renderer do not alter the
			// shared asset.
			material = new Material(material);
			meshRenderer.material = material;
			meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
			meshRenderer.receiveShadows = false;
			meshRenderer.useLightProbes = false;
			meshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
			// Empty handlers keep each event non-null, since AddOccupier, RemoveOccupier,
			// DisableCells and EnableCells invoke them unchecked.
			OnCellLock += DummyOnCellLock;
			OnCellUnlock += DummyOnCellUnlock;
			OnCellDisabled += DummyOnCellDisabled;
			OnCellEnabled += DummyOnCellEnabled;
			ReBuildGridPreviewObjects();
			HandleGridVisualizationUpdates();
		}

		private void OnDisable()
		{
			// Runs before the handlers are removed; with VisualizeGrid off it clears the mesh
			// triangles.
			HandleGridVisualizationUpdates();
			OnCellLock -= DummyOnCellLock;
			OnCellUnlock -= DummyOnCellUnlock;
			OnCellDisabled -= DummyOnCellDisabled;
			OnCellEnabled -= DummyOnCellEnabled;
		}

		private void Update()
		{
			// The order matters: arrays changed since the last Update are uploaded first.
			// ResetGridForNextFrame and HandleProgressiveGrid then write the next set of changes,
			// which the following Update uploads.
			SnapExistingCovers();
			HandleGridVisualizationUpdates();
			if (ColorsChanged)
			{
				PreviewMesh.colors = PrevMeshColors;
				ColorsChanged = false;
			}
			if (AdditionalDataChanged)
			{
				PreviewMesh.uv2 = PrevMeshAdditionalVertexData;
				AdditionalDataChanged = false;
			}
			ResetGridForNextFrame();
			if (ProgressiveGrid)
			{
				HandleProgressiveGrid();
			}
		}

		private void OnDestroy()
		{
			Debug.Log("Grid: Destroyed");
		}

		/// <summary>
		/// Undoes last frame's temporary tints and advances range fades. Each previewed cell gets
		/// its real color back, with disabled taking precedence over free and free over occupied.
		/// Its progressive-grid flag is cleared here, so that flag lasts only until this point.
		/// </summary>
		private void ResetGridForNextFrame()
		{
			foreach (GridCell placementPreviewCell in PlacementPreviewCells)
			{
				if (placementPreviewCell.DisabledByActors)
				{
					SetPreviewMeshCellColor(placementPreviewCell.CellIndexX, placementPreviewCell.CellIndexY, DisabledColor);
				}
				else if (placementPreviewCell.IsEmpty())
				{
					SetPreviewMeshCellColor(placementPreviewCell.CellIndexX, placementPreviewCell.CellIndexY, FreeColor);
				}
				else if (placementPreviewCell.DisabledByActors || placementPreviewCell.DisabledByProgressiveGrid)
				{
					SetPreviewMeshCellColor(placementPreviewCell.CellIndexX, placementPreviewCell.CellIndexY, DisabledColor);
				}
				else
				{
					SetPreviewMeshCellColor(placementPreviewCell.CellIndexX, placementPreviewCell.CellIndexY, OccupiedColor);
				}
				placementPreviewCell.DisabledByProgressiveGrid = false;
			}
			PlacementPreviewCells.Clear();
			// Walks backwards so RemoveAt does not skip the next entry. A cell requested again
			// this frame fades toward 1, otherwise toward 0. Once it is inactive and at 0, its uv2
			// value is zeroed and it leaves the list. Example: speed 1 with 0.02 s frames takes 50
			// frames to reach full blend.
			for (int index = RangePreviewCells.Count - 1; index >= 0; index--)
			{
				GridCell gridCell = RangePreviewCells[index];
				if (!gridCell.RangePreviewActive && gridCell.RangePreviewBlend <= 0f)
				{
					SetPreviewMeshCellAdditionalData1(gridCell.CellIndexX, gridCell.CellIndexY, 0f);
					RangePreviewCells.RemoveAt(index);
				}
				else
				{
					if (gridCell.RangePreviewActive)
					{
						gridCell.RangePreviewBlend = Mathf.Min(gridCell.RangePreviewBlend + Time.deltaTime * RangeVisualizationBlendSpeed, 1f);
					}
					else
					{
						gridCell.RangePreviewBlend = Mathf.Max(gridCell.RangePreviewBlend - Time.deltaTime * RangeVisualizationBlendSpeed, 0f);
					}
					SetPreviewMeshCellAdditionalData1(gridCell.CellIndexX, gridCell.CellIndexY, gridCell.RangePreviewBlend);
				}
				// Cleared after use, so a highlight stays only if VisualizeSquareRange marks the
				// cell again before the next reset.
				gridCell.RangePreviewActive = false;
			}
		}

		/// <summary>
		/// Finds the enemy soldier furthest along Vector3.left from the grid origin and disables
		/// every cell in columns 0 through that soldier's column. Because columns grow toward
		/// negative x, this is the strip from the grid origin up to the soldier. Update calls this
		/// right after the reset that clears the flags, so the block is renewed every frame and
		/// placement checks made between frames see it.
		/// </summary>
		private void HandleProgressiveGrid()
		{
			if (!Application.isPlaying)
			{
				return;
			}
			Soldier furthestSoldierInDirection = GameObjectManager<Soldier, SoldierManager>.Get().GetFurthestSoldierInDirection(base.transform.position, Vector3.left, Team.Enemy);
			// Unity's overloaded comparison also treats a destroyed soldier as missing; with no
			// enemy found, nothing is disabled.
			if (!(furthestSoldierInDirection != null))
			{
				return;
			}
			GridCell closestCell = GetClosestCell(furthestSoldierInDirection.transform.position);
			for (int i = closestCell.CellIndexX; i >= 0; i--)
			{
				for (int j = 0; j < GridSizeY; j++)
				{
					GridCell gridCell = _Cells[i, j];
					gridCell.DisabledByProgressiveGrid = true;
					SetPreviewMeshCellColor(gridCell.CellIndexX, gridCell.CellIndexY, DisabledColor);
					PlacementPreviewCells.Add(gridCell);
				}
			}
		}

		private void HandleGridVisualizationUpdates()
		{
			if (VisualizeGrid)
			{
				// Submesh 0 without triangles means the grid was hidden. Showing it again needs a
				// full rebuild, which also resets all colors and blend data from the current cell
				// state.
				if (PreviewMesh.GetTopology(0) != MeshTopology.Triangles || PreviewMesh.GetTriangles(0).Length == 0)
				{
					ReBuildGridPreviewObjects();
				}
			}
			else
			{
				PreviewMesh.triangles = new int[0];
			}
		}

		/// <summary>
		/// Marks the cell for highlighting this frame. Returns true only when the cell was not
		/// already in RangePreviewCells; the flag is set either way.
		/// </summary>
		protected bool ActivateCellRangePreview(GridCell cell)
		{
			cell.RangePreviewActive = true;
			if (RangePreviewCells.Contains(cell))
			{
				return false;
			}
			RangePreviewCells.Add(cell);
			return true;
		}

		public bool AddCustomVisualization(GridCell cell, Vector2 atlasUVStart, Vector2 atlasUVEnd, Color color)
		{
			return true;
		}

		/// <summary>
		/// Highlights a square 2r+1 cells wide around the cell closest to origin, leaving out that
		/// cell itself. With gridRangeX 2 and center column 5, the size of 5 gives columns 3
		/// through 7. It must be called every frame to keep the highlight.
		/// </summary>
		protected void VisualizeSquareRange(Vector3 origin, int gridRangeX, int gridRangeY, Color color)
		{
			GridCell closestCell = GetClosestCell(origin);
			int rangeSizeX = gridRangeX * 2 + 1;
			int rangeSizeY = gridRangeY * 2 + 1;
			GetGridBoundsX(closestCell, rangeSizeX, out var startIndex, out var endIndex);
			GetGridBoundsY(closestCell, rangeSizeY, out var startIndex2, out var endIndex2);
			for (int i = startIndex; i < endIndex; i++)
			{
				for (int y = endIndex2 - 1; y >= startIndex2; y--)
				{
					GridCell gridCell = Cells[i, y];
					ActivateCellRangePreview(gridCell);
				}
			}
			// Cleared after the loop, so the center cell stays in RangePreviewCells but fades out
			// instead of in.
			closestCell.RangePreviewActive = false;
		}

		/// <summary>
		/// Builds one quad per cell at local height 0, numbering cells row by row (y outer, x
		/// inner). Quad k therefore uses vertices 4k to 4k+3, with k = y * GridSizeX + x, the same
		/// formula the SetPreviewMeshCell methods use. Corners go (-x,-z), (+x,-z), (-x,+z),
		/// (+x,+z), and the triangles 0-2-1 and 2-3-1 cover the quad.
		/// </summary>
		private void ReBuildGridPreviewObjects()
		{
			Vector3[] vertices = new Vector3[GridSizeX * GridSizeY * 4];
			PrevMeshColors = new Color[GridSizeX * GridSizeY * 4];
			int[] triangles = new int[GridSizeX * GridSizeY * 6];
			Vector2[] uvs = new Vector2[GridSizeX * GridSizeY * 4];
			Vector3[] normals = new Vector3[GridSizeX * GridSizeY * 4];
			PrevMeshAdditionalVertexData = new Vector2[GridSizeX * GridSizeY * 4];
			float cellWorldSizeX = CellInfo.CellWorldSizeX;
			float cellWorldSizeZ = CellInfo.CellWorldSizeZ;
			float halfCellSizeX = cellWorldSizeX / 2f * GridVisualizatingCellScale;
			float halfCellSizeZ = cellWorldSizeZ / 2f * GridVisualizatingCellScale;
			int cellIndex = 0;
			for (int i = 0; i < GridSizeY; i++)
			{
				for (int j = 0; j < GridSizeX; j++)
				{
					int vertexIndex = 4 * cellIndex;
					Vector3 offset = _Cells[j, i].Offset;
					vertices[vertexIndex] = new Vector3(offset.x - halfCellSizeX, 0f, offset.z - halfCellSizeZ);
					vertices[vertexIndex + 1] = new Vector3(offset.x + halfCellSizeX, 0f, offset.z - halfCellSizeZ);
					vertices[vertexIndex + 2] = new Vector3(offset.x - halfCellSizeX, 0f, offset.z + halfCellSizeZ);
					vertices[vertexIndex + 3] = new Vector3(offset.x + halfCellSizeX, 0f, offset.z + halfCellSizeZ);
					// Initial colors follow the cell state, checking disabled before free before
					// occupied; uv2 starts at 0, which drops any range blend.
					if (_Cells[j, i].DisabledByActors)
					{
						PrevMeshColors[vertexIndex] = DisabledColor;
						PrevMeshColors[vertexIndex + 1] = DisabledColor;
						PrevMeshColors[vertexIndex + 2] = DisabledColor;
						PrevMeshColors[vertexIndex + 3] = DisabledColor;
					}
					else if (_Cells[j, i].IsEmpty())
					{
						PrevMeshColors[vertexIndex] = FreeColor;
						PrevMeshColors[vertexIndex + 1] = FreeColor;
						PrevMeshColors[vertexIndex + 2] = FreeColor;
						PrevMeshColors[vertexIndex + 3] = FreeColor;
					}
					else
					{
						PrevMeshColors[vertexIndex] = OccupiedColor;
						PrevMeshColors[vertexIndex + 1] = OccupiedColor;
						PrevMeshColors[vertexIndex + 2] = OccupiedColor;
						PrevMeshColors[vertexIndex + 3] = OccupiedColor;
					}
					uvs[vertexIndex] = new Vector2(0f, 0f);
					uvs[vertexIndex + 1] = new Vector2(1f, 0f);
					uvs[vertexIndex + 2] = new Vector2(0f, 1f);
					uvs[vertexIndex + 3] = new Vector2(1f, 1f);
					PrevMeshAdditionalVertexData[vertexIndex] = new Vector2(0f, 0f);
					PrevMeshAdditionalVertexData[vertexIndex + 1] = new Vector2(0f, 0f);
					PrevMeshAdditionalVertexData[vertexIndex + 2] = new Vector2(0f, 0f);
					PrevMeshAdditionalVertexData[vertexIndex + 3] = new Vector2(0f, 0f);
					triangles[cellIndex * 6] = vertexIndex;
					triangles[cellIndex * 6 + 1] = vertexIndex + 2;
					triangles[cellIndex * 6 + 2] = vertexIndex + 1;
					triangles[cellIndex * 6 + 3] = vertexIndex + 2;
					triangles[cellIndex * 6 + 4] = vertexIndex + 3;
					triangles[cellIndex * 6 + 5] = vertexIndex + 1;
					normals[vertexIndex] = Vector3.up;
					normals[vertexIndex + 1] = Vector3.up;
					normals[vertexIndex + 2] = Vector3.up;
					normals[vertexIndex + 3] = Vector3.up;
					cellIndex++;
				}
			}
			// Vertices are assigned before triangles so that the triangle indices refer to an
			// existing vertex buffer.
			PreviewMesh.vertices = vertices;
			PreviewMesh.colors = PrevMeshColors;
			PreviewMesh.uv = uvs;
			PreviewMesh.triangles = triangles;
			PreviewMesh.normals = normals;
			PreviewMesh.uv2 = PrevMeshAdditionalVertexData;
		}

		/// <summary>
		/// Example: with GridSizeX 10, cell (3, 2) is quad 23 and uses color entries 92 to 95. The
		/// indices are not checked. ColorsChanged makes the next Update upload the array.
		/// </summary>
		protected void SetPreviewMeshCellColor(int IndexX, int IndexY, Color color)
		{
			int vertexIndex = 4 * (IndexY * GridSizeX + IndexX);
			PrevMeshColors[vertexIndex] = color;
			PrevMeshColors[vertexIndex + 1] = color;
			PrevMeshColors[vertexIndex + 2] = color;
			PrevMeshColors[vertexIndex + 3] = color;
			ColorsChanged = true;
		}

		/// <summary>
		/// Writes only the x component of uv2 and leaves y untouched; AdditionalDataChanged
		/// schedules the upload.
		/// </summary>
		protected void SetPreviewMeshCellAdditionalData1(int IndexX, int IndexY, float newValue)
		{
			int vertexIndex = 4 * (IndexY * GridSizeX + IndexX);
			PrevMeshAdditionalVertexData[vertexIndex].x = newValue;
			PrevMeshAdditionalVertexData[vertexIndex + 1].x = newValue;
			PrevMeshAdditionalVertexData[vertexIndex + 2].x = newValue;
			PrevMeshAdditionalVertexData[vertexIndex + 3].x = newValue;
			AdditionalDataChanged = true;
		}

		/// <summary>
		/// Cell (i, j) sits at local x = -i * CellWorldSizeX and z = j * CellWorldSizeZ, so the
		/// grid extends from the transform toward -x and +z. With 2 by 2 cells, (3, 1) lies at (-6,
		/// 0, 2).
		/// </summary>
		private void InitializeGrid()
		{
			for (int i = 0; i < GridSizeX; i++)
			{
				for (int j = 0; j < GridSizeY; j++)
				{
					Vector3 offset = Vector3.zero;
					offset.x = (0f - CellInfo.CellWorldSizeX) * (float)i;
					offset.y = 0f;
					offset.z = CellInfo.CellWorldSizeZ * (float)j;
					_Cells[i, j] = new GridCell(this, i, j, offset);
				}
			}
		}

		/// <summary>
		/// End indices are exclusive. Each tinted cell is queued in PlacementPreviewCells so the
		/// next reset restores it.
		/// </summary>
		protected void SetPreviewMeshCellsColor(int startIdxX, int endIdxX, int startIdxY, int endIdxY, Color color)
		{
			for (int i = startIdxX; i < endIdxX; i++)
			{
				for (int j = startIdxY; j < endIdxY; j++)
				{
					SetPreviewMeshCellColor(i, j, color);
					PlacementPreviewCells.Add(_Cells[i, j]);
				}
			}
		}

		/// <summary>
		/// Scales the cell size by lossyScale, moves from the center of cell (0, 0) to its outer
		/// corner, then to the middle of the whole grid. Example: 1 by 1 cells, a 4 by 3 grid, unit
		/// scale and the transform at the origin give corner (0.5, 0, -0.5), size (4, 0, 3) and
		/// center (-1.5, 0, 1).
		/// </summary>
		public Bounds GetWorldSpaceBounds()
		{
			Vector3 vector = new Vector3(CellInfo.CellWorldSizeX * base.transform.lossyScale.x, 0f, CellInfo.CellWorldSizeZ * base.transform.lossyScale.z);
			Vector3 size = Vector3.zero;
			size.x = GridSizeX * vector.x;
			size.z = GridSizeY * vector.z;
			Vector3 position = base.transform.position;
			position.x += vector.x * 0.5f;
			position.z -= vector.z * 0.5f;
			Vector3 center = position;
			center.x -= size.x * 0.5f;
			center.z += size.z * 0.5f;
			return new Bounds(center, size);
		}

		public Vector3 GetCellWorldPos(int posX, int posY)
		{
			return _Cells[posX, posY].GetWorldPos();
		}

		/// <summary>
		/// Returns the unscaled local offset stored by InitializeGrid.
		/// </summary>
		public Vector3 GetCellLocalPos(int posX, int posY)
		{
			return _Cells[posX, posY].Offset;
		}

		/// <summary>
		/// True if the footprint would be clipped on X; Y is only checked when X fits. The index
		/// outputs are discarded.
		/// </summary>
		public bool IsOutOfBounds(GridCell centerCell, float gridSizeX, float gridSizeY)
		{
			bool result = GetGridBoundsX(centerCell, gridSizeX, out var startIndex, out var endIndex);
			if (!result)
			{
				result = GetGridBoundsY(centerCell, gridSizeY, out startIndex, out endIndex);
			}
			return result;
		}

		/// <summary>
		/// Turns a footprint of gridSize cells centered on centerCell into a half-open range
		/// [startIndex, endIndex), clamped to the grid, and returns true if it had to clamp. The
		/// start subtracts floor(size/2). The end adds size/2 plus 0.01, rounded; the 0.01 is
		/// needed because Mathf.RoundToInt rounds .5 to the even number. So size 1 covers only the
		/// center, size 5 gives 2.51 and covers center-2 to center+2, size 2 covers center-1 and
		/// center, and size 0 is empty.
		/// </summary>
		public bool GetGridBoundsX(GridCell centerCell, float gridSize, out int startIndex, out int endIndex)
		{
			bool result = false;
			startIndex = centerCell.CellIndexX - (int)(gridSize / 2f);
			if (startIndex < 0)
			{
				startIndex = 0;
				result = true;
			}
			endIndex = centerCell.CellIndexX + Mathf.RoundToInt(gridSize / 2f + 0.01f);
			if (endIndex > GridSizeX)
			{
				endIndex = GridSizeX;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Same computation as GetGridBoundsX, applied to the Y index and clamped to GridSizeY.
		/// </summary>
		public bool GetGridBoundsY(GridCell centerCell, float gridSize, out int startIndex, out int endIndex)
		{
			bool result = false;
			startIndex = centerCell.CellIndexY - (int)(gridSize / 2f);
			if (startIndex < 0)
			{
				startIndex = 0;
				result = true;
			}
			endIndex = centerCell.CellIndexY + Mathf.RoundToInt(gridSize / 2f + 0.01f);
			if (endIndex > GridSizeY)
			{
				endIndex = GridSizeY;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Computes exactly what GetGridBoundsY computes.
		/// </summary>
		public bool GetFullFitGridBoundsY(GridCell centerCell, float gridSize, out int startIndex, out int endIndex)
		{
			bool result = false;
			startIndex = centerCell.CellIndexY - (int)(gridSize / 2f);
			if (startIndex < 0)
			{
				startIndex = 0;
				result = true;
			}
			endIndex = centerCell.CellIndexY + Mathf.RoundToInt(gridSize / 2f + 0.01f);
			if (endIndex > GridSizeY)
			{
				endIndex = GridSizeY;
				result = true;
			}
			return result;
		}

		public void VisualizeSpecialAbilityRange(Vector3 origin, int gridRangeX, int gridRangeY, Texture icon)
		{
			VisualizeSquareRange(origin, gridRangeX, gridRangeY, UnityEngine.Color.white);
		}

		/// <summary>
		/// Both positions are snapped with GetClosestCell first, so positions off the grid are
		/// measured from the nearest edge cell.
		/// </summary>
		public void GetGridDistance(Vector3 worldPos1, Vector3 worldPos2, out int distanceX, out int distanceY)
		{
			GridCell closestCell = GetClosestCell(worldPos1);
			GridCell closestCell2 = GetClosestCell(worldPos2);
			GridUtils.GetGridDistance(closestCell, closestCell2, out distanceX, out distanceY);
		}

		public int GetGridDistance(Vector3 worldPos1, Vector3 worldPos2)
		{
			GridCell closestCell = GetClosestCell(worldPos1);
			GridCell closestCell2 = GetClosestCell(worldPos2);
			return GridUtils.GetGridDistance(closestCell, closestCell2);
		}

		public int GetGridDistance(GridCell cell1, GridCell cell2)
		{
			return GridUtils.GetGridDistance(cell1, cell2);
		}

		/// <summary>
		/// The distance arguments reach GetGridBoundsX and GetGridBoundsY as footprint sizes. A
		/// value of 3 therefore returns the cells from one below to one above the center on that
		/// axis, not a radius of 3.
		/// </summary>
		public List<GridCell> GetCellsInRange(GridCell center, int gridDistanceX, int gridDistanceY)
		{
			GridCell centerCell = center;
			List<GridCell> list = new List<GridCell>();
			GetGridBoundsX(centerCell, gridDistanceX, out var startIndex, out var endIndex);
			GetGridBoundsY(centerCell, gridDistanceY, out var startIndex2, out var endIndex2);
			for (int i = startIndex; i < endIndex; i++)
			{
				for (int j = startIndex2; j < endIndex2; j++)
				{
					list.Add(_Cells[i, j]);
				}
			}
			return list;
		}

		/// <summary>
		/// Skips cells that are empty and hold no trap, and collects the game objects from all six
		/// layers of the rest. AddWithoutDuplicate is used for every add, because an object
		/// covering several cells appears in each of them.
		/// </summary>
		public List<GameObject> GetAllOccupiers()
		{
			List<GameObject> list = new List<GameObject>();
			for (int i = 0; i < GridSizeX; i++)
			{
				for (int j = 0; j < GridSizeY; j++)
				{
					if (Cells[i, j].IsEmpty() && !Cells[i, j].HasTrap())
					{
						continue;
					}
					foreach (MonoBehaviour occupier in Cells[i, j].CoverLayer.Occupiers)
					{
						list.AddWithoutDuplicate(occupier.gameObject);
					}
					foreach (MonoBehaviour occupier2 in Cells[i, j].CoverPointLayer.Occupiers)
					{
						list.AddWithoutDuplicate(occupier2.gameObject);
					}
					foreach (MonoBehaviour occupier3 in Cells[i, j].PowerSupplyLayer.Occupiers)
					{
						list.AddWithoutDuplicate(occupier3.gameObject);
					}
					foreach (MonoBehaviour occupier4 in Cells[i, j].SoldierLayer.Occupiers)
					{
						list.AddWithoutDuplicate(occupier4.gameObject);
					}
					foreach (MonoBehaviour occupier5 in Cells[i, j].TurretLayer.Occupiers)
					{
						list.AddWithoutDuplicate(occupier5.gameObject);
					}
					foreach (MonoBehaviour occupier6 in Cells[i, j].TrapLayer.Occupiers)
					{
						list.AddWithoutDuplicate(occupier6.gameObject);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Bounds are inclusive and clamped, so radius 1 gives a 3 by 3 box. The predicate ignores
		/// the cell it is given and tests the cell closest to the occupier's own transform, so a
		/// large occupier matches only if its position lies in the box.
		/// </summary>
		public List<MonoBehaviour> GetOccupiersWithinRealRange(int centerCellX, int centerCellY, int radiusX, int radiusY)
		{
			int minX = System.Math.Max(0, centerCellX - radiusX);
			int maxX = System.Math.Min(GridSizeX - 1, centerCellX + radiusX);
			int minY = System.Math.Max(0, centerCellY - radiusY);
			int maxY = System.Math.Min(GridSizeY - 1, centerCellY + radiusY);
			return GetOccupiers(delegate(MonoBehaviour targetBehaviour, GridCell movementDestinationCell)
			{
				GridCell closestCell = GetClosestCell(targetBehaviour.transform.position);
				return minX <= closestCell.CellIndexX && closestCell.CellIndexX <= maxX && minY <= closestCell.CellIndexY && closestCell.CellIndexY <= maxY;
			});
		}

		public List<MonoBehaviour> GetOccupiersWithinRealRange(int centerCellX, int centerCellY, int radius)
		{
			return GetOccupiersWithinRealRange(centerCellX, centerCellY, radius, radius);
		}

		public List<MonoBehaviour> GetOccupiersWithinRealRange(GridCell centerCell, int radius)
		{
			return GetOccupiersWithinRealRange(centerCell.CellIndexX, centerCell.CellIndexY, radius, radius);
		}

		/// <summary>
		/// Visits every non-empty cell and tests the occupiers of five layers; the trap layer is
		/// not searched. Each typed foreach casts its elements, so each layer must hold only that
		/// type or an InvalidCastException is thrown.
		/// </summary>
		public List<MonoBehaviour> GetOccupiers(OccupierMatchDelegate match)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			for (int i = 0; i < GridSizeX; i++)
			{
				for (int j = 0; j < GridSizeY; j++)
				{
					if (!Cells[i, j].IsEmpty())
					{
						GridCell gridCell = Cells[i, j];
						foreach (Cover occupier in Cells[i, j].CoverLayer.Occupiers)
						{
							if (match(occupier, gridCell))
							{
								list.AddWithoutDuplicate(occupier);
							}
						}
						foreach (CoverPoint occupier2 in Cells[i, j].CoverPointLayer.Occupiers)
						{
							if (match(occupier2, gridCell))
							{
								list.AddWithoutDuplicate(occupier2);
							}
						}
						foreach (PowerGeneratorBase occupier3 in Cells[i, j].PowerSupplyLayer.Occupiers)
						{
							if (match(occupier3, gridCell))
							{
								list.AddWithoutDuplicate(occupier3);
							}
						}
						foreach (Soldier occupier4 in Cells[i, j].SoldierLayer.Occupiers)
						{
							if (match(occupier4, gridCell))
							{
								list.AddWithoutDuplicate(occupier4);
							}
						}
						foreach (TurretBase occupier5 in Cells[i, j].TurretLayer.Occupiers)
						{
							if (match(occupier5, gridCell))
							{
								list.AddWithoutDuplicate(occupier5);
							}
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Sums EnergyStrength over a footprint of gridDistanceX by gridDistanceY cells around the
		/// closest cell, so overlapping generators add up.
		/// </summary>
		public int GetPowerInCells(Vector3 worldPositionCenter, int gridDistanceX, int gridDistanceY)
		{
			GridCell closestCell = GetClosestCell(worldPositionCenter);
			GetGridBoundsX(closestCell, gridDistanceX, out var startIndex, out var endIndex);
			GetGridBoundsY(closestCell, gridDistanceY, out var startIndex2, out var endIndex2);
			int power = 0;
			for (int i = startIndex; i < endIndex; i++)
			{
				for (int j = startIndex2; j < endIndex2; j++)
				{
					power += _Cells[i, j].EnergyStrength;
				}
			}
			return power;
		}

		/// <summary>
		/// Returns 0 when the range is empty or no cell has a positive EnergyStrength.
		/// </summary>
		public int GetMaxPowerInCells(Vector3 worldPositionCenter, int gridDistanceX, int gridDistanceY)
		{
			GridCell closestCell = GetClosestCell(worldPositionCenter);
			GetGridBoundsX(closestCell, gridDistanceX, out var startIndex, out var endIndex);
			GetGridBoundsY(closestCell, gridDistanceY, out var startIndex2, out var endIndex2);
			int maxPower = 0;
			for (int i = startIndex; i < endIndex; i++)
			{
				for (int j = startIndex2; j < endIndex2; j++)
				{
					if (_Cells[i, j].EnergyStrength > maxPower)
					{
						maxPower = _Cells[i, j].EnergyStrength;
					}
				}
			}
			return maxPower;
		}

		/// <summary>
		/// Adds the occupier to every cell of its footprint and raises OnCellLock for each of them.
		/// A disabled cell is tinted as disabled and an occupied one as occupied; a cell that still
		/// reports empty keeps its previous color.
		/// </summary>
		public void AddOccupier(MonoBehaviour occupier, Vector3 worldPosition, int gridDistanceX, int gridDistanceY)
		{
			GridCell closestCell = GetClosestCell(worldPosition);
			GetGridBoundsX(closestCell, gridDistanceX, out var startIndex, out var endIndex);
			GetGridBoundsY(closestCell, gridDistanceY, out var startIndex2, out var endIndex2);
			for (int i = startIndex; i < endIndex; i++)
			{
				for (int j = startIndex2; j < endIndex2; j++)
				{
					GridCell gridCell = _Cells[i, j];
					gridCell.AddOccupier(occupier);
					if (_Cells[i, j].DisabledByActors)
					{
						SetPreviewMeshCellColor(i, j, DisabledColor);
					}
					else if (!gridCell.IsEmpty())
					{
						SetPreviewMeshCellColor(i, j, OccupiedColor);
					}
					OnCellLock(occupier, gridCell);
				}
			}
		}

		/// <summary>
		/// Adds the generator's power to each cell in its RangeX by RangeY footprint around
		/// centerCell. The power-grid changed event is raised once, and only when at least one cell
		/// was inside the range.
		/// </summary>
		public void AddPowerToGridCells(GridCell centerCell, PowerGeneratorBase powerGenerator)
		{
			bool changed = false;
			GetGridBoundsX(centerCell, powerGenerator.RangeX, out var startIndex, out var endIndex);
			GetGridBoundsY(centerCell, powerGenerator.RangeY, out var startIndex2, out var endIndex2);
			for (int i = startIndex; i < endIndex; i++)
			{
				for (int j = startIndex2; j < endIndex2; j++)
				{
					GridCell gridCell = _Cells[i, j];
					gridCell.EnergyStrength += powerGenerator.CachedGeneratorProperties._Power;
					changed = true;
				}
			}
			if (changed)
			{
				CombatSceneDelegates.Get().GridOnPowerGridStateChanged();
			}
		}

		/// <summary>
		/// Each cell is floored at 0, so removing more than was added never leaves a negative
		/// strength. To reduce the same cells that the add raised, pass the same center cell and a
		/// generator with the same ranges.
		/// </summary>
		public void RemovePowerFromGridCells(GridCell centerCell, PowerGeneratorBase powerGenerator)
		{
			bool changed = false;
			GetGridBoundsX(centerCell, powerGenerator.RangeX, out var startIndex, out var endIndex);
			GetGridBoundsY(centerCell, powerGenerator.RangeY, out var startIndex2, out var endIndex2);
			for (int i = startIndex; i < endIndex; i++)
			{
				for (int j = startIndex2; j < endIndex2; j++)
				{
					GridCell gridCell = _Cells[i, j];
					gridCell.EnergyStrength = Mathf.Max(0, gridCell.EnergyStrength - powerGenerator.CachedGeneratorProperties._Power);
					changed = true;
				}
			}
			if (changed)
			{
				CombatSceneDelegates.Get().GridOnPowerGridStateChanged();
			}
		}

		/// <summary>
		/// Only cells that are empty after the removal are recolored and raise OnCellUnlock; a cell
		/// that still holds another occupier keeps its color.
		/// </summary>
		public void RemoveOccupier(MonoBehaviour occupier, Vector3 worldPosition, int gridSizeX, int gridSizeY)
		{
			GridCell closestCell = GetClosestCell(worldPosition);
			GetGridBoundsX(closestCell, gridSizeX, out var startIndex, out var endIndex);
			GetGridBoundsY(closestCell, gridSizeY, out var startIndex2, out var endIndex2);
			for (int i = startIndex; i < endIndex; i++)
			{
				for (int j = startIndex2; j < endIndex2; j++)
				{
					GridCell gridCell = _Cells[i, j];
					gridCell.RemoveOccupier(occupier);
					if (gridCell.IsEmpty())
					{
						if (gridCell.DisabledByActors)
						{
							SetPreviewMeshCellColor(gridCell.CellIndexX, gridCell.CellIndexY, DisabledColor);
						}
						else
						{
							SetPreviewMeshCellColor(gridCell.CellIndexX, gridCell.CellIndexY, FreeColor);
						}
						OnCellUnlock(occupier, gridCell);
					}
				}
			}
		}

		/// <summary>
		/// Recolors the cell and raises OnCellDisabled only when GridCell.DisableCell returns true
		/// for that cell.
		/// </summary>
		public void DisableCells(MonoBehaviour instigator, Vector3 worldPosition, int gridDistanceX, int gridDistanceY)
		{
			GridCell closestCell = GetClosestCell(worldPosition);
			GetGridBoundsX(closestCell, gridDistanceX, out var startIndex, out var endIndex);
			GetGridBoundsY(closestCell, gridDistanceY, out var startIndex2, out var endIndex2);
			for (int i = startIndex; i < endIndex; i++)
			{
				for (int j = startIndex2; j < endIndex2; j++)
				{
					GridCell gridCell = _Cells[i, j];
					if (gridCell.DisableCell(instigator))
					{
						SetPreviewMeshCellColor(i, j, DisabledColor);
						OnCellDisabled(gridCell);
					}
				}
			}
		}

		/// <summary>
		/// Inclusive corner rectangle. X runs downward because higher X indices lie further toward
		/// -x, so bottomLeftX must be greater than or equal to topRightX. The indices are not
		/// checked and must lie inside the grid.
		/// </summary>
		public void DisableCells(MonoBehaviour instigator, int bottomLeftX, int bottomLeftY, int topRightX, int topRightY)
		{
			for (int i = bottomLeftX; i >= topRightX; i--)
			{
				for (int j = bottomLeftY; j <= topRightY; j++)
				{
					GridCell gridCell = _Cells[i, j];
					if (gridCell.DisableCell(instigator))
					{
						SetPreviewMeshCellColor(i, j, DisabledColor);
						OnCellDisabled(gridCell);
					}
				}
			}
		}

		/// <summary>
		/// Releases the instigator's hold on every cell of the grid. Each cell not disabled
		/// afterwards is recolored from its occupancy and raises OnCellEnabled, including cells
		/// that were never disabled.
		/// </summary>
		public void EnableCells(MonoBehaviour instigator)
		{
			for (int i = 0; i < GridSizeX; i++)
			{
				for (int j = 0; j < GridSizeY; j++)
				{
					GridCell gridCell = _Cells[i, j];
					gridCell.EnableCell(instigator);
					if (!gridCell.DisabledByActors)
					{
						if (gridCell.IsEmpty())
						{
							SetPreviewMeshCellColor(i, j, FreeColor);
						}
						else
						{
							SetPreviewMeshCellColor(i, j, OccupiedColor);
						}
						OnCellEnabled(gridCell);
					}
				}
			}
		}

		/// <summary>
		/// Unclamped cell index for a position. Offsets on the +x side of the transform are forced
		/// to 0 first, so idxX is never negative. Example with 2 by 2 cells: offset (-5.2, 0, 3.9)
		/// gives idxX = -round(-2.6) = 3 and idxY = round(1.95) = 2.
		/// </summary>
		public void GetVirtualClosestCellIndex(Vector3 position, out int idxX, out int idxY)
		{
			Vector3 vector = position - base.transform.position;
			vector.x = Mathf.Min(vector.x, 0f);
			idxX = -Mathf.RoundToInt(vector.x / CellInfo.CellWorldSizeX);
			idxY = Mathf.RoundToInt(vector.z / CellInfo.CellWorldSizeZ);
		}

		/// <summary>
		/// Clamps to the grid, so positions outside it return the nearest edge cell instead of
		/// failing.
		/// </summary>
		public GridCell GetClosestCell(Vector3 position)
		{
			GetVirtualClosestCellIndex(position, out var idxX, out var idxY);
			int cellIndexX = Mathf.Clamp(idxX, 0, GridSizeX - 1);
			int cellIndexY = Mathf.Clamp(idxY, 0, GridSizeY - 1);
			return _Cells[cellIndexX, cellIndexY];
		}

		/// <summary>
		/// Since idxX cannot go negative, positions past the +x side of the transform count as
		/// column 0 and are not reported as out of bounds.
		/// </summary>
		public bool IsOutOfBounds(Vector3 position)
		{
			GetVirtualClosestCellIndex(position, out var idxX, out var idxY);
			if (idxX < 0 || idxX >= GridSizeX || idxY < 0 || idxY >= GridSizeY)
			{
				return true;
			}
			return false;
		}

		public bool IsValidCellIndex(int cellIndexX, int cellIndexY)
		{
			if (cellIndexX < 0 || cellIndexX >= GridSizeX || cellIndexY < 0 || cellIndexY >= GridSizeY)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Walks from the closest cell one step at a time along the direction, each component
		/// clamped to -1..1, and returns the first empty cell. If the edge is reached first, the
		/// last cell inside the grid is returned with a warning.
		/// </summary>
		public GridCell GetFirstEmptyCell(Vector3 position, int directionX, int directionY)
		{
			directionX = Mathf.Clamp(directionX, -1, 1);
			directionY = Mathf.Clamp(directionY, -1, 1);
			GridCell closestCell = GetClosestCell(position);
			GridCell gridCell = closestCell;
			int step = 0;
			int indexX = closestCell.CellIndexX;
			int indexY = closestCell.CellIndexY;
			while (indexX < GridSizeX && indexX >= 0 && indexY < GridSizeY && indexY >= 0)
			{
				gridCell = Cells[indexX, indexY];
				if (gridCell.IsEmpty())
				{
					return gridCell;
				}
				step++;
				indexX = closestCell.CellIndexX + step * directionX;
				indexY = closestCell.CellIndexY + step * directionY;
			}
			if (!gridCell.IsEmpty())
			{
				Debug.LogWarning("Grid: No empty cell found in specified direction.");
			}
			return gridCell;
		}

		/// <summary>
		/// Columns minGridIndex through maxGridIndex are inclusive and not bounds-checked.
		/// Team.Undefined accepts any team, and the bool cast on the Unity object skips a missing
		/// or destroyed soldier.
		/// </summary>
		public List<GridCell> GetSoldierCellList(Team team, int minGridIndex, int maxGridIndex)
		{
			List<GridCell> list = new List<GridCell>();
			for (int i = minGridIndex; i <= maxGridIndex; i++)
			{
				for (int j = 0; j < GridSizeY; j++)
				{
					if (_Cells[i, j].IsEmpty())
					{
						continue;
					}
					Soldier firstOccupier = _Cells[i, j].SoldierLayer.GetFirstOccupier();
					if ((bool)firstOccupier && (team == Team.Undefined || firstOccupier.Team == team))
					{
						list.Add(_Cells[i, j]);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Out-of-range indices are logged and then clamped, so a cell position is always returned.
		/// </summary>
		public Vector3 GetCellPosition(int x, int y)
		{
			if (x < 0 || y < 0 || x >= GridSizeX || y >= GridSizeY)
			{
				Debug.LogWarning("Grid: Index out of bounds.");
			}
			return _Cells[Mathf.Clamp(x, 0, GridSizeX - 1), Mathf.Clamp(y, 0, GridSizeY - 1)].GetWorldPos();
		}

		/// <summary>
		/// Returns null instead of throwing when either index lies outside the grid.
		/// </summary>
		public GridCell GetCell(int x, int y)
		{
			if (!TestWidthBounds(x))
			{
				return null;
			}
			if (!TestHeightBounds(y))
			{
				return null;
			}
			return _Cells[x, y];
		}

		private bool TestWidthBounds(int x)
		{
			if (x >= 0 && x < GridSizeX)
			{
				return true;
			}
			return false;
		}

		private bool TestHeightBounds(int y)
		{
			if (y >= 0 && y < GridSizeY)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// In play mode, moves every cover registered with the cover manager onto its closest
		/// cell's world position each frame, keeping the cover's height. Always returns 0.
		/// </summary>
		private int SnapExistingCovers()
		{
			if (!Application.isPlaying || GameObjectManager<Cover, CoverManager>.Get() == null)
			{
				return 0;
			}
			foreach (Cover cover in GameObjectManager<Cover, CoverManager>.Get().AllCovers)
			{
				GridCell closestCell = GetClosestCell(cover.transform.position);
				Vector3 worldPos = closestCell.GetWorldPos(base.transform.position);
				worldPos.y = cover.transform.position.y;
				cover.transform.position = worldPos;
			}
			return 0;
		}

		public void VisualizePlacement(Vector3 worldPosition, int gridDistanceX, int gridDistanceY, bool correctPlacement)
		{
			GridCell closestCell = GetClosestCell(worldPosition);
			VisualizePlacement(closestCell, gridDistanceX, gridDistanceY, correctPlacement);
		}

		/// <summary>
		/// Tints the footprint with the placeable or not-placeable color for this frame only. The
		/// cells are queued to be restored in the next reset, so the preview must be requested
		/// every frame.
		/// </summary>
		public void VisualizePlacement(GridCell closestCell, int gridDistanceX, int gridDistanceY, bool correctPlacement)
		{
			GetGridBoundsX(closestCell, gridDistanceX, out var startIndex, out var endIndex);
			GetGridBoundsY(closestCell, gridDistanceY, out var startIndex2, out var endIndex2);
			Color color = Color.white;
			if (correctPlacement)
			{
				color = SelectingColorPlaceable;
			}
			else
			{
				color = SelectingColorNotPlaceable;
			}
			SetPreviewMeshCellsColor(startIndex, endIndex, startIndex2, endIndex2, color);
		}

		/// <summary>
		/// Fails when the position maps off the grid, or when any footprint cell is disabled by
		/// actors or the progressive grid or rejects the cover. A footprint clipped at the edge is
		/// checked only over its cells inside the grid. The break leaves only the inner loop, but
		/// the &amp;= keeps canPlace false once it is false.
		/// </summary>
		public bool CheckPlacement(Cover cover, Vector3 worldPos, int gridDistanceX, int gridDistanceY)
		{
			if (IsOutOfBounds(worldPos))
			{
				return false;
			}
			GridCell closestCell = GetClosestCell(worldPos);
			GetGridBoundsX(closestCell, gridDistanceX, out var startIndex, out var endIndex);
			GetGridBoundsY(closestCell, gridDistanceY, out var startIndex2, out var endIndex2);
			bool canPlace = true;
			for (int i = startIndex; i < endIndex; i++)
			{
				for (int j = startIndex2; j < endIndex2; j++)
				{
					GridCell gridCell = _Cells[i, j];
					if (gridCell.DisabledByActors || gridCell.DisabledByProgressiveGrid)
					{
						canPlace = false;
						break;
					}
					canPlace &= gridCell.CheckPlacement(cover);
				}
			}
			return canPlace;
		}

		/// <summary>
		/// Unlike the Cover and Soldier overloads, disabled cells are not rejected here; each
		/// cell's own CheckPlacement alone decides.
		/// </summary>
		public bool CheckPlacement(CoverPoint coverPoint, Vector3 worldPos, int gridDistanceX, int gridDistanceY)
		{
			if (IsOutOfBounds(worldPos))
			{
				return false;
			}
			GridCell closestCell = GetClosestCell(worldPos);
			GetGridBoundsX(closestCell, gridDistanceX, out var startIndex, out var endIndex);
			GetGridBoundsY(closestCell, gridDistanceY, out var startIndex2, out var endIndex2);
			bool canPlace = true;
			for (int i = startIndex; i < endIndex; i++)
			{
				for (int j = startIndex2; j < endIndex2; j++)
				{
					GridCell gridCell = _Cells[i, j];
					canPlace &= gridCell.CheckPlacement(coverPoint);
				}
			}
			return canPlace;
		}

		/// <summary>
		/// Same rules as the Cover overload, with each cell judging the soldier.
		/// </summary>
		public bool CheckPlacement(Soldier soldier, Vector3 worldPos, int gridDistanceX, int gridDistanceY)
		{
			if (IsOutOfBounds(worldPos))
			{
				return false;
			}
			GridCell closestCell = GetClosestCell(worldPos);
			GetGridBoundsX(closestCell, gridDistanceX, out var startIndex, out var endIndex);
			GetGridBoundsY(closestCell, gridDistanceY, out var startIndex2, out var endIndex2);
			bool canPlace = true;
			for (int i = startIndex; i < endIndex; i++)
			{
				for (int j = startIndex2; j < endIndex2; j++)
				{
					GridCell gridCell = _Cells[i, j];
					if (gridCell.DisabledByActors || gridCell.DisabledByProgressiveGrid)
					{
						canPlace = false;
						break;
					}
					canPlace &= gridCell.CheckPlacement(soldier);
				}
			}
			return canPlace;
		}

		/// <summary>
		/// Stricter than the other overloads: a footprint that would be clipped at any edge fails,
		/// and the object itself judges each cell.
		/// </summary>
		public bool CheckPlacement(GridPlaceableObject placeableObject, Vector3 worldPos, int gridDistanceX, int gridDistanceY)
		{
			if (placeableObject == null)
			{
				Debug.LogError("This implementation of CheckPlacement() requires an object which has GridPlaceableObject interface implemented!");
				return false;
			}
			if (IsOutOfBounds(worldPos))
			{
				return false;
			}
			GridCell closestCell = GetClosestCell(worldPos);
			bool outOfBounds = GetGridBoundsX(closestCell, gridDistanceX, out var startIndex, out var endIndex);
			outOfBounds |= GetGridBoundsY(closestCell, gridDistanceY, out var startIndex2, out var endIndex2);
			if (outOfBounds)
			{
				return false;
			}
			bool canPlace = true;
			for (int i = startIndex; i < endIndex; i++)
			{
				for (int j = startIndex2; j < endIndex2; j++)
				{
					GridCell gridCell = _Cells[i, j];
					if (gridCell.DisabledByActors || gridCell.DisabledByProgressiveGrid)
					{
						canPlace = false;
						break;
					}
					canPlace &= placeableObject.CheckPlacement(gridCell);
				}
			}
			return canPlace;
		}

		private void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.red;
			Bounds worldSpaceBounds = GetWorldSpaceBounds();
			// extents * 2 equals the bounds size, so the cube outlines the whole grid.
			Gizmos.DrawWireCube(worldSpaceBounds.center, worldSpaceBounds.extents * 2f);
		}
	}
}
