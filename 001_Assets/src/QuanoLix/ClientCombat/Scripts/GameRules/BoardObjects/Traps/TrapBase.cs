/*
 * Shared base for grid traps. Awake loads the level properties from the subclass's data handler.
 * OnEnable and OnDisable keep the trap registered with the trap manager. Start stamps the spawn
 * time and places the trap on its closest cell. Each Update rebuilds the set of receivers in
 * range, using two lists that swap roles every frame, and reports newcomers through OnTargetFound
 * and departures through OnTargetLost. Subclasses supply the data handler and targeting range, and
 * they end a trap either through DisintegrateTrap or through DestroyTrapImmediate, which also
 * refunds command points.
 */
using UnityEngine;
using System.Collections.Generic;
using Quanolix.Utility;

namespace Our
{
	[RequireComponent (typeof (SpriteVisualLevelController))]
	public abstract class TrapBase : GridPlaceableObject
	{
        private const string TAG = "TrapBase: ";

        [SerializeField]
        protected int _Level;
		[HideInInspector]
		public float _CoverReductionEffectiveness = 1.0f;

		protected TrapDataHandlerBase.TrapProperties _CachedTrapProperties;

        public abstract TrapDataHandlerBase CachedDataHandler
		{
			get;
		}
        public TrapDataHandlerBase.TrapProperties CachedTrapProperties
        {
            get
            {
                return _CachedTrapProperties;
            }
        }

        protected float _TimeSpawned;
        public float TimeSpawned
        {
            get
            {
                return _TimeSpawned;
            }
        }

		/// <summary>
		/// Scratch lists cleared at the start of every UpdateTargets call.
		/// </summary>
		private List<IDamageReceiver> _CachedTargetsInRange = new List<IDamageReceiver>();
		private List<TrapTarget> _CachedTargetsFound = new List<TrapTarget>();

		/// <summary>
		/// The switch selects which of these lists is current: when it is true, GetTargetsInRange
		/// returns list 1, and list 2 is rebuilt on the next update.
		/// </summary>
		private List<TrapTarget> _TrapTargets1 = new List<TrapTarget>();
		private List<TrapTarget> _TrapTargets2 = new List<TrapTarget>();
		private bool _TrapTargetsSwitch = true;

		protected GridCell _CurrentCell;

        protected override void Awake()
		{
            base.Awake();
			UpdateLevelProperties();
		}

		protected void OnEnable()
		{
			GameObjectManager<TrapBase, TrapManager>.Get().Register(this);
		}

		protected override void Start()
		{
            base.Start();
            _TimeSpawned = Time.timeSinceLevelLoad;

			// The cell is stored even when placement fails below, because targeting ranges are
			// measured from it.
			_CurrentCell = Grid.GetActiveGrid().GetClosestCell(transform.position);

			if (Grid.GetActiveGrid().CheckPlacement(this, this.transform.position, CachedDataHandler._GridSizeX, CachedDataHandler._GridSizeY))
			{
                Grid.GetActiveGrid().AddOccupier(this, this.transform.position, CachedDataHandler._GridSizeX, CachedDataHandler._GridSizeY);
                // On success the trap snaps to the cell's world position, so later closest-cell
                // lookups land on this same cell.
                this.transform.position = _CurrentCell.GetWorldPos();
				CombatSceneDelegates.Get().GridOnTrapAdded(this);
			}
			else
			{
				Debug.LogError("Error placing trap " + this.gameObject.name + " to the grid! Check if there is no obstacle!");
			}
		}
        protected virtual void Update()
        {
            UpdateTargets();
        }

        protected void OnDisable()
        {
            GameObjectManager<TrapBase, TrapManager>.Get().Unregister(this);
        }

        /// <summary>
        /// Unlike DisintegrateTrap, this path refunds the trap's command-point cost, and only while
        /// a MilitaryBaseController exists.
        /// </summary>
        public virtual void DestroyTrapImmediate()
        {
            RemoveFromGame();
            if (MilitaryBaseController.Get() != null)
            {
                AddCommandPoints();
            }
            Destroy(gameObject);
        }

        protected virtual void RemoveFromGame()
        {
            Our.UI.HUDWorldSpaceAnchor[] huds = GetComponentsInChildren<Our.UI.HUDWorldSpaceAnchor>();
            foreach (var hud in huds)
            {
                Destroy(hud.gameObject);
            }

            GameObjectManager<TrapBase, TrapManager>.Get().Unregister(this);
        }

		protected virtual void AddCommandPoints()
		{
			CombatSceneController.Get().IncreaseCommandPoints(this.transform.position, CachedTrapProperties._CommandPointsCost);
		}

		protected virtual void RemoveCommandPoints()
		{
			CombatSceneController.Get().DecreaseCommandPoints(CachedTrapProperties._CommandPointsCost);
		}

		protected virtual TrapTarget CreateTrapTarget(IDamageReceiver target)
		{
			return new TrapTarget(target, Time.timeSinceLevelLoad);
		}

		protected virtual void OnTargetFound(IDamageReceiver target)
		{}

		protected virtual void OnTargetLost(IDamageReceiver target)
		{}

		protected virtual void OnDestroy()
		{
			// The grid may already be gone while the app shuts down, so removing the occupier is
			// skipped then.
			if(!App.IsShuttingDown)
			{
            	Grid.GetActiveGrid().RemoveOccupier(this, this.transform.position, CachedDataHandler._GridSizeX, CachedDataHandler._GridSizeY);
        		CombatSceneDelegates.Get().GridOnTrapRemoved(this);
			}
		}

