/*
 * A grid-placed combat unit that owns its health, weapon, cover state and damage math. Awake finds
 * the body, ability handler, audio handler and weapon holder, then builds a Health object whose
 * maximum comes from the soldier data times a modifier. Start spawns and attaches the weapon and
 * subscribes to the scene's grid-move event and this soldier's ActionCentral. Every frame the
 * soldier works out which grid cell it occupies, and cover queries read that cell's cover layer.
 * Incoming damage is scaled by armor, cover, movement and an active coffee-shock effect before it
 * reaches Health. When Health calls back OnDie, kill counting, death audio, injury bookkeeping and
 * health-bar removal run.
 */
using UnityEngine;
using Our.UI;
using Quanolix.Utility;

namespace Our
{
    [RequireComponent(typeof(DamageHandlerComponent))]
    public class Soldier : GridPlaceableObject, IDamageReceiver, IDamager, ISpecialAbilityTarget
    {
        protected const string TAG = "Soldier: ";

        public string WeaponHolderObjectName;
        public GameObject WeaponPrefab;
        public Team Team;
        [SerializeField] private SoldierType _SoldierType;
        [Tooltip("Restores specified ammount of player's command points when killed (enemy only).")]
        public int RestoreCommandPointsOnDeath = 0;

        public SoldierType SoldierType { get { return _SoldierType; } }

        [SerializeField] protected GUIObjectData _GUIData;
        public GUIObjectData GUIData { get { return _GUIData; } }

        [SerializeField] private SoldierDataHandlerBase _SoldierData;
        public SoldierDataHandlerBase SoldierDataHandler { get { return _SoldierData; } }
        /// <summary>
        /// Read through the handler on every access, so MaxHealth and the damage multipliers follow
        /// whatever properties the handler currently reports.
        /// </summary>
        public SoldierDataHandlerBase.SoldierProperties SoldierProperties { get { return SoldierDataHandler.CurrentSoldierProperties; } }
        public SoldierDataHandlerBase.AIData AIData { get { return SoldierDataHandler._AIData; } }

        /// <summary>
        /// Multiplier on the base health from SoldierProperties; 1 leaves it unchanged, and
        /// SetMaxHealth replaces it with percentage / 100.
        /// </summary>
        private float _MaxHealthModFactor = 1;

        public Health Health { get; private set; }
        /// <summary>
        /// Example: base _Health 200 with a factor of 0.5 gives a MaxHealth of 100.
        /// </summary>
        public float MaxHealth { get { return SoldierProperties._Health * _MaxHealthModFactor; } }

        private EffectOverTimeCoffeeShock _CoffeeShockEffect;
        private SoldierBody _Body;
        private SoldierSpecialAbilityHandler _SpecialAbility;
        public SoldierSpecialAbilityHandler SpecialAbility { get { return _SpecialAbility; } }
        protected GameObject WeaponHolder;
        public GameObject weaponHolder { get { return WeaponHolder; } }
        public Weapon WeaponComponent { get; protected set; }

        private GridCell _LockedGridCell;

        public GridCell LockedGridCell
        {
            get
            {
                return _LockedGridCell;
            }
            set
            {
                _LockedGridCell = value;
            }
        }

        public GridCell CurrentGridCell { get; private set; }
        public SoldierBody Body { get { return _Body; } }

        [SerializeField]
        protected AudioHandler _AudioHandler;
        public AudioHandler AudioHandler { get { return _AudioHandler; } }
        public bool IsTargetableByActiveAbility { get; set; }
        public ActionCentral ActionCentral { get { return Body.ActionCentral; } }
        public int FireEventsPerShotAnimation { get; private set; }


        /// <summary>
        /// The three properties below forward to these fields through Set and Get. Starting values
        /// of 0 for mud and 1 for both speed factors leave GetSlowdownCoefficient at 1.
        /// </summary>
        private InterpFloat _MudWalk = new InterpFloat(0.0f, 0.15f);
        private InterpFloat _SpeedModificator = new InterpFloat(1.0f, 0.15f);
        private InterpFloat _TrapSpeedModificator = new InterpFloat(1.0f, 0.15f);
        public float MudWalk
        {
            get { return _MudWalk.Get(); }
            set { _MudWalk.Set(value); }
        }
        public float SpeedModificator
        {
            get { return _SpeedModificator.Get(); }
            set { _SpeedModificator.Set(value); }
        }
        public float TrapSpeedModificator
        {
            get { return _TrapSpeedModificator.Get(); }
            set { _TrapSpeedModificator.Set(value); }
        }

