/*
 * Runs a carpet-bombing ability over a set of grid cells. OnExecute takes the bounding box of the
 * cells and walks its columns from right to left. For each column it picks random rows and
 * schedules a bomb effect, then damage after a short delay, through the ActionScheduler; each
 * column starts _NextColumnAttackDelay later than the one before. It also places a plane shadow
 * outside the camera view, and Update moves the shadow across the view until it passes its end
 * point. Completion is scheduled after both the columns and the shadow are done, and then the
 * ability removes itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Explosive barrage.
	/// </summary>
	public class CommanderAbilityExplosiveBarrage : CommanderSpecialAbilityBase
	{
		/// <summary>
		/// The code moves and finally destroys _Instance directly; it is never instantiated here.
		/// </summary>
		[System.Serializable]
		private struct PlaneShadow
		{
			[Tooltip("Prefab of plane shadow. It's instance's Y position will be zero and it will be moved from left side of the scene to the right side through affected area.")]
			[SerializeField]
			public GameObject _Instance;
			[SerializeField]
			[Tooltip("Movement speed of plane shadow instance. [units/s]")]
			public float _MovementSpeed;
			[Tooltip("Width of plane shadow prefab. This value is only used to calculate position where the instance should appear in order to avoid spawning it in camera view.")]
			[SerializeField]
			public float _Width;

			/// <summary>
			/// These runtime values are set by PreparePlaneShadow and are not serialized.
			/// </summary>
			[System.NonSerialized]
			public Vector3 _EndPosition;
			[System.NonSerialized]
			public Vector3 _Velocity;
		};
		private const string TAG = "CommanderAbilityExplosiveBarrage: ";

		#region Editor Serialized Fields
		[SerializeField]
		[Tooltip("Prefab of bomb; will be spawned on damaged grid cell.")]
		private GameObject _BombParticlePrefab;

		[Tooltip("Configuration of plane shadow - an object which is moved from left to right through affected area when this ability is spawned.")]
		[SerializeField]
		private PlaneShadow _PlaneShadow;
		[Tooltip("Delay between activation of this ability and first attack (when the bomb particle is spawned). [s]")]
		[SerializeField]
		private float _FirstAttackDelay = 1.0f;
		[SerializeField]
		[Tooltip("Delay between next collumn attack is started after previous column starts. [s]")]
		private float _NextColumnAttackDelay = 0.25f;
		[SerializeField]
		[Tooltip("Additional random delay to single attack. [s]")]
		private FloatRange _SingleAttackRandomDelay = new FloatRange(-0.1f, 0.1f);
		[SerializeField]
		[Tooltip("Delay between cell attack (when bomb particle is spawned) and actual damage calculation. [s]")]
		private float _DamageCalcDelay = 0.25f;
		[SerializeField]
		[Tooltip("If checked, row in a column won't be selected for attack if same row was selected in previous column.")]
		private bool _SelectUniqueRowInColumn = true;
		[Tooltip("How many cells in a column are attacked by bomb in single column.")]
		[SerializeField]
		private int _AttackedRowsInColumnCount = 1;
		#endregion

		#region Properties
		protected override string CommanderAbilityDataHandlerGameDataID
		{
			get
			{
				return GameData.Get().ArsenalBuildingDataHandler._CommanderAbilitiesData._ExplosiveBarrage.GameDataID;
			}
		}

		protected CommanderAbilityDataExplosiveBarrage.AbilityProperties ExplosiveBarrageProperties
		{
			get { return CommanderAbilityProperties as CommanderAbilityDataExplosiveBarrage.AbilityProperties; }
		}
		#endregion

		#region Fields
		/// <summary>
		/// The shadow travels along world +X, and both the ray and the half-width shift use this
		/// direction.
		/// </summary>
		private readonly Vector3 _PlaneShadowMovementDirection = Vector3.right;
		#endregion

		#region Methods
		protected override void OnExecute(List<GridCell> affectedCells)
		{
			#region Collect range of cells
			// With an empty cell list, min stays above max, so the loops below do not run and no
			// attack is scheduled.
			int minX, maxX, minY, maxY;
			minX = int.MaxValue;
			maxX = int.MinValue;
			minY = int.MaxValue;
			maxY = int.MinValue;

			for (int i = 0; i < affectedCells.Count; ++i)
			{
				GridCell cell = affectedCells[i];
				minX = Mathf.Min(minX, cell.CellIndexX);
				maxX = Mathf.Max(maxX, cell.CellIndexX);
				minY = Mathf.Min(minY, cell.CellIndexY);
				maxY = Mathf.Max(maxY, cell.CellIndexY);
			}

			// Every row between minY and maxY is a candidate, including rows that have no affected
			// cell in a given column.
			List<int> verticalIndices = new List<int>();
			for(int i=minY; i<=maxY; ++i)
			{
				verticalIndices.Add(i);
			}
			#endregion

			// schedule delayed attack calls
			ActionScheduler as_ = ActionScheduler.Get();
			Grid grid = CombatSceneController.Get().ActiveGrid;
			List<int> lastSelectedRows = new List<int>();
			List<int> selectedRows = new List<int>();
			float currentDelay = _FirstAttackDelay;
			// Columns are processed from right to left, and each later column gets a larger delay.
			for (int x = maxX; x >= minX; --x)
			{
				selectedRows.Clear();
				if (_SelectUniqueRowInColumn)
				{
					// Rows picked in the previous column are excluded, e.g. with rows 0 to 2 and
					// row 1 picked before, only 0 and 2 remain.
					verticalIndices.ForEach(y =>
					{
						if (!lastSelectedRows.Contains(y))
						{
							selectedRows.Add(y);
						}
					});
				}
				else
				{
					selectedRows.AddRange(verticalIndices);
				}

				// shuffle target position and keep only _AttackedRowsInColumnCount attacks in column
				selectedRows.Shuffle();
				// At most _AttackedRowsInColumnCount rows are kept; with a single candidate row
				// and unique selection, every second column ends up empty because the previous
				// column used the only row.
				selectedRows.SetSize(Mathf.Min(_AttackedRowsInColumnCount, selectedRows.Count));

				#region Process attacks

				int count = selectedRows.Count;
				for (int j = 0; j < count;++j)
				{
					// correctly capture variables
					int x2 = x;
					int y2 = selectedRows[j];
					GridCell currentCell = grid.GetCell(x2, y2);

					// schedule actions for this cell in this column
					float currentDelay2 = currentDelay + _SingleAttackRandomDelay.Random();
					as_.ScheduleAction(() => { SpawnBombEffect(currentCell); }, currentDelay2);
					as_.ScheduleAction(() => { ApplyDamage(currentCell); }, currentDelay2 + _DamageCalcDelay);
				}

				#endregion

				// After three columns with the defaults, the delay is 1.0 + 3 × 0.25 = 1.75
				// seconds.
				currentDelay += _NextColumnAttackDelay;
				// After the swap, lastSelectedRows holds this column's picks, and the other list
				// is cleared at the top of the next iteration.
				CUtils.Swap(ref selectedRows, ref lastSelectedRows);
			}

			// move plane shadow through affected area
			PreparePlaneShadow(GridUtils.CalculateCenter(affectedCells));

			// finished overall
			as_.ScheduleAction(OnFinishedAll, Mathf.Max(currentDelay, CalcRemainingPlaneShadowMovementTime()) + 0.1f);
		}

		protected void Update()
		{
			UpdatePlaneShadow();
		}

		private void SpawnBombEffect(GridCell cell)
		{
			if(_BombParticlePrefab != null)
			{
				ParticleEffect instance = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_BombParticlePrefab, null);
				instance.transform.position = cell.GetWorldPos();
			}
		}

		private void ApplyDamage(GridCell cell)
		{
			#region Deal damage to all units
			// The central hit uses _Damage, and the splash is scaled by _RelativeSplashDamage,
			// e.g. 100 and 0.5 give 50 splash.
			List<DamageAction> damageActions = DamageAction.ShortRangedExplosion
			(this, cell.GetWorldPos()
			, ExplosiveBarrageProperties._Damage
			, ExplosiveBarrageProperties._Damage * ExplosiveBarrageProperties._RelativeSplashDamage
			);
			for (int actionIndex = 0; actionIndex < damageActions.Count; ++actionIndex)
			{
				DamageAction currentAction = damageActions[actionIndex];
				MonoBehaviour target = currentAction.GetTarget();
				if (target != null)
				{
					// Each action goes through the target's ActionCentral; targets without one
					// receive nothing.
					ActionCentral actionCentral = target.GetComponent<ActionCentral>();
					if (actionCentral != null)
					{
						actionCentral.DoAction(currentAction);
					}
				}
			}
			#endregion
		}

		private void PreparePlaneShadow(Vector3 actionCenter)
		{
			if(_PlaneShadow._Instance != null)
			{
				// calculate start and end points. The shadow instance needs to start/end sufficiently outside
				// the camera view radius in order to avoid being displayed within the view at all.
				Vector3 startPos, endPos;
				CalculateStartEndPointsOfPlaneShadow(actionCenter, out startPos, out endPos);
				// set shadow instance position to start position
				_PlaneShadow._Instance.transform.position = startPos;
				// set target position + calculate velocity
				_PlaneShadow._EndPosition = endPos;
				_PlaneShadow._Velocity = (endPos - startPos).normalized * _PlaneShadow._MovementSpeed;
			}
		}

		/// <summary>
		/// A ray from the action centre along +X is intersected with the camera's leftmost and
		/// rightmost visible planes, then each end is pushed outward by half the shadow width so
		/// the shadow is out of view at both ends.
		/// </summary>
		private void CalculateStartEndPointsOfPlaneShadow(Vector3 actionCenter, out Vector3 startPos, out Vector3 endPos)
		{
			CombatCameraController combatCamera = CombatCameraController.Get();
			Plane leftMostPlane;
			Plane rightMostPlane;
			combatCamera.CalcLeftRightMostVisiblePlanes(out leftMostPlane, out rightMostPlane);

			// find intersection points
			Ray movementRay = new Ray(actionCenter, _PlaneShadowMovementDirection);
			Math3d.LinePlaneIntersection(out startPos, movementRay, leftMostPlane);
			Math3d.LinePlaneIntersection(out endPos, movementRay, rightMostPlane);
			// shift start/end pos values to fit shadow width
			startPos -= _PlaneShadowMovementDirection * _PlaneShadow._Width * 0.5f;
			endPos += _PlaneShadowMovementDirection * _PlaneShadow._Width * 0.5f;
		}

		/// <summary>
		/// This is distance over speed, e.g. 10 units at 5 units/s gives 2 s; it is zero when there
		/// is no shadow instance.
		/// </summary>
		private float CalcRemainingPlaneShadowMovementTime()
		{
			float remainingTime = 0;
			if (_PlaneShadow._Instance != null)
			{
				float remainingDistance = Vector3.Distance(_PlaneShadow._Instance.transform.position, _PlaneShadow._EndPosition);
				float speed = _PlaneShadow._MovementSpeed;
				// d = v * t => t = d / v
				remainingTime = remainingDistance / speed;
			}
			return remainingTime;
		}

		/// <summary>
		/// Squared distance to the end is compared before and after the step; when it grows, the
		/// shadow has passed the end and is destroyed, after which the Unity null check stops
		/// further updates.
		/// </summary>
		private void UpdatePlaneShadow()
		{
			if (_PlaneShadow._Instance != null)
			{
				float startingSqrDistance, endSqrDistance;
				// d1 = point to end
				Vector3 stuff = _PlaneShadow._Instance.transform.position - _PlaneShadow._EndPosition;
				startingSqrDistance = stuff.sqrMagnitude;
				// pos += v * delta_time
				_PlaneShadow._Instance.transform.position += _PlaneShadow._Velocity * Time.deltaTime;
				// d2 = point to end
				endSqrDistance = (_PlaneShadow._Instance.transform.position - _PlaneShadow._EndPosition).sqrMagnitude;
				// if objects is now distant more that when started, we probably overreached;
				// in such case destroy the instance.
				if (endSqrDistance > startingSqrDistance)
				{
					GameObject.Destroy(_PlaneShadow._Instance);
				}
			}
		}

		private void OnFinishedAll()
		{
			RemoveFromScene();
		}
		#endregion
	}
}