		/// <summary>
		/// Removes the trap without any command-point refund.
		/// </summary>
		protected virtual void DisintegrateTrap()
		{
            RemoveFromGame();
			Destroy (gameObject);
		}

		protected virtual void TriggerTrap()
		{}
        
		protected List<TrapTarget> GetTargetsInRange()
		{
			return _TrapTargetsSwitch ? _TrapTargets1 : _TrapTargets2;
		}

		public void SetLevel(int level)
		{
			_Level = level;
			UpdateLevelProperties();
		}

		/// <summary>
		/// Clearing both buffers makes the next UpdateTargets treat every receiver in range as
		/// newly found.
		/// </summary>
		protected void ResetTargets()
		{
			_TrapTargets1.Clear();
			_TrapTargets2.Clear();
		}
		
		protected void UpdateTargets()
		{
			_CachedTargetsFound.Clear();
			_CachedTargetsInRange.Clear();

			// The same range is passed for both grid axes, so the area is square around the trap's
			// cell.
			List<GridCell> cellsInRange = Grid.GetActiveGrid().GetCellsInRange(_CurrentCell, GetGridTargettingRange(), GetGridTargettingRange());
			List<Soldier> allSoldiers = GameObjectManager<Soldier, SoldierManager>.Get().AllSoldiers;

			foreach (GridCell cell in cellsInRange)
			{
				if (cell.HasCover())
				{
					// Only the first cover occupier of a cell becomes a target.
					_CachedTargetsInRange.Add(cell.CoverLayer.Occupiers[0]);
				}

				for (int soldierIndex = 0; soldierIndex < allSoldiers.Count; soldierIndex++)
				{
					if (allSoldiers[soldierIndex].CurrentGridCell == cell && allSoldiers[soldierIndex].IsTargetable())
                    {
                        _CachedTargetsInRange.Add(allSoldiers[soldierIndex]);
                    }
				}
			}

			List<TrapTarget> cachedTrapTargetsToUpdate, cachedTrapTargetsToDiscard;

			if (_TrapTargetsSwitch)
			{
				cachedTrapTargetsToUpdate = _TrapTargets2;
				cachedTrapTargetsToDiscard = _TrapTargets1;
			}
			else
			{
				cachedTrapTargetsToUpdate = _TrapTargets1;
				cachedTrapTargetsToDiscard = _TrapTargets2;
			}

			cachedTrapTargetsToUpdate.Clear();

			for (int inRangeIndex = 0; inRangeIndex < _CachedTargetsInRange.Count; inRangeIndex++)
			{
				bool foundInPrevious = false;

				for (int discardIndex = 0; discardIndex < cachedTrapTargetsToDiscard.Count; discardIndex++)
				{
					// A receiver that was already tracked keeps its existing TrapTarget, so
					// per-target state such as found time or last hit time carries over between
					// frames.
					if (_CachedTargetsInRange[inRangeIndex] == cachedTrapTargetsToDiscard[discardIndex]._Target)
					{
						cachedTrapTargetsToUpdate.Add(cachedTrapTargetsToDiscard[discardIndex]);
                        cachedTrapTargetsToDiscard.RemoveAt(discardIndex);
						foundInPrevious = true;
					}
				}

				if (!foundInPrevious)
				{
                    TrapTarget newTarget = CreateTrapTarget(_CachedTargetsInRange[inRangeIndex]);
					cachedTrapTargetsToUpdate.Add(newTarget);
					_CachedTargetsFound.Add(newTarget);
				}
			}

			// The toggle comes before the callbacks, so GetTargetsInRange already returns the
			// rebuilt list inside OnTargetFound and OnTargetLost.
			_TrapTargetsSwitch = !_TrapTargetsSwitch;

			foreach (TrapTarget target in _CachedTargetsFound)
			{
				OnTargetFound(target._Target);
			}

			// Entries left in the old list were not seen this frame; this list is cleared only
			// when it is next rebuilt.
			foreach (TrapTarget target in cachedTrapTargetsToDiscard)
			{
				OnTargetLost(target._Target);
			}
		}

		protected SpriteRenderer EnableVisual ()
		{
			// The visual level comes from the cached properties, not from the _Level field.
			return GetComponent <SpriteVisualLevelController> ().EnableVisual (_CachedTrapProperties._Level);
		}

		protected void DisableVisual ()
		{
			GetComponent <SpriteVisualLevelController> ().DisableVisuals ();
		}

		private void UpdateLevelProperties()
		{
			_CachedTrapProperties = CachedDataHandler.GetTrapProperties(_Level);
		}

		public override bool IsGridCollision ()
		{
			return false;
		}

		public override bool IsGridObstacle ()
		{
			return false;
		}

		public override int GetGridSizeX ()
		{
			return CachedDataHandler._GridSizeX;
		}

		public override int GetGridSizeY ()
		{
			return CachedDataHandler._GridSizeY;
		}

		public override bool CheckPlacement (GridCell cell)
		{
			return cell.CheckPlacement (this);
		}

		protected abstract int GetGridTargettingRange();

		protected class TrapTarget
		{
			public IDamageReceiver _Target;
			public float _TimeFound;

			public TrapTarget (IDamageReceiver target, float timeFound)
			{
				_Target = target;
				_TimeFound = timeFound;
			}
		}
	}
}