        /// <summary>
        /// All three must hold: the ability targets soldiers, this soldier is alive, not flying and
        /// not stunned, and the ability's team is Team.Both or matches this soldier's team.
        /// </summary>
        public bool CanBeTargetedBy(SpecialAbilityBase specialAbility)
        {
            return specialAbility.TargetSoldier && IsInteractable() && (specialAbility.TargetTeam == Team.Both || Team == specialAbility.TargetTeam);
        }

        protected override void Awake()
        {
            base.Awake();
            _Body = GetComponent<SoldierBody>();
            _SpecialAbility = GetComponent<SoldierSpecialAbilityHandler>();

            // Counts the AnimEventShoot events in one animation of the first Animator on this
            // object or its children, so other code can tell how many fire events make up one shot
            // animation.
            FireEventsPerShotAnimation = GetComponentInChildren<Animator>().CalculateEventCountInSingleAnimation("AnimEventShoot");

            // A serialized AudioHandler takes precedence; only when none is assigned is one taken
            // from this GameObject, and if both are missing an error is only logged.
            if (_AudioHandler == null)
            {
                _AudioHandler = GetComponent<AudioHandler>();
                if (_AudioHandler == null)
                {
                    Debug.LogError(TAG + "AudioHandler not found on: " + gameObject.name);
                }
            }

            // The holder is found by name under this transform; when nothing matches, WeaponHolder
            // stays null and only an error is logged.
            Transform weaponHolderTransform = transform.Search(WeaponHolderObjectName);
            if (weaponHolderTransform != null)
            {
                WeaponHolder = weaponHolderTransform.gameObject;
            }

            if (WeaponHolder == null)
            {
                Debug.LogError(TAG + "Weapon holder object: " + WeaponHolderObjectName + " not found! " + gameObject.name);
            }
            // Only logs; Start still calls SpawnWeapon with this prefab.
            if (WeaponPrefab == null || WeaponPrefab.GetComponent<Weapon>() == null)
            {
                Debug.LogError(TAG + "Weapon object is not correct. Make sure weapon component is attached. " + gameObject.name);
            }

            if (_SoldierData == null)
            {
                Debug.LogError(TAG + "SoldierData is missing on object: " + gameObject.name);
            }

            if (_GUIData == null)
            {
                Debug.LogWarning(TAG + "GUIData is missing on object: " + gameObject.name);
            }

            // Built after the data checks because MaxHealth reads SoldierProperties. IsTargetable
            // is passed as Health's damage check, so dead or flying soldiers can be excluded from
            // damage.
            Health = new Health(MaxHealth, OnDie);
            Health._CanBeDamaged = IsTargetable;
        }

        protected override void Start()
        {
            base.Start();
            // WeaponHolder was set in Awake, which is why attachment waits until Start; a null
            // weapon skips attachment.
            WeaponComponent = SpawnWeapon(WeaponPrefab);

            if (WeaponComponent != null)
            {
                WeaponComponent.AttachToObject(WeaponHolder);
            }

            // ActionCentral is reached through Body, so SoldierBody's Awake must already have
            // cached it.
            CombatSceneDelegates.Get().GridOnSoldierWillMove += GridOnSoldierWillMove;
            ActionCentral.AddListener(OnAction);
        }

        void Update()
        {
            UpdateCurrentCell();
        }

        /// <summary>
        /// Priority order: the cell of an active move action, then the closest cell while a flying
        /// action exists, then the locked cell. If none of these apply, CurrentGridCell keeps its
        /// previous value.
        /// </summary>
        public void UpdateCurrentCell()
        {
            if (Body.Brain.MoveAction != null && Body.Brain.MoveAction.Active)
            {
                CurrentGridCell = Body.Brain.MoveAction.CurrentCell;
            }
            else if (Body.Brain.FlyingAction != null)
            {
                // Soldier is flying so always update to closest grid cell
                CurrentGridCell = Grid.GetActiveGrid().GetClosestCell(transform.position);
            }
            else if (LockedGridCell != null)
            {
                CurrentGridCell = LockedGridCell;
            }
        }

        /// <summary>
        /// Current health over maximum, e.g. 30 of 120 gives 0.25.
        /// </summary>
        public float GetRelativeHealth()
        {
            return Health.Value / Health.MaxValue;
        }

        /// <summary>
        /// SpawnWeapon
        /// Spawns the desired weapon prefab as a child to this object.
        /// </summary>
        /// <param name="prefab"></param>
        public Weapon SpawnWeapon(GameObject prefab)
        {
            Weapon newWeapon = null;

            // Instantiated without a parent; Start attaches the result to WeaponHolder. If the
            // prefab has no Weapon component, a warning is logged and null is returned.
            GameObject obj = Instantiate(prefab) as GameObject;
            if (obj != null)
            {
                newWeapon = obj.GetComponent<Weapon>();

                if (newWeapon == null)
                {
                    Debug.LogWarning("Unable to spawn a new weapon because the Weapon componnent was not found at " + prefab.name);
                }
            }

            return newWeapon;
        }

