/*
 * Represents a destructible grid obstacle that has health, armour and a set of child cover points
 * that soldiers can occupy. Awake caches the cover's game data by _CoverDataID and fills health
 * from it, so MaxHealth and the armour lookup work only after Awake. While the object lives, it
 * listens to the scene's grid cover added and removed events and turns them into enter-cover and
 * leave-cover events for matching soldiers. Damage goes through TakeRawDamage, which clamps health
 * and hands the cover to the cover manager once health reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;
using Quanolix.Utility;

namespace Our
{
	[RequireComponent(typeof(DamageHandlerComponent))]
	public class Cover : GridPlaceableObject, IDamageReceiver, IDamager, ISpecialAbilityTarget
	{
		public enum CoverState
		{
			Spawned = 0,
			Rotated = 1,
			Placed = 2,
			PlacedActive = 3,
			Destroyed = 4
		}

		[SerializeField]
		protected bool _Invulnerable = false;

		[SerializeField]
		protected bool _OverrideArmorValue = false;

		/// <summary>
		/// This value is read only while _OverrideArmorValue is set; it is then converted through
		/// CoverDataHandlerBase.ComputeArmorCoefficient instead of using the cached data's
		/// coefficient.
		/// </summary>
		[Tooltip("Currently accepted value is 0-10")]
		[SerializeField]
		protected float _ArmorOverride = 0;

		/// <summary>
		/// Starts at MaxHealth in Awake; any value at or below zero counts as destroyed for
		/// IsDestroyed and IsAlive.
		/// </summary>
		private float _Health;

		[SerializeField]
		protected GUIObjectData _GUIData;

		/// <summary>
		/// Filled in Awake by GetComponentsInChildren, which by default skips inactive children, so
		/// cover points on disabled objects are not part of this cover.
		/// </summary>
		[HideInInspector]
		public CoverPoint[] CoverPoints;

		protected CoverState State = CoverState.Spawned;

		/// <summary>
		/// These sizes are the grid footprint reported through GetGridSizeX and GetGridSizeY.
		/// </summary>
		public int GridSizeX = 3;
		public int GridSizeY = 3;

		[SerializeField]
		[GameDataBinder(typeof(CoverDataHandlerBase))]
		protected string _CoverDataID;

		/// <summary>
		/// Set once in Awake; MaxHealth and GetArmorCoefficient read it without a null check.
		/// </summary>
		private CoverDataHandlerBase _CachedCoverData;

		#region Properties

		public float MaxHealth
		{
			get { return _CachedCoverData.GetMaxHealth; }
		}

		public bool Invulnerable
		{
			get { return _Invulnerable; }
		}

		public float ArmorOverride
		{
			get { return _ArmorOverride; }
		}

		public float Health
		{
			get { return _Health; }
			protected set { _Health = value; }
		}

		public GUIObjectData GUIData
		{
			get { return _GUIData; }
		}

		public float ArmorCoefficient
		{
			get { return GetArmorCoefficient(); }
		}

		/// <summary>
		/// Determines whether this cover instance is currently targettable by an active ability.
		/// </summary>
		/// <remarks>
		/// This is not "run time" condition. Actual info whether we really can (or cannot) deal
		/// damage to this cover comes from CanBeTargetedBy(SpecialAbilityBase specialAbility)
		/// method, where the SpecialAbilityBase determines the targetted team.
		/// </remarks>
		public bool IsTargetableByActiveAbility { get; set; }

		public ActionCentral ActionCentral { get; private set; }

		public CoverDataHandlerBase GetCoverGameData
		{
			get
			{
				// Looks the handler up again on each access, unlike _CachedCoverData; Awake uses
				// it to fill the cache, and the destruction log uses it for the type ID.
				return GameData.Get().GetDataHandler<CoverDataHandlerBase>(_CoverDataID);
			}
		}

		#endregion Properties

		protected override void Awake()
		{
			base.Awake();

			// The cache must be filled before MaxHealth is read on the next line.
			_CachedCoverData = GetCoverGameData;
			_Health = MaxHealth;

			CoverPoints = GetComponentsInChildren<CoverPoint>();

			this.ActionCentral = gameObject.GetOrAddComponent<ActionCentral>();
		}

		protected override void Start()
		{
			base.Start();

			// Every cover receives the events for every cover, so both handlers filter on identity
			// before acting.
			CombatSceneDelegates.Get().GridOnCoverAdded += GridOnCoverAdded;
			CombatSceneDelegates.Get().GridOnCoverRemoved += GridOnCoverRemoved;
		}

		public void SetState(CoverState state)
		{
			State = state;
		}

		public CoverState GetState()
		{
			return State;
		}

		/// <summary>
		/// Returns null when no empty point suits the team; squared distances keep the same
		/// ordering as real distances without a square root.
		/// </summary>
		public CoverPoint GetClosestEmptyCoverPoint(Team team, Vector3 position)
		{
			List<CoverPoint> emptyCoverPoints = GetEmptyCoverPoints(team);
			CoverPoint coverPoint = null;

			float closestDistanceSqr = float.MaxValue;

			foreach(CoverPoint p in emptyCoverPoints)
			{
				Vector3 directionToTarget = position - p.transform.position;
				float distSqr = directionToTarget.sqrMagnitude;
				if(distSqr < closestDistanceSqr)
				{
					closestDistanceSqr = distSqr;
					coverPoint = p;
				}
			}

			return coverPoint;
		}

		/// <summary>
		/// Neutral accepts any empty point; Friendly and Enemy accept only points facing the
		/// matching global direction; any other team value yields an empty list.
		/// </summary>
		public List<CoverPoint> GetEmptyCoverPoints(Team team)
		{
			List<CoverPoint> coverPoints = new List<CoverPoint>();
			foreach(CoverPoint p in CoverPoints)
			{
				if (p.Occupier == null)
				{
					if (team == Team.Neutral)
					{
						coverPoints.Add(p);
					}
					else if (team == Team.Friendly && IsFriendlyCoverPoint(p))
					{
						coverPoints.Add(p);
					}
					else if (team == Team.Enemy && IsEnemyCoverPoint(p))
					{
						coverPoints.Add(p);
					}
				}
			}

			return coverPoints;
		}

		public bool IsFriendlyCoverPoint(CoverPoint coverPoint)
		{
			// Rotating Vector3.right gives the point's world-space right axis; if the global
			// direction has unit length, a dot product above 0.9 means the two are within about
			// 25.8 degrees.
			return Vector3.Dot(coverPoint.transform.rotation * Vector3.right, Globals.FriendlyCoverDirection) > 0.9f;
		}

		public bool IsEnemyCoverPoint(CoverPoint coverPoint)
		{
			return Vector3.Dot(coverPoint.transform.rotation * Vector3.right, Globals.EnemyCoverDirection) > 0.9f;
		}

		public bool IsDestroyed()
		{
			return _Health <= 0.0f;
		}

		public bool CanBeTargetedBy(SpecialAbilityBase specialAbility)
		{
			// A Neutral target team skips the occupant check, so any cover that is not destroyed
			// is enough.
			bool targettable = specialAbility.TargetCover && IsDestroyed() == false;
			if (targettable && specialAbility.TargetTeam != Team.Neutral)
			{
				// target at least one friend/enemy on this cover
				List<Soldier> soldiers = GetSoldiers(specialAbility.TargetTeam);
				targettable = soldiers.Count > 0;
			}
			return targettable;
		}

		private void OnDestroy()
		{
			// Skipped during shutdown, when the grid and scene delegates are being torn down as
			// well.
			if (App.IsShuttingDown == true)
				return;

			GridUtils.RemoveCover(this);
			CombatSceneDelegates.Get().GridOnCoverAdded -= GridOnCoverAdded;
			CombatSceneDelegates.Get().GridOnCoverRemoved -= GridOnCoverRemoved;
		}

		/// <summary>
		/// Unlike the team overload, this overload ignores facing and tests IsOccupied; on equal
		/// distances the first point found is kept because the comparison is strict.
		/// </summary>
		public CoverPoint GetClosestEmptyCoverPoint(Vector3 position)
		{
			float closestDistanceSqr = float.MaxValue;
			CoverPoint coverPoint = null;
			foreach (CoverPoint p in CoverPoints)
			{
				if (p.IsOccupied() == false)
				{
					float distSqr = Vector3.SqrMagnitude(p.transform.position - position);
					if (closestDistanceSqr > distSqr)
					{
						closestDistanceSqr = distSqr;
						coverPoint = p;
					}
				}
			}

			return coverPoint;
		}

		/// <summary>
		/// Returns the first empty cover point.
		/// </summary>
		public CoverPoint GetEmptyCoverPoint()
		{
			foreach (CoverPoint p in CoverPoints)
			{
				if (p.IsOccupied() == false)
				{
					return p;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the occupants of occupied points whose team matches; if no soldiers match, the
		/// list is empty.
		/// </summary>
		public List<Soldier> GetSoldiers(Team team)
		{
			List<Soldier> soldiers = new List<Soldier>();
			
			for(int i=0; i<CoverPoints.Length; ++i)
			{
				if(CoverPoints[i].IsOccupied() == false)
				{
					continue;
				}

				if(CoverPoints[i].Occupier.Team == team)
				{
					soldiers.Add(CoverPoints[i].Occupier);
				}
			}

			return soldiers;
		}

		/// <summary>
		/// Has no effect on a destroyed cover and caps the result at MaxHealth, e.g. max 100,
		/// health 80, +30 gives 100.
		/// </summary>
		public void AddHealth(float health)
		{
			if(IsAlive())
			{
				this.Health = Mathf.Min(this.MaxHealth, this.Health + health);
			}
		}

		#region Cover delegates

		/// <summary>
		/// For each point whose cell holds a soldier of the point's own team, an enter-cover event
		/// is raised; soldiers of other teams are skipped.
		/// </summary>
		private void GridOnCoverAdded(Cover cover)
		{
			if (cover != this)
				return;

			foreach (CoverPoint coverPoint in cover.CoverPoints)
			{
				if (coverPoint.CurrentCell != null && coverPoint.CurrentCell.HasSoldier())
				{
					Soldier soldier = coverPoint.CurrentCell.SoldierLayer.GetActiveOccupier();
					if (soldier.Team != coverPoint.Team)
						continue;

					CombatSceneDelegates.Get().SoldierOnEnterCover(soldier, cover, coverPoint);
				}
			}
		}

		/// <summary>
		/// Virtual so derived covers can supply their own coefficient.
		/// </summary>
		protected virtual float GetArmorCoefficient()
		{
			if (_OverrideArmorValue)
			{
				return CoverDataHandlerBase.ComputeArmorCoefficient(_ArmorOverride);
			}
			else
			{
				return this._CachedCoverData.GetArmorCoefficient;
			}
		}

		private void GridOnCoverRemoved(Cover cover)
		{
			if (cover != this)
				return;

			foreach (CoverPoint coverPoint in cover.CoverPoints)
			{
				if(coverPoint.CurrentCell != null && coverPoint.CurrentCell.HasSoldier())
				{
					Soldier soldier = coverPoint.CurrentCell.SoldierLayer.GetActiveOccupier();
					if (soldier.Team != coverPoint.Team)
						continue;

					CombatSceneDelegates.Get().SoldierOnLeaveCover(soldier, cover, coverPoint);
				}
            }
		}

		#endregion

		public void SetInvulnerable(bool invulnerable)
		{
			_Invulnerable = invulnerable;
		}

		/// <summary>
		/// Takes a fraction of MaxHealth, e.g. 0.5 with MaxHealth 200 sets 100; this path does not
		/// trigger destruction.
		/// </summary>
		public void SetHealthRelative(float health)
		{	
			_Health = MaxHealth * health;
		}

		#region IDamagable

		public ActionCentral GetActionCentral()
		{
			return ActionCentral;
		}

		/// <summary>
		/// Health is clamped to between 0 and MaxHealth, e.g. health 30 and damage 50 gives 0,
		/// which logs the event and passes the cover to the cover manager for destruction.
		/// </summary>
		public void TakeRawDamage(float damage)
		{
			if(IsDestroyed() == false && Invulnerable == false)
			{
				_Health = Mathf.Clamp(_Health - damage, 0.0f, MaxHealth);
			
				if(_Health <= 0.0f)
				{
					GameplayEventLogger.Get().SendCoverDestroyed(GetCoverGameData.GameDataTypeID);
					Quanolix.Utility.GameObjectManager<Cover, CoverManager>.Get().DestroyCover(this);
				}
			}
		}
		
		/// <summary>
		/// Returns the requested amount, not the amount actually removed, so an invulnerable or
		/// destroyed cover still reports the full damage.
		/// </summary>
		public float TakeDamage(float damage)
		{
			TakeRawDamage(damage);
			
			return damage;
		}
		
		public void ShowDamage(float damage)
		{
			if (damage > 0 && !IsDestroyed())
			{
			}
		}
		
		public float GetDamageOverDistance(MonoBehaviour target)
		{
			return 0;
		}
		
		public float GetDamageOverDistance(int distance)
		{
			return 0;
		}
		
		public bool IsAlive()
		{
			return _Health > 0.0f;
		}

		#endregion
		#region GridPlaceableObject implementation

		public override bool CheckPlacement(GridCell cell)
		{
			return GridCell.DefaultCheckPlacement(cell);
		}

		/// <summary>
		/// The cover blocks grid placement as an obstacle but reports no grid collision.
		/// </summary>
		public override bool IsGridObstacle()
		{
			return true;
		}

		public override bool IsGridCollision()
		{
			return false;
		}

		public override int GetGridSizeX()
		{
			return GridSizeX;
		}

		public override int GetGridSizeY()
		{
			return GridSizeY;
		}
		
		#endregion
		#region ISpecialAbilityTarget implementation
		Transform ISpecialAbilityTarget.transform
		{
			get
			{
				return this.transform;
			}
		}
		#endregion
	}
}
