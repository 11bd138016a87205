/*
 * Builds and fades an outline mesh that marks a rectangular range of cells around a centre cell on
 * the active grid, tied to the special ability that requested it. RebuildGridRangeMesh moves the
 * object under the grid, caps the range's upper bounds at the grid's last index, and passes an
 * ordered ring of outline nodes to RebuildMesh. Each frame, Update moves the current fade toward
 * the target set by SetMeshVisibility and writes it into the range material's alpha, scaled by the
 * material's authored alpha. Selecting a different ability drops the target to zero, and the
 * object destroys itself once fully invisible.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
	public class GridRangeMeshBuilder : OutlineMeshBuilder
	{
		private const string TAG	= "GridRangeMeshBuilder: ";

		public Color 									_MeshColor 			= Color.blue;
		public float 									_FadeOutSpeed 		= 1.0f;
		public float									_FadeInSpeed 		= 1.0f;

		/// <summary>
		/// The alpha the material had at Awake; visibility is expressed as a fraction of it.
		/// </summary>
		private float									_DefaultMaterialAlpha = 1.0f;
		private bool 									_DestroyMeshWhenNotVisible = true;
		private float									_DesiredFadeoff		= 1.0f;
		/// <summary>
		/// Starts at 0, so a new mesh fades in toward the target of 1.
		/// </summary>
		private float									_CurrentFadeoff;
		private SoldierSpecialAbilityHandler			_SourceSpecialAbility;
		private GridCell 								_CurrentCell;
		/// <summary>
		/// These cache the inputs of the last rebuild; a call with the same source, cell and ranges
		/// returns early.
		/// </summary>
		private int 									_CurrentGridRangeX = -1;
		private int 									_CurrentGridRangeY = -1;

		#region accessors
		public bool 									DestroyMeshWhenNotVisible {get {return _DestroyMeshWhenNotVisible; } set { _DestroyMeshWhenNotVisible = value; } }
		#endregion

		protected override void Awake()
		{
			base.Awake();

			// Records the authored alpha, then zeroes it so that nothing shows until Update raises
			// it.
			Color col = _RangeMaterial.GetColor("_Color");
			_DefaultMaterialAlpha = col.a;
			col.a = 0.0f;
			_RangeMaterial.SetColor("_Color", col);
			_DesiredFadeoff = 1.0f;
			// Subscribed here and removed in OnDestroy, so CombatSceneController must exist at
			// Awake.
			CombatSceneController.Get().OnSpecialAbilityChanged += new OnSpecialAbilityChangedDelegate(OnSpecialAbilityChanged);
		}

		/// <summary>
		/// Switching to a different ability, or to none, hides this mesh and lets it destroy itself
		/// once the fade reaches zero; reselecting the same ability leaves it unchanged.
		/// </summary>
		private void OnSpecialAbilityChanged(SoldierSpecialAbilityHandler newSpecialAbility)
		{
			// clear out grid indicator is selecting someone else's special
			if (newSpecialAbility == null || newSpecialAbility != _SourceSpecialAbility)
			{
				_DestroyMeshWhenNotVisible = true;
				SetMeshVisibility(0.0f);
			}
		}

		public void RebuildGridRangeMesh(GridCell centerCell, int gridRangeX, int gridRangeY, SoldierSpecialAbilityHandler sourceSpecialAbility)
		{
			// Repeated calls with unchanged inputs do no work and leave the fade state as it is.
			if (_SourceSpecialAbility == sourceSpecialAbility && 
				centerCell == _CurrentCell && 
				gridRangeX == _CurrentGridRangeX &&
				gridRangeY == _CurrentGridRangeY)
				return;

			_SourceSpecialAbility = sourceSpecialAbility;
			_CurrentCell = centerCell;
			_CurrentGridRangeX = gridRangeX;
			_CurrentGridRangeY = gridRangeY;
			Grid grid = CombatSceneController.Get().ActiveGrid;
			if (grid == null)
				Debug.LogWarning (TAG + "Grid not found in current scene!");
			transform.parent = grid.transform;
			transform.localPosition = Vector3.zero;
	        transform.localRotation = Quaternion.identity;
					
			List<NodeInfo> nodes = new List<NodeInfo>();
			// generate 4 verts 
			// create nodes for corners
			float cellWorldWidth = grid.CellInfo.CellWorldSizeX;
			float cellWorldLength = grid.CellInfo.CellWorldSizeZ;
			// The range is a half-width, so gridRangeX 2 gives a size of 4, which is passed to
			// GetGridBoundsX.
			int gridXSize = gridRangeX * 2;
			int gridYSize = gridRangeY * 2;
			#region calc 4 corners verts
			int currentGridXMin;
			int currentGridXMax;
			grid.GetGridBoundsX(centerCell, gridXSize, out currentGridXMin, out currentGridXMax);
			int currentGridYMin;
			int currentGridYMax;
			grid.GetGridBoundsY(centerCell, gridYSize, out currentGridYMin, out currentGridYMax);
			// Only the max bounds are capped here; for example, GridSizeX 10 with a max of 12
			// becomes 9.
			currentGridXMax = Mathf.Min(grid.GridSizeX - 1, currentGridXMax);
			currentGridYMax = Mathf.Min(grid.GridSizeY - 1, currentGridYMax);
			// Each corner node is offset by half a cell in X and Z from the local position of the
			// corner cell.
			Vector3 localPos = grid.GetCellLocalPos(currentGridXMax, currentGridYMax);
			// 1st corner
			NodeInfo nodeInfo = new NodeInfo();
			nodeInfo.WorldPosition 	= localPos - Vector3.right * cellWorldWidth / 2 + Vector3.forward * cellWorldLength / 2;
			nodeInfo.Corner 		= NodeInfoCorner.TopLeft;
			nodeInfo.NodeColor = _MeshColor;
			nodeInfo.NodeColor.a = _MeshColor.a;
			nodes.Add(nodeInfo);

			// 1.5 corner - near far corner, but shifted by a bit closer to the center
			Vector3 worldPos1 = localPos;
			Vector3 worldPos2 = grid.GetCellLocalPos(currentGridXMin, currentGridYMax);
			// An untagged node 10% of the way from the (maxX,maxY) cell toward the (minX,maxY)
			// cell.
			localPos = Vector3.Lerp(worldPos1, worldPos2, 0.1f);
			nodeInfo = new NodeInfo();
			nodeInfo.WorldPosition 	= localPos + Vector3.right * cellWorldWidth / 2 + Vector3.forward * cellWorldLength / 2;
			nodeInfo.Corner 		= NodeInfoCorner.None;
			nodeInfo.NodeColor = _MeshColor;
			nodeInfo.NodeColor.a = _MeshColor.a;
			nodes.Add(nodeInfo);

			// 2nd corner
			localPos = grid.GetCellLocalPos(currentGridXMin, currentGridYMax);
			nodeInfo = new NodeInfo();
			nodeInfo.WorldPosition 	= localPos + Vector3.right * cellWorldWidth / 2 + Vector3.forward * cellWorldLength / 2;
			nodeInfo.Corner 		= NodeInfoCorner.TopRight;
			nodeInfo.NodeColor = _MeshColor;
			nodeInfo.NodeColor.a = _MeshColor.a;
			nodes.Add(nodeInfo);

			// 3rd
			localPos = grid.GetCellLocalPos(currentGridXMin, currentGridYMin);
			nodeInfo = new NodeInfo();
			nodeInfo.WorldPosition 	= localPos + Vector3.right * cellWorldWidth / 2 - Vector3.forward * cellWorldLength / 2;
			nodeInfo.Corner 		= NodeInfoCorner.BottomRight;
			nodeInfo.NodeColor = _MeshColor;
			nodeInfo.NodeColor.a = _MeshColor.a;
			nodes.Add(nodeInfo);

			// 3.5 corner - near far corner, but shifted by a bit closer to the center
			worldPos1 = localPos;
			worldPos2 = grid.GetCellLocalPos(currentGridXMax, currentGridYMin);
			// An untagged node 80% of the way from the (minX,minY) cell toward the (maxX,minY)
			// cell.
			localPos = Vector3.Lerp(worldPos1, worldPos2, 0.8f);
			nodeInfo = new NodeInfo();
			nodeInfo.WorldPosition 	= localPos - Vector3.right * cellWorldWidth / 2 - Vector3.forward * cellWorldLength / 2;
			nodeInfo.Corner 		= NodeInfoCorner.None;
			nodeInfo.NodeColor = _MeshColor;
			nodeInfo.NodeColor.a = _MeshColor.a;
			nodes.Add(nodeInfo);

			// 4th
			localPos = grid.GetCellLocalPos(currentGridXMax, currentGridYMin);
			nodeInfo = new NodeInfo();
			nodeInfo.WorldPosition 	= localPos - Vector3.right * cellWorldWidth / 2 - Vector3.forward * cellWorldLength / 2;
			nodeInfo.Corner 		= NodeInfoCorner.BottomLeft;
			nodeInfo.NodeColor = _MeshColor;
			nodeInfo.NodeColor.a = _MeshColor.a;
			nodes.Add(nodeInfo);

			// Repeats the first node's position without a corner tag, closing the ring back at its
			// start.
			localPos = grid.GetCellLocalPos(currentGridXMax, currentGridYMax);
			nodeInfo = new NodeInfo();
			nodeInfo.WorldPosition 	= localPos - Vector3.right * cellWorldWidth / 2 + Vector3.forward * cellWorldLength / 2;
			nodeInfo.Corner 		= NodeInfoCorner.None;
			nodeInfo.NodeColor = _MeshColor;
			nodeInfo.NodeColor.a = _MeshColor.a;
			nodes.Add(nodeInfo);

			// The seven nodes, in this order, are handed to the inherited RebuildMesh.
			RebuildMesh(nodes);
			#endregion
		}

		/// <summary>
		/// Sets only the target, which Update eases toward; with DestroyMeshWhenNotVisible set, a
		/// target of 0 ends in the object being destroyed.
		/// </summary>
		public void SetMeshVisibility(float desiredFadeoffVisibility)
		{
			_DesiredFadeoff = desiredFadeoffVisibility;
		}

		/// <summary>
		/// Speeds are fractions per second: with _FadeInSpeed 1, going from 0 to 1 takes one
		/// second, and Min and Max stop exactly at the target without overshoot.
		/// </summary>
		private void Update()
		{
			// update fadeoff 
			if (_CurrentFadeoff < _DesiredFadeoff)
				_CurrentFadeoff = Mathf.Min(_CurrentFadeoff + Time.deltaTime * _FadeInSpeed, _DesiredFadeoff);
			else
			if (_CurrentFadeoff > _DesiredFadeoff)
				_CurrentFadeoff = Mathf.Max(_CurrentFadeoff - Time.deltaTime * _FadeOutSpeed, _DesiredFadeoff);

			// Example: an authored alpha of 0.6 and a fade of 0.5 give an alpha of 0.3; the
			// colour's RGB values are kept.
			float visibility = Mathf.Max(_DefaultMaterialAlpha * _CurrentFadeoff, 0.0f);
			Color col = _RangeMaterial.GetColor("_Color");
			col.a = visibility;
			_RangeMaterial.SetColor("_Color", col);
			// The exact zero test works because the fade clamps onto the target; it is reached
			// with a target of 0, or at once if the authored alpha is 0.
			if (_DestroyMeshWhenNotVisible && visibility == 0.0f)
			{
				Destroy (gameObject);
				return;
			}
		}

		private void OnDestroy()
		{
			// Unsubscribes only while the controller can still be obtained.
			if (CombatSceneController.Get())
				CombatSceneController.Get().OnSpecialAbilityChanged -= new OnSpecialAbilityChangedDelegate(OnSpecialAbilityChanged);
		}
	}
}