        /// <summary>
        /// Tracks only the newest coffee-shock effect. A new one replaces the old after the old
        /// one's finish callback is removed, so the old effect finishing later cannot clear the
        /// reference to the new one.
        /// </summary>
        protected virtual void OnAction(ActionCentral actionCentral, Action action)
        {
            EffectOverTimeCoffeeShock coffeeShockAction = action as EffectOverTimeCoffeeShock;
            if (coffeeShockAction != null)
            {
                if (_CoffeeShockEffect != null)
                {
                    _CoffeeShockEffect._OnFinished -= OnCoffeeShockFinished;
                    _CoffeeShockEffect = null;
                }
                _CoffeeShockEffect = coffeeShockAction;
                _CoffeeShockEffect._OnFinished += OnCoffeeShockFinished;
            }
        }

        /// <summary>
        /// Clearing the reference ends the damage reduction in TakeDamage.
        /// </summary>
        private void OnCoffeeShockFinished()
        {
            _CoffeeShockEffect = null;
        }

        public void AddHealth(float amount)
        {
            Health.AddHealth(amount);
        }

        public bool IsAlive()
        {
            return Health.IsAlive;
        }

        /// <summary>
        /// Product of the two speed factors, e.g. 0.8 and 0.5 give 0.4; MudWalk is not part of it.
        /// </summary>
        public float GetSlowdownCoefficient()
        {
            return SpeedModificator * TrapSpeedModificator;
        }

        /// <summary>
        /// Unlike IsInteractable, a stunned soldier stays targetable here.
        /// </summary>
        public bool IsTargetable()
        {
            return IsAlive() && Body.Brain.FlyingAction == null;
        }

        /// <summary>
        /// Is Interactable, not being targetable. Used for special abilities to not only hit enemies, but also ourselves..
        /// </summary>
        public bool IsInteractable()
        {
            return IsAlive() && Body.Brain.FlyingAction == null && !Body.Brain.IsStunned;
        }

        public bool IsDead()
        {
            return !IsAlive();
        }

        /*
         * Sets max health as percentage from inherited max health value (calculated to percentage as well)...
         * if percentage = 0, sets zero health...
         */
        public void SetMaxHealth(float percentage)
        {
            // Example: 150 gives a factor of 1.5, so a base of 200 becomes 300. The previous
            // Health object is dropped and a new one is built with the new maximum and the same
            // callbacks.
            _MaxHealthModFactor = percentage / 100.0f;

            Health = new Health(MaxHealth, OnDie);
            Health._CanBeDamaged = IsTargetable;
        }

        protected void HandleDeathActions()
        {
            AudioHandler.PlayDeath();

            // During a defense evaluation the data handler does not record an injury.
            if (!MultiplayerCombatSceneController.IsDefenseEvaluation())
            {
                SoldierDataHandler.OnSoldierInjured();
            }

            // Destroys the GameObject of every HUD anchor under this soldier, which takes its
            // health bars off the screen.
            HUDWorldSpaceAnchor[] healthBarAnchor = GetComponentsInChildren<HUDWorldSpaceAnchor>();
            foreach (Component c in healthBarAnchor)
            {
                Destroy(c.gameObject);
            }
        }

        /// <summary>
        /// Raises the enter-cover event only when the current cell has an active cover point for
        /// this soldier's team.
        /// </summary>
        public void ReachedDestination()
        {
            if (CurrentCoverPoint != null)
            {
                CombatSceneDelegates.Get().SoldierOnEnterCover(this, GetCurrentCover(), CurrentCoverPoint);
            }
        }

        public Cover GetCurrentCover()
        {
            CoverPoint coverPoint = CurrentCoverPoint;
            return coverPoint != null ? coverPoint.GetParentCover() : null;
        }

        public CoverPoint DestinationCoverPoint
        {
            get
            {
                // Looks at the locked (destination) cell rather than the cell currently occupied,
                // and only at cover points active for this soldier's team.
                return _LockedGridCell != null ? _LockedGridCell.CoverPointLayer.GetActiveOccupier(Team) : null;
            }
        }

        public CoverPoint CurrentCoverPoint
        {
            get
            {
                return CurrentGridCell != null ? CurrentGridCell.CoverPointLayer.GetActiveOccupier(Team) : null;
            }
        }

        /// <summary>
        /// True whenever the current cell's cover layer holds anything, without filtering by team
        /// as CurrentCoverPoint does.
        /// </summary>
        public bool IsBehindCover()
        {
            return CurrentGridCell != null && !CurrentGridCell.CoverPointLayer.IsEmpty();
        }

