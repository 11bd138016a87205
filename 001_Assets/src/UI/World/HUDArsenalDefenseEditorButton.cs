/*
 * Lets the player edit a placed turret, power generator or trap from its world-space HUD button.
 * Clicking toggles an info screen, a range overlay and a delete button, while a pickup gesture
 * followed by a drag moves the emplacement across the grid. Start caches the emplacement found in
 * the parents and subscribes to the ArsenalButtonHUDComponent's events, which OnDestroy removes.
 * While dragging, Update turns the last pointer position into a grid cell; on each cell change it
 * removes the emplacement's occupancy, moves it and re-adds it, and the outcome is kept in
 * _PlacedOnGrid. When the drag stops, a pointer outside the grid or a failed placement destroys
 * the emplacement.
 */
using System;
using UnityEngine;
using Quanolix.Utility;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Component that handles the placed arsenal emplacement buttons.
	/// </summary>
	[RequireComponent(typeof(HUDWorldSpaceAnchor))]
	public class HUDArsenalDefenseEditorButton : MonoBehaviour
	{
		const string TAG = "HUDArsenalDefenseEditorButton: ";
		/// <summary>
		/// Set by OnArsenalDragStarted and cleared by OnArsenalDragStopped; Update moves the
		/// emplacement with the pointer only while it is true.
		/// </summary>
		bool _IsDragging;
		/// <summary>
		/// True from a successful pickup gesture until the drag stops; it holds off the stretch
		/// animation and tells the drag stop to lower the visual root again.
		/// </summary>
		bool _IsPickedUp;
		[SerializeField]
		protected GameObject _RangeVisualPrefab;
		/// <summary>
		/// Static, so one range overlay instance is shared by every button of this type; it is
		/// created by whichever button first shows ranges.
		/// </summary>
		static GridRangeMeshBuilder _RangeVisual;
		GridPlaceableObject _CachedEmplacementObject;
		ArsenalButtonHUDComponent _CachedHUDComponent;
		/// <summary>
		/// True while this button's info screen is open; Update then redraws the ability range each
		/// frame, and a click in this state deletes the emplacement.
		/// </summary>
		bool _ShowingInfoPanel;
		GridCell _CurrentCell;
		/// <summary>
		/// The visual root's Y scale at Start, which is the base the pickup stretch is computed
		/// from.
		/// </summary>
		float _OriginalScale = 1.0f;
		/// <summary>
		/// Screen position last reported by a drag event, read every frame by Update because the
		/// drag callbacks only fire when the pointer moves.
		/// </summary>
		Vector2 _LastDragOnScreenPos = Vector3.zero;
		/// <summary>
		/// Cleared when a placement check fails or the emplacement is destroyed; while false,
		/// RemoveArsenalFromGrid leaves the grid alone and a drag stop destroys the emplacement.
		/// </summary>
		bool _PlacedOnGrid = true;

		Grid Grid
		{
			get
			{
				return CombatSceneController.Get().ActiveGrid;
			}
		}

		void Start()
		{
			//Disable the whole editor if the editor controller does not exist - happens only in single player
			if (MilitaryBaseController.Get() == null)
			{
				gameObject.SetActive(false);
			}

			// When no HUD component is found, none of the drag, click or pickup handlers are wired
			// up.
			_CachedHUDComponent = HUDWorldSpaceAnchor.GetHudComponent<ArsenalButtonHUDComponent>(gameObject);
			if (_CachedHUDComponent != null)
			{
				_CachedHUDComponent.OnArsenalDragStart += OnArsenalDragStarted;
				_CachedHUDComponent.OnButtonDrag += OnDrag;
				_CachedHUDComponent.OnArsenalDragStop += OnArsenalDragStopped;
				_CachedHUDComponent.OnButtonClick += OnArsenalButtonClicked;
				_CachedHUDComponent.OnButtonDown += OnArsenalButtonPressed;
				_CachedHUDComponent.OnPickupGestureSucceeded += OnPickupSucceeded;
				_CachedHUDComponent.OnPickupGestureFailed += OnPickupFailed;
				_CachedHUDComponent.OnPickupGestureProgress += OnPickupProgress;
			}

			//Get the placeable object in parents - this should work for all types of objects - turret, non-turret
			_CachedEmplacementObject = transform.GetComponentInParents<GridPlaceableObject>();
			// Passing false skips inactive children, so only an active VisualRoot supplies the
			// base scale.
			VisualRoot root = _CachedEmplacementObject.GetComponentInChildren<VisualRoot>(false);
			if (root != null)
			{
				_OriginalScale = root.transform.localScale.y;
			}

			// The starting cell comes from the emplacement's own position, so Update can tell when
			// the pointer reaches a different cell.
			_CurrentCell = Grid.GetClosestCell(_CachedEmplacementObject.transform.position);

			UpdateBatteryIndicator();
			// The no-energy warning is set now and refreshed on every power grid state change;
			// OnDestroy removes this handler.
			CombatSceneDelegates.Get().GridOnPowerGridStateChanged += UpdateBatteryIndicator;
		}

		void OnDestroy()
		{
			CombatSceneDelegates.Get().GridOnPowerGridStateChanged -= UpdateBatteryIndicator;

			if (_CachedHUDComponent != null)
			{
				_CachedHUDComponent.OnArsenalDragStart -= OnArsenalDragStarted;
				_CachedHUDComponent.OnButtonDrag -= OnDrag;
				_CachedHUDComponent.OnArsenalDragStop -= OnArsenalDragStopped;
				_CachedHUDComponent.OnButtonClick -= OnArsenalButtonClicked;
				_CachedHUDComponent.OnButtonDown -= OnArsenalButtonPressed;
				_CachedHUDComponent.OnPickupGestureSucceeded -= OnPickupSucceeded;
				_CachedHUDComponent.OnPickupGestureFailed -= OnPickupFailed;
				_CachedHUDComponent.OnPickupGestureProgress -= OnPickupProgress;
			}

			if (App.IsShuttingDown)
			{
				_IsDragging = false;
			}
		}

		/// <summary>
		/// Shifts only the visual root, not the emplacement's transform, so grid occupancy is
		/// unchanged; pickup lifts it by 0.5 and the drag stop lowers it by the same amount.
		/// </summary>
		void TransformObject(Vector3 offset)
		{
			VisualRoot root = _CachedEmplacementObject.GetComponentInChildren<VisualRoot>(false);
			if (root == null)
			{
				return;
			}

			Vector3 position = root.transform.position;
			position += offset;

			root.transform.position = position;
		}

		void UpdateScaleAnimation(float animPos)
		{
			VisualRoot root = _CachedEmplacementObject.GetComponentInChildren<VisualRoot>(false);
			if (root == null)
			{
				return;
			}

			Vector3 scale = root.transform.localScale;
			// Stretches Y linearly from 1x at animPos 0 to 1.5x at 1; with _OriginalScale 2 and
			// animPos 0.6 the result is 2 + 0.6 * 0.5 * 2 = 2.6.
			scale.y = _OriginalScale + animPos * 0.5f * _OriginalScale;

			root.transform.localScale = scale;
		}

		void OnPickupFailed()
		{
			UpdateScaleAnimation(0);
		}

		void OnPickupProgress(float progress)
		{
			// Once picked up, later progress reports no longer stretch the model, which
			// OnPickupSucceeded has reset to its original scale.
			if (!_IsPickedUp)
			{
				UpdateScaleAnimation(progress);
			}
		}

		void OnPickupSucceeded()
		{
			_IsPickedUp = true;

			ParticleEffect pickupFX = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(DefenseEditorController.Get().EmplacementPickupParticles, _CachedEmplacementObject.gameObject);
			VisualRoot root = _CachedEmplacementObject.GetComponentInChildren<VisualRoot>();
			if (root != null)
			{
				pickupFX.transform.position = root.transform.position;
			}
			else
			{
				Debug.LogWarning(TAG + "VisualRoot not found on emplacement: " + _CachedEmplacementObject.name);
				pickupFX.transform.position = _CachedEmplacementObject.transform.position;
			}
			
			// Undoes the gesture stretch, then lifts the visual to show it is held;
			// OnArsenalDragStopped lowers it while _IsPickedUp is still set.
			UpdateScaleAnimation (0);
			TransformObject(new Vector3(0, 0.5f, 0));
		}

		void Update()
		{
			if (_IsDragging)
			{
				bool outOfBounds = false;
				// The returned cell is clamped to the grid, so dragging past an edge pins the
				// emplacement to the nearest border cell; the bounds flag is only acted on at drag
				// stop.
				GridCell newCell = GetGridCellUnderPointer(_LastDragOnScreenPos, out outOfBounds);
				
				//update position if this is a grid change
				if (newCell.CellIndexX != _CurrentCell.CellIndexX || newCell.CellIndexY != _CurrentCell.CellIndexY)
				{
					// Occupancy must be released before the move, because RemoveOccupier is given
					// the transform's current position; AddArsenalToGrid then checks and claims
					// the new cells.
					RemoveArsenalFromGrid();
					_CurrentCell = newCell;
					_CachedEmplacementObject.transform.position = newCell.GetWorldPos();
					AddArsenalToGrid();
				}
			}

			if (_ShowingInfoPanel)
			{
				Grid grid = Grid.GetActiveGrid();
				if (grid != null)
				{
					int gridRange = GetEmplacementMaxGridRange();

					// Drawn around the current cell with the same range on both axes, so it
					// follows the emplacement during a drag.
					grid.VisualizeSpecialAbilityRange(_CurrentCell.GetWorldPos(), gridRange, gridRange, null);
				}
			}
		}

		#region protected functions

		Vector3 GetWorldSpaceCursorPosition(Vector2 screenPos)
		{
			// Bit mask for the GroundPlane layer alone, so the cursor ray is resolved against the
			// ground only.
			int mask = 1 << LayerMask.NameToLayer("GroundPlane");
			Vector3 result = Vector3.zero;
			Quaternion rotation = Quaternion.identity;

			RaycastUtils.TranslateCursorPositionToWorld(MilitaryBaseCameraController.Get().Camera, mask, screenPos, out result, out rotation);

			return result;
		}

		/// <summary>
		/// The bounds flag is judged on the raw hit point before clamping, so callers learn the
		/// pointer left the grid even though the returned cell is always the clamped nearest one.
		/// </summary>
		GridCell GetGridCellUnderPointer(Vector2 screenPos, out bool outOfBounds)
		{
			Vector3 result = GetWorldSpaceCursorPosition(screenPos);

			outOfBounds = Grid.IsOutOfBounds(result);
			result = GridUtils.ClampWorldPositionToGridBounds(result);

			return Grid.GetClosestCell(result);
		}

		public void OnArsenalDragStarted(Vector3 pointerPosition)
		{
			// A repeated start during a drag is ignored, so _CurrentCell and the pointer position
			// are not reset mid-drag.
			if (_IsDragging)
			{
				return;
			}

			//Make sure the emplacement info screen isn't open
			DefenseEditorEmplacementInfoScreen.Get().CloseScreen();

			//mark as dragging
			_IsDragging = true;

			// Taken from the parent's position; Update compares later cells against this one.
			_CurrentCell = Grid.GetClosestCell(transform.parent.position);
			_LastDragOnScreenPos = pointerPosition;
		}

		public void OnArsenalButtonPressed(PointerEventData data)
		{
		}

		void HideEmplacementRanges()
		{
			if (_RangeVisual != null)
			{
				_RangeVisual.gameObject.SetActive(false);
			}
		}

		void ShowEmplacementRanges()
		{
			if (_RangeVisual == null)
			{
				GameObject go = Instantiate(_RangeVisualPrefab, _CurrentCell.GetWorldPos(), Quaternion.identity) as GameObject;
				_RangeVisual = go.GetComponent<GridRangeMeshBuilder>();

				// If the prefab has no GridRangeMeshBuilder the static stays null, so the next
				// call instantiates the prefab again.
				if (_RangeVisual == null)
				{
					Debug.LogError("HUDArsenalDefenseEditorButton: Range visualization prefab not set correctly.");
					return;
				}
			}

			_RangeVisual.gameObject.SetActive(true);

			int gridRange = GetEmplacementMaxGridRange();

			_RangeVisual.SetMeshVisibility(1.0f);
			_RangeVisual.RebuildGridRangeMesh(_CurrentCell, gridRange, gridRange, null);
		}

		/// <summary>
		/// First click closes any open emplacement info screen, opens this one, rebuilds the ranges
		/// and offers the delete button; a click while the panel is open closes all of that and
		/// destroys the emplacement.
		/// </summary>
		public void OnArsenalButtonClicked(PointerEventData data)
		{
			if (_ShowingInfoPanel == false)
			{
				DefenseEditorEmplacementInfoScreen.Get().CloseScreen();
				OpenInfoScreen();
				HideEmplacementRanges();
				ShowEmplacementRanges();
				_CachedHUDComponent.ShowDeleteButton();
				_ShowingInfoPanel = true;
			}
			else
			{
				_CachedHUDComponent.HideDeleteButton();
				HideEmplacementRanges();
				DefenseEditorEmplacementInfoScreen.Get ().CloseScreen();
				_ShowingInfoPanel = false;
				DestroyArsenal();
			}
		}

		public void OnArsenalDragStopped(Vector3 pointerPosition)
		{
			// A drop without a drag, such as after a failed pickup, only restores the original
			// scale.
			if (!_IsDragging)
			{
				UpdateScaleAnimation(0);
				return;
			}

			_IsDragging = false;

			if (_IsPickedUp)
			{
				TransformObject(new Vector3(0, -0.5f, 0));

				_IsPickedUp = false;
			}

			_LastDragOnScreenPos = pointerPosition;
			bool outOfBounds = false;
			// Only the bounds flag is used here; the final cell was already applied by Update.
			GetGridCellUnderPointer(_LastDragOnScreenPos, out outOfBounds);

			//Destroy this object if we are outside the grid
			if (outOfBounds || !_PlacedOnGrid)
			{
				DestroyArsenal();
			}
		}

		public void OnDrag(PointerEventData data)
		{
			_LastDragOnScreenPos = data.position;

			bool outOfBounds = false;
			GetGridCellUnderPointer(data.position, out outOfBounds);

			// The warning mirrors the condition that deletes the emplacement on drop.
			if (outOfBounds || !_PlacedOnGrid)
			{
				_CachedHUDComponent.ShowDeleteWarning();
			}
			else
			{
				_CachedHUDComponent.HideDeleteWarning();
			}
		}

		/// <summary>
		/// Returns true only for a placed turret, generator or trap; the footprint removed is the
		/// type's grid size at the transform's current position.
		/// </summary>
		bool RemoveArsenalFromGrid()
		{
			//No need to remove the arsenal, as it's not added anywhere, if it's not placed on the grid.
			if (!_PlacedOnGrid)
			{
				return false;
			}

			TurretBase turret = _CachedEmplacementObject as TurretBase;

			if (turret != null)
			{
				Grid.RemoveOccupier(turret, turret.transform.position, turret.GetGridSizeX(), turret.GetGridSizeY());
				return true;
			}

			PowerGeneratorBase powerGenerator = _CachedEmplacementObject as PowerGeneratorBase;

			if (powerGenerator != null)
			{
				Grid.RemoveOccupier(powerGenerator, powerGenerator.transform.position, powerGenerator.GetGridSizeX(), powerGenerator.GetGridSizeY());

				return true;
			}

			TrapBase trap = _CachedEmplacementObject as TrapBase;

			if (trap != null)
			{
				Grid.RemoveOccupier(trap, trap.transform.position, trap.GetGridSizeX(), trap.GetGridSizeY());

				return true;
			}
			
			return false;
		}

		/// <summary>
		/// _PlacedOnGrid is cleared before each destroy call so later grid removal is skipped; an
		/// emplacement of any other type is left as it is.
		/// </summary>
		void DestroyArsenal()
		{
			TurretBase turret = _CachedEmplacementObject as TurretBase;

			if (turret != null)
			{
				_PlacedOnGrid = false;
				turret.DestroyTurretImmediate();
				return;
			}

			PowerGeneratorBase powerGenerator = _CachedEmplacementObject as PowerGeneratorBase;

			if (powerGenerator != null)
			{
				_PlacedOnGrid = false;
				powerGenerator.DestroyGeneratorImmediate();
				return;
			}

			TrapBase trap = _CachedEmplacementObject as TrapBase;

			if (trap != null)
			{
				_PlacedOnGrid = false;
				trap.DestroyTrapImmediate();
				return;
			}
		}

		/// <summary>
		/// Removes its own subscription first, so each OpenInfoScreen call gets exactly one closing
		/// callback.
		/// </summary>
		void OnInfoScreenClosed()
		{
			DefenseEditorEmplacementInfoScreen.Get()._OnScreenClosing -= OnInfoScreenClosed;

			HideEmplacementRanges();
			if (_CachedHUDComponent != null)
			{
				_CachedHUDComponent.HideDeleteButton();
			}
			_ShowingInfoPanel = false;
		}

		//Gets the max attack range for the corresponding emplacement, or 0 if the emplacement type doesn't have a maximum range, such as non-turrets
		int GetEmplacementMaxGridRange()
		{
			TurretBase turret = _CachedEmplacementObject as TurretBase;

			if (turret != null)
			{
				return turret.CachedTurretProperties.MaxRange;
			}

			PowerGeneratorBase powerGenerator = _CachedEmplacementObject as PowerGeneratorBase;

			if (powerGenerator != null)
			{
				// Half the generator's X range, rounded down: _RangeX 5 gives floor(2.5) = 2 cells
				// each side of the centre.
				return Mathf.FloorToInt(powerGenerator.CachedGeneratorProperties._RangeX / 2.0f);
			}

			return 0;
		}

		void OpenInfoScreen()
		{
			bool flip = false;

			// Viewport x runs from 0 at the left edge to 1 at the right, so values below 0.5 mean
			// the left half.
			Vector3 worldToViewport = CameraControllerBase.Get().Camera.WorldToViewportPoint(transform.position);

			//Flip over the screenspace x axis if the button is on the left side of the screen
			if (worldToViewport.x < 0.5f)
			{
				flip = true;
			}

			TurretBase turret = _CachedEmplacementObject as TurretBase;

			if (turret != null)
			{
				DefenseEditorEmplacementInfoScreen.Get().OpenScreen(turret.CachedDataHandler, turret.PowerLevel, flip);
			}
			else
			{
				PowerGeneratorBase powerGenerator = _CachedEmplacementObject as PowerGeneratorBase;

				if (powerGenerator != null)
				{
					DefenseEditorEmplacementInfoScreen.Get().OpenScreen(powerGenerator.CachedDataHandler, flip);
				}
				else
				{
					TrapBase trap = _CachedEmplacementObject as TrapBase;
					
					if (trap != null)
					{
						DefenseEditorEmplacementInfoScreen.Get().OpenScreen(trap.CachedDataHandler, flip);
					}
					else
					{
						DefenseEditorEmplacementInfoScreen.Get().OpenScreen();
					}
				}
			}
			
			// Subscribed after each open; OnInfoScreenClosed takes it off again.
			DefenseEditorEmplacementInfoScreen.Get()._OnScreenClosing += OnInfoScreenClosed;
		}

		//Returns true if placement was successful
		bool AddArsenalToGrid()
		{
			TurretBase turret = _CachedEmplacementObject as TurretBase;
			if (turret != null)
			{
				// Treated as unplaced until the check passes; a rejected cell leaves _PlacedOnGrid
				// false, so the drag stop deletes the emplacement.
				_PlacedOnGrid = false;

				if (Grid.CheckPlacement(turret, turret.transform.position, turret.GetGridSizeX(), turret.GetGridSizeY()))
				{
					Grid.AddOccupier(turret, turret.transform.position, turret.GetGridSizeX(), turret.GetGridSizeY());
					_PlacedOnGrid = true;
				}

				// Power lines are refreshed whether or not placement succeeded; traps skip both
				// the power lines and the battery indicator.
				GameObjectManager<PowerGeneratorBase, PowerGeneratorManager>.Get().UpdatePowerLines(turret);
				UpdateBatteryIndicator();

				return _PlacedOnGrid;
			}

			PowerGeneratorBase powerGenerator = _CachedEmplacementObject as PowerGeneratorBase;

			if (powerGenerator != null)
			{
				_PlacedOnGrid = false;

				if (Grid.CheckPlacement(powerGenerator, powerGenerator.transform.position, powerGenerator.GetGridSizeX(), powerGenerator.GetGridSizeY()))
				{
					Grid.AddOccupier(powerGenerator, powerGenerator.transform.position, powerGenerator.GetGridSizeX(), powerGenerator.GetGridSizeY());
					_PlacedOnGrid = true;
				}

				GameObjectManager<PowerGeneratorBase, PowerGeneratorManager>.Get().UpdatePowerLines(powerGenerator);

				return _PlacedOnGrid;
			}

			TrapBase trap = _CachedEmplacementObject as TrapBase;

			if (trap != null)
			{
				_PlacedOnGrid = false;

				if (Grid.CheckPlacement(trap, trap.transform.position, trap.GetGridSizeX(), trap.GetGridSizeY()))
				{
					Grid.AddOccupier(trap, trap.transform.position, trap.GetGridSizeX(), trap.GetGridSizeY());
					_PlacedOnGrid = true;
				}

				return _PlacedOnGrid;
			}

			return false;
		}

		public void UpdateBatteryIndicator()
		{
			TurretBase turret = _CachedEmplacementObject as TurretBase;

			if (turret != null)
			{
				// The power level is recomputed first so HasPower reflects the current power grid.
				turret.ComputePowerLevel();

				if (!turret.HasPower())
				{
					_CachedHUDComponent.ShowNoEnegyWarning();
				}
				else
				{
					_CachedHUDComponent.HideNoEnegyWarning();
				}
			}
			else
			{
				//Non-turret emplacement buttons don't have battery indicators.
				_CachedHUDComponent.HideNoEnegyWarning();
			}
		}

		#endregion
	}
}
