/*
 * Handles a power generator placed on the combat grid. It loads per-level stats from a data
 * handler and snaps itself onto the active grid at Start. It then registers with the generator
 * manager and asks it to draw power lines to the turrets it powers. Health is refilled to the
 * current maximum whenever the level or the max-health modifier changes. At zero health the
 * generator leaves the grid, refunds command points and sinks out of view before destroying
 * itself. A static-shock action reported through the sibling ActionCentral removes its power from
 * the grid cells until that effect finishes.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using App = Quanolix.Utility.App;
using GameObjectManager = Quanolix.Utility.GameObjectManager<Our.PowerGeneratorBase, Our.PowerGeneratorManager>;

namespace Our {
	[RequireComponent(typeof(SpriteVisualLevelController))]
	public class PowerGeneratorBase : GridPlaceableObject, IDamageReceiver, ISpecialAbilityTarget {
		protected const string TAG = "PowerGeneratorBase: ";

		// Sibling components
		public ActionCentral ActionCentral { get; private set; }

		[SerializeField]
		protected int _Level;

		[GameDataBinder (typeof(PowerGeneratorDataHandlerBase))]
		[SerializeField]
		protected string _PowerGeneratorDataID;
		protected PowerGeneratorDataHandlerBase _CachedDataHandler;	// don't serialize referenced objects!
		public PowerGeneratorDataHandlerBase CachedDataHandler { get { return _CachedDataHandler; } }

		protected PowerGeneratorDataHandlerBase.PowerGeneratorProperties _CachedGeneratorProperties;	// don't serialize referenced objects!
		public PowerGeneratorDataHandlerBase.PowerGeneratorProperties CachedGeneratorProperties { get { return _CachedGeneratorProperties; } }

		/// <summary>
		/// Nearest grid cell found in Start after snapping, so it is null before Start; it is the
		/// centre used when removing or restoring this generator's grid power around a static
		/// shock.
		/// </summary>
		private GridCell _CachedCenterCell;

		// Monbehaviour game properties
		[SerializeField]
		protected GameObject _PowerLinePrefab;
		public GameObject PowerLinePrefab {
			get { return _PowerLinePrefab; }
		}

		// Gameplay properties
		private float _MaxHealthMod = 1.0f;

		// PowerGenerator properties
		public int Power {
			get { return _CachedGeneratorProperties._Power; }
		}

		public float MaxHealth {
			// Scales the level's base health by the modifier, e.g. _Health 200 after
			// SetMaxHealth(50) gives 200 * 0.5 = 100.
			get { return _CachedGeneratorProperties._Health * _MaxHealthMod; }
		}

		public int RangeX {
			get { return _CachedGeneratorProperties._RangeX; }
		}

		public int RangeY {
			get { return _CachedGeneratorProperties._RangeY; }
		}

		// see IDamageReceiver for interface documentation
		public float Health { get; set; }

		/// <summary>
		/// Because it inverts IsAlive, an active keep-alive effect counts as alive even at zero or
		/// negative health.
		/// </summary>
		public bool IsDead {
			get { return !IsAlive (); }
		}


		// ISpecialAbilityTarget interface
		public bool IsTargetableByActiveAbility { get; set; }


		protected override void Awake()
		{
			base.Awake();

			// Every stat getter and the grid footprint read this handler, so it must be cached
			// here before OnEnable or SetLevel asks for level properties.
			_CachedDataHandler = GameData.Get().GetDataHandler<PowerGeneratorDataHandlerBase>(_PowerGeneratorDataID);

			ActionCentral = gameObject.GetOrAddComponent<ActionCentral> ();
			ActionCentral.AddListener (OnAction);
		}

		void OnEnable() {
			// Runs on every enable, recomputing properties from _Level and refilling health.
			UpdateLevelProperties ();
		}

		protected override void Start()
		{
			base.Start();

			// Add to game object managers
			GameObjectManager.Get().Register(this);

			// Move/snap to position on grid
			var grid = CombatSceneController.Get().ActiveGrid;

			var cell = grid.GetClosestCell(transform.position);
			// If no cell is found, the position is left unchanged.
			if (cell != null) {
				transform.position = cell.GetWorldPos();
			}

			// Add itself as an occupier to the cell on the underlying grid
			if (grid.CheckPlacement(this, transform.position, GetGridSizeX(), GetGridSizeY())) {
				// Occupies cells only if placement passes; on failure it only logs, and the rest
				// of Start (power lines, multiplayer notice) still runs.
				grid.AddOccupier(this, transform.position, GetGridSizeX(), GetGridSizeY());

				CombatSceneDelegates.Get().GridOnPowerGeneratorAdded(this);
			} else {
				Debug.LogError ("Error placing power-supply "+gameObject.name+" to the grid! Check if there is no obstacle!");
			}

			// Gameplay properties
			_CachedCenterCell = CombatSceneController.Get ().ActiveGrid.GetClosestCell (transform.position);

			// Create power lines
			GameObjectManager.Get().AddPowerLines(this);

			if (CombatSceneController.Get() is MultiplayerCombatSceneController) {
			((MultiplayerCombatSceneController)CombatSceneController.Get()).OnLootableEmplacementObjectAdded();
			}
		}
		
		protected void EnableVisual()
		{
			// Get the visual level controller and set visual for my level
			// Then you have to reinitialize your things if necessary
			GetComponent<SpriteVisualLevelController>().EnableVisual(_CachedGeneratorProperties._Level);
		}


		/// <summary>
		/// Overwrites the serialized level and, through UpdateLevelProperties, resets health to the
		/// new level's full maximum.
		/// </summary>
		public void SetLevel(int level) {
			_Level = level;

			UpdateLevelProperties ();
		}

		public float GetRelativeHealth() {
			// Ratio of current to maximum health, e.g. 50 / 200 = 0.25.
			return Health / MaxHealth;
		}

		void UpdateLevelProperties() {
			// The properties must be fetched first because MaxHealth and EnableVisual both read
			// them.
			_CachedGeneratorProperties = _CachedDataHandler.GetPowerGeneratorProperties (_Level);
			Health = MaxHealth;

			EnableVisual ();
		}


		// Triggers method when this GameObject gets destroyed
		private void OnDestroy()
		{
			// RemoveFromGame unregisters, so a generator already removed by DestroyGenerator is
			// not cleaned up a second time when its GameObject is finally destroyed.
			if(GameObjectManager.Get().IsRegistered(this))
				RemoveFromGame();
		}

		public void SetMaxHealth(float percentage) {
			// Converts a percentage to a factor (150 gives 1.5) and refills health, which discards
			// any damage already taken.
			_MaxHealthMod = percentage / 100.0f;
		
			Health = MaxHealth;
		}

		public bool IsAlive() {
			return (Health > 0.0f || ActionCentral.GetActiveAction<EffectOverTimeKeepAlive> () != null);
		}

		public bool IsCharging() {
			EffectOverTimeStaticShock staticShockEffect = ActionCentral.GetActiveAction<EffectOverTimeStaticShock> ();
			// Charging means alive with no static-shock action, or with one that is no longer
			// Active.
			return IsAlive () && (staticShockEffect == null || !staticShockEffect.Active);
		}

		// ISpecialAbilityTarget interface
		public bool CanBeTargetedBy(SpecialAbilityBase specialAbility) {
			return specialAbility.TargetPowerSupply && IsAlive ();
		}

		public ActionCentral GetActionCentral ()
		{
			return ActionCentral;
		}
	
		public void TakeRawDamage(float rawDamage) {
			// Hits after health has reached zero are ignored, so DestroyGenerator is not triggered
			// again by later damage.
			if (Health <= 0.0f) {
				return;
			}
		
			Health -= rawDamage;
		
			// e.g. health 30 taking 50 drops to -20 and destroys the generator.
			if (Health <= 0.0f) {
				DestroyGenerator ();
			}
		}
	
		// see IDamageReceiver for interface documentation
		public float TakeDamage(float damage) {
			TakeRawDamage(damage);

			// Reports the full requested damage, even if it exceeded the remaining health.
			return (damage);
		}

		// see IDamageReceiver for interface documentation
		public void ShowDamage(float damage) {}

		private void AddCommandPoints() {
			var combatSceneController = CombatSceneController.Get();
			// Credits the level's command-point cost at this generator's position.
			combatSceneController.IncreaseCommandPoints(transform.position, _CachedGeneratorProperties._CommandPointsCost);
		}

		private void RemoveFromGame() {
			// Skips cleanup during application shutdown.
			if (App.IsShuttingDown) {
				return;
			}

			// Remove all anchors
			var anchors = GetComponentsInChildren<UI.HUDWorldSpaceAnchor>();
			foreach(var anchor in anchors)
				Destroy(anchor.gameObject);
		
			// The manager only starts fading this generator's lines; they are destroyed once the
			// fade reaches zero.
			GameObjectManager.Get().RemovePowerLines(this);
		
			// Remove itself from the grid and the GameObjectManager registry
			var grid = CombatSceneController.Get().ActiveGrid;

			grid.RemoveOccupier(this, transform.position, GetGridSizeX(), GetGridSizeY());

			CombatSceneDelegates.Get().GridOnPowerGeneratorRemoved(this);

			if(GameObjectManager.Get())
				GameObjectManager.Get().Unregister(this);
		}
	
		/// <summary>
		/// Removes the generator from play at once but leaves the GameObject to AnimateDestruction,
		/// which destroys it later.
		/// </summary>
		public virtual void DestroyGenerator() {
			RemoveFromGame ();

			AddCommandPoints();

			if (CombatSceneController.Get() is MultiplayerCombatSceneController) {
				((MultiplayerCombatSceneController)CombatSceneController.Get()).OnLootableEmplacementObjectDestroyed();
			}

			StartCoroutine (AnimateDestruction());
		}

		/// <summary>
		/// Unlike DestroyGenerator, this skips the multiplayer notification and the sinking
		/// animation.
		/// </summary>
		public virtual void DestroyGeneratorImmediate() {
			RemoveFromGame ();

			AddCommandPoints ();

			Destroy (gameObject);
		}

		protected IEnumerator AnimateDestruction() {
			// After a one-second pause it sinks 2 units at 0.8 units per second, about 2.5
			// seconds, then destroys the GameObject.
			yield return new WaitForSeconds (1.0f);

			float moveDistance = 0.0f;
			float stopDistance = 2.0f;
			float moveSpeed = 0.8f;
			
			float shakeDistance = 0.0f;
			float shakePhase = 0.0f;
			float shakeRate = 10.0f;

			Vector3 startPos = transform.position;
			// The camera's forward direction flattened onto the plane perpendicular to
			// transform.up; crossing it with up gives the sideways shake axis.
			Vector3 forward = Camera.main.transform.forward - Vector3.Dot(Camera.main.transform.forward, transform.up) * transform.up;
			Vector3 right = Vector3.Cross(forward.normalized, transform.up);

			for (;;) {
				moveDistance += Time.deltaTime * moveSpeed;

				shakePhase += Time.deltaTime * 2.0f * Mathf.PI * shakeRate;
				Vector3 pos = startPos + right * shakeDistance * Mathf.Sin(shakePhase);
				// Sinking is along world Y, independent of the shake axis.
				pos.y -= moveDistance;
				transform.position = pos;

				if (moveDistance > stopDistance) {
					Destroy (gameObject);
					yield break;
				}

				yield return new WaitForEndOfFrame ();
			}
		}

		#region GridPlaceableObject overrides
		// see GridPlaceableObject for method documentation
		public override bool CheckPlacement(GridCell cell) {
			return cell.CheckPlacement(this);
		}

		// see GridPlaceableObject for method documentation
		public override bool IsGridObstacle() {
			// It blocks placement of other objects (collision) without being counted as an
			// obstacle.
			return false;
		}

		// see GridPlaceableObject for method documentation
		public override bool IsGridCollision() {
			return true;
		}
	
		// see GridPlaceableObject for method documentation
		public override int GetGridSizeX() {
			// Footprint comes from the data handler, not from the current level's properties.
			return CachedDataHandler._GridSizeX;
		}
	
		// see GridPlaceableObject for method documentation
		public override int GetGridSizeY() {
			return CachedDataHandler._GridSizeY;
		}
		#endregion

		void OnStaticShockEffectFinished() {
			// Called when a static shock ends and restores the power that OnAction removed.
			CombatSceneController.Get().ActiveGrid.AddPowerToGridCells (_CachedCenterCell, this);
		}

		protected virtual void OnAction(ActionCentral actionCentral, Action action) {
			var staticShockEffect = action as EffectOverTimeStaticShock;
			// An active static shock cuts this generator's grid power now and subscribes to the
			// shock's finish event to restore it.
			if (staticShockEffect != null && staticShockEffect.Active) {
				staticShockEffect._OnFinished += OnStaticShockEffectFinished;
				CombatSceneController.Get().ActiveGrid.RemovePowerFromGridCells (_CachedCenterCell, this);
			}
		}
	}
}