        /// <summary>
        /// The event is scene-wide, so every soldier receives it and ignores the moves of others.
        /// </summary>
        private void GridOnSoldierWillMove(Soldier soldier)
        {
            if (soldier != this)
            {
                return;
            }

            if (soldier.IsBehindCover())
            {
                CombatSceneDelegates.Get().SoldierOnLeaveCover(this, GetCurrentCover(), CurrentCoverPoint);
            }
        }

        public ActionCentral GetActionCentral()
        {
            return ActionCentral;
        }

        /// <summary>
        /// TakeRawDamage : Damages from the burn effect come in here directly to avoid any cover or armour reductions.
        /// </summary>
        /// <param name="damage"></param>
        public void TakeRawDamage(float damage)
        {
            // Zero or negative damage is ignored, so this path can never heal.
            if (damage > 0.0f)
            {
                Health.TakeHealth(damage);
            }
        }

        public float TakeDamage(float damage)
        {
            return TakeDamage(damage, 1.0f);
        }

        /// <summary>
        /// Example: damage 100 with armor 0.8 gives 80. Cover coefficient 0.5 at effectiveness 1
        /// multiplies by 1 - 0.5 = 0.5, giving 40, while effectiveness 0 skips cover entirely. A
        /// moving multiplier of 1.2 then gives 48. The scaled value is returned even if it is not
        /// positive and no health is taken.
        /// </summary>
        public float TakeDamage(float damage, float coverReductionEffectiveness)
        {
            // Clamping keeps the cover term between no reduction and the cover's full reduction.
            coverReductionEffectiveness = Mathf.Clamp01(coverReductionEffectiveness);

            // Apply armor reduction
            damage *= SoldierProperties.ArmorCoefficient;

            if (IsBehindCover())
            {
                // Apply cover
                damage *= (1.0f - ((1.0f - GetCurrentCover().ArmorCoefficient) * coverReductionEffectiveness));
            }

            if (Body.IsMoving())
            {
                damage *= SoldierProperties._DamageTakenWhileMoving;
            }

            if(_CoffeeShockEffect != null)
            {
                // The reduction comes from the medic data at its current level, not from the
                // effect instance being tracked.
                SpecialAbilityCoffeeShockData coffeeShockSpecAb = GameData.Get().MedicDataHandler.GetSpecialAbilityDataForLevel(GameData.Get().MedicDataHandler.CurrentLevel);
                damage *= coffeeShockSpecAb._DamageReductionCoefficient ;
            }
            
            // Handle health
            TakeRawDamage(damage);

            return damage;
        }

        public void ShowDamage(float damage)
        {
            if (damage > 0.0f && IsAlive())
            {
            }
        }

        /// <summary>
        /// Passed to Health as its death callback in Awake and SetMaxHealth.
        /// </summary>
        private void OnDie()
        {
            CombatSceneController.Get()._SoldiersKilled++;

            HandleDeathActions();
            GameplayEventLogger.Get().SendSoldierKilled(SoldierDataHandler.GameDataTypeID);
        }

        public bool IsVisible()
        {
            // Tests the bounds of the first Renderer found on this soldier or its children against
            // the combat camera's frustum planes.
            return GeometryUtility.TestPlanesAABB(CombatCameraController.Get().FrustumPlanes, GetComponentInChildren<Renderer>().bounds);
        }

        public float GetDamageOverDistance(MonoBehaviour target)
        {
            // World positions are converted to a distance in grid cells before the damage falloff
            // is applied.
            int distance = CombatSceneController.Get().ActiveGrid.GetGridDistance(transform.position, target.transform.position);
            return SoldierProperties.CalcDamageOverDistance(distance);
        }

        public float GetDamageOverDistance(int distance)
        {
            return SoldierProperties.CalcDamageOverDistance(distance);
        }

        /// <summary>
        /// A cell is rejected if actors or the progressive grid disabled it, or if it already holds
        /// a soldier, cover, turret or power supply.
        /// </summary>
        public override bool CheckPlacement(GridCell cell)
        {
            if (cell.DisabledByActors || cell.DisabledByProgressiveGrid)
            {
                return false;
            }

            return !cell.HasSoldier() && !cell.HasCover() && !cell.HasTurret() && !cell.HasPowerSupply();
        }

        /// <summary>
        /// A soldier is a one-cell grid obstacle but not a grid collision.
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
            return 1;
        }

        public override int GetGridSizeY()
        {
            return 1;
        }

        // Interface: ISpecialAbility

        Transform ISpecialAbilityTarget.transform { get { return transform; } }
    }
}
