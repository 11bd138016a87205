/*
 * Handles a drag-to-deploy button. SetSpawnPrefab configures it from a soldier or cover prefab,
 * and a press starts GUI placing when CanSpawn allows it. Releasing off the button snaps the
 * pointer to the nearest grid cell and spawns there. Each spawn counts toward RemainingUnits and
 * deducts the command-point cost through CombatSceneController.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Gameplay screen's deploy button: drag it onto the battlefield to spawn its soldier or cover for command points.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class GameplayScreenSpawnButtonUIComponent : ButtonCallbackHUDComponent
	{
		private const string TAG = "GameplayScreenSpawnButtonUIComponent: ";

		[HideInInspector]
		public bool _IgnoreUnitsCount;

		[HideInInspector]
		public SelectedUnitTypeHelper.UnitType _Type;

		[HideInInspector]
		public int _CommandPointsCost;

		[SerializeField]
		protected Text _CPCostText;

		protected GameObject _SpawnPrefab;
		protected IPlayerSpawnableUnit _SpawnableUnit;
		protected int _SpawnedUnits;
		protected bool _Pressed;

		/// <summary>
		/// Units of this kind the player can still deploy in this battle.
		/// </summary>
		public int RemainingUnits
		{
			get
			{
				if (_IgnoreUnitsCount)
				{
					return 1;
				}
				// Example: 3 allowed and 1 spawned gives 2, and the Max keeps the result at 0 if
				// spawns exceed the allowance. With _IgnoreUnitsCount the fixed 1 always passes
				// the count check.
				return _SpawnableUnit == null ? 0 : Mathf.Max(_SpawnableUnit.RemainingUnits - _SpawnedUnits, 0);
			}
		}

		public void SetSpawnPrefab(GameObject prefab)
		{
			if (prefab == null)
			{
				Debug.LogError(TAG + "Spawn prefab is null!");
				return;
			}

			_SpawnPrefab = prefab;
			// The spawn counter restarts for each new prefab.
			_SpawnedUnits = 0;

			Soldier soldier = prefab.GetComponent<Soldier>();
			Cover cover = prefab.GetComponent<Cover>();
			// A soldier component takes precedence when a prefab has both.
			if (soldier != null)
			{
				_Type = SelectedUnitTypeHelper.UnitType.eSoldier;
				_SpawnableUnit = soldier.SoldierDataHandler;
			}
			else if (cover != null)
			{
				_Type = SelectedUnitTypeHelper.UnitType.eCover;
				_SpawnableUnit = cover.GetCoverGameData;
			}

			if (_SpawnableUnit == null)
			{
				Debug.LogError(TAG + "Spawn prefab " + prefab.name + " is neither a soldier nor a cover with game data.");
				return;
			}

			_CommandPointsCost = _SpawnableUnit.SpawnableUnitCommandsPointCost;
			GetComponent<Image>().overrideSprite = _SpawnableUnit.SpawnableUnitIcon;
			if (_CPCostText != null)
			{
				// Concatenating with an empty string turns the int cost into its text, e.g. 5
				// becomes "5".
				_CPCostText.text = string.Empty + _CommandPointsCost;
			}
		}

		public bool CanSpawn()
		{
			CombatSceneController combatScene = CombatSceneController.Get();
			return _SpawnPrefab != null && combatScene != null && RemainingUnits > 0
				&& combatScene.CurrentCommandPoints >= _CommandPointsCost;
		}

		public override void OnPointerDown(PointerEventData data)
		{
			if (!CanSpawn())
			{
				return;
			}

			_Pressed = true;
			base.OnPointerDown(data);
			CombatSceneController.Get().SetGUIPlacing(true);
		}

		/// <summary>
		/// Released over the button itself - nothing is deployed.
		/// </summary>
		public override void OnPointerUp(PointerEventData data)
		{
			// Only a press that passed CanSpawn sets _Pressed, so the release of a rejected press
			// does nothing.
			if (!_Pressed)
			{
				return;
			}

			_Pressed = false;
			base.OnPointerUp(data);
			CombatSceneController combatScene = CombatSceneController.Get();
			combatScene.SetGUIPlacing(false);

			// CanSpawn is checked again because command points may have changed during the drag.
			if (data.pointerCurrentRaycast.gameObject != gameObject && CanSpawn())
			{
				Spawn(GetProjectedGridPosition(data.position));
			}
		}

		protected void Spawn(Vector3 position)
		{
			if (_Type == SelectedUnitTypeHelper.UnitType.eSoldier)
			{
				SoldierManager.Get().SpawnSoldier(_SpawnPrefab, position, Quaternion.identity, Team.Friendly);
			}
			else
			{
				Instantiate(_SpawnPrefab, position, Quaternion.identity);
			}

			_SpawnedUnits++;
			CombatSceneController.Get().DecreaseCommandPoints(_CommandPointsCost);
		}

		protected Vector3 GetProjectedGridPosition(Vector2 cursorPos)
		{
			Vector3 position = Vector3.zero;
			Quaternion rotation = Quaternion.identity;

			// Bit mask for the GroundPlane layer alone, so the cursor ray hits only ground.
			int castLayerMask = 1 << LayerMask.NameToLayer("GroundPlane");
			RaycastUtils.TranslateCursorPositionToWorld(Camera.main, castLayerMask, cursorPos, out position, out rotation);
			// Snaps the hit point to the closest cell of the active grid.
			return Grid.GetActiveGrid().GetClosestCell(position).GetWorldPos();
		}
	}
}
