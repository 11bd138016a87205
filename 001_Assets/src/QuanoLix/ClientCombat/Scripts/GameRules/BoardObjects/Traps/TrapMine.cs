/*
 * Hidden mine that explodes on a target standing in its own cell and otherwise reveals itself when
 * a non-cover target comes within its reveal range. Once revealed, its range shrinks to its own
 * footprint, and any target found there schedules the explosion after a delay. The explosion
 * damages the stored target, spawns particles and a sound, and removes the mine. As a damage
 * receiver and special-ability target, the mine also explodes when its health is used up.
 * _MineState drives the range, the visuals and ability targeting.
 */
using UnityEngine;

namespace Our
{
	[RequireComponent (typeof (ActionCentral))]
	public class TrapMine : TrapBase, IDamageReceiver, ISpecialAbilityTarget
	{
        private const string TAG = "TrapMine: ";

        protected enum MineState
        {
            Hidden,
            Revealed,
        }

        protected MineState _MineState;

        [SerializeField]
        private bool _AlwaysShowVisuals;

        [SerializeField]
        protected GameObject _ExplosionParticlesPrefab;
        [SerializeField]
        protected string _ExplosionSoundID = string.Empty;

		protected IDamageReceiver _CurrentExplosionTarget;
        protected bool _IsTargettedBySpecialAbility;
		/// <summary>
		/// Health is kept as a fraction from 1 down to 0; the real health value only scales
		/// incoming damage.
		/// </summary>
		protected float _Health = 1.0f;

		protected bool IsInDefenseEditor
        {
            get
            {
                // True whenever a base controller exists in any mode other than the opponent
                // defense preview.
                if (MilitaryBaseController.Get() != null && MilitaryBaseController.Get().BaseMode != MilitaryBaseController.MilitaryBaseMode.OpponentDefensePreview)
                {
                    return true;
                }
                return false;
            }
        }

        public override TrapDataHandlerBase CachedDataHandler
        {
            get
            {
                return GameData.Get().TrapMineDataHandler;
            }
        }
        private TrapMineDataHandler.TrapMineProperties TrapMineProperties
        {
            get
            {
                return CachedTrapProperties as TrapMineDataHandler.TrapMineProperties;
            }
        }

        protected override void Start()
		{
            // The mine is shown up front in the defense editor or when forced; otherwise it stays
            // invisible until the reveal or trigger animation enables it.
            if (IsInDefenseEditor || _AlwaysShowVisuals)
            {
                EnableVisual();
            }
            else
            {
                DisableVisual();
            }
            base.Start();
		}

        protected override void Update()
        {
            this.UpdateSpecialAbilitySelection(CombatSceneController.Get());
            
            base.Update();
        }

		protected override void TriggerTrap()
		{
			base.TriggerTrap ();

            Vector3 spawnParticlesPos = this.transform.position;

			if (_CurrentExplosionTarget != null)
			{
				ActionCentral cachedTarget = _CurrentExplosionTarget.GetActionCentral();
                spawnParticlesPos = cachedTarget.transform.position;
				// Damage is applied on update, with the cover reduction factor taken from
				// TrapBase.
				DamageAction damageAction = DamageAction.WeaponFire(this, _CurrentExplosionTarget, TrapMineProperties._Damage, DamageAction.EDoDamage.WhenUpdated);
				damageAction.DamageInfoTarget.CoverReductionEffectiveness = _CoverReductionEffectiveness;
                cachedTarget.DoAction(damageAction);
            }

            EffectsManager.Get().SpawnParticleEffect(_ExplosionParticlesPrefab, spawnParticlesPos, Quaternion.identity);

            if (!string.IsNullOrEmpty(_ExplosionSoundID))
            {
                TCSoundManager.Get().Play(_ExplosionSoundID, spawnParticlesPos);
            }

            // No command points are refunded on this path.
            DisintegrateTrap();
		}

		protected override int GetGridTargettingRange()
		{
            // Hidden mines search their wider reveal range; revealed mines watch only their own
            // footprint.
            if (_MineState == MineState.Revealed)
            {
                return CachedDataHandler._GridSizeX;
            }
            else
            {
                return TrapMineProperties._RevealGridRange;
            }
		}

		protected override void OnTargetFound(IDamageReceiver target)
		{
            if (_MineState == MineState.Hidden)
            {
                GridCell targetCell = null;
                // A target that is not a MonoBehaviour keeps a null cell, so it can never match
                // the mine's cell and falls through to the reveal branch.
                MonoBehaviour targetAsMB = target as MonoBehaviour;
                if (targetAsMB != null)
                {
                    targetCell = Grid.GetActiveGrid().GetClosestCell(targetAsMB.transform.position);
                }

                if (targetCell == _CurrentCell)
                {
                    // Each found target overwrites this field, so the most recent one is the
                    // target damaged when the delayed TriggerTrap runs.
                    _CurrentExplosionTarget = target;
                    // Invoke calls the method by name, so renaming TriggerTrap silently breaks the
                    // delayed explosion.
                    Invoke("TriggerTrap", TrapMineProperties._ExplosionDelaySeconds);

                    StartMineTriggeredAnimation();
                }
                else
                { 
                    // Cover in range never reveals the mine.
                    if (target is Cover)
                        return;

                    _MineState = MineState.Revealed;
                    StartRevealMineAnimation();
                    // After the reset, the next update uses the revealed range and rediscovers
                    // every receiver in it, so targets already standing on the mine trigger the
                    // revealed branch.
                    ResetTargets();
                }
            }
            else
            {
                _CurrentExplosionTarget = target;
                Invoke("TriggerTrap", TrapMineProperties._ExplosionDelaySeconds);

                StartMineTriggeredAnimation();
            }
		}
        
        protected void StartRevealMineAnimation()
        {
            // With a max position of 0.5, the animation stops at full alpha and the original
            // scale, before any color change.
            var anim = EnableVisual().gameObject.AddComponent<TrapMineTriggerVisualAnimation>();

            anim._AnimSpeed = 2.0f;
            anim._MaxAnimPos = 0.5f;
        }

        protected void StartMineTriggeredAnimation()
        {
            if (_MineState == MineState.Revealed)
            {
                // GetOrAddComponent reuses the reveal animation, so a revealed mine continues from
                // 0.5 to 1.0 at speed 1, taking 0.5 s with the default duration.
                var anim = EnableVisual().gameObject.GetOrAddComponent<TrapMineTriggerVisualAnimation>();
                anim._AnimSpeed = 1.0f;
                anim._MaxAnimPos= 1.0f;
            }
            else
            {
                var anim = EnableVisual().gameObject.GetOrAddComponent<TrapMineTriggerVisualAnimation>();
                // From hidden, the full animation plays at speed 4, finishing in 0.25 s with the
                // default duration.
                anim._AnimSpeed = 4.0f;
                anim._MaxAnimPos = 1.0f;
            }
        }

        public bool IsTargetableByActiveAbility
        {
            get
            {
                return _IsTargettedBySpecialAbility;
            }
            set
            {
                // Hidden mines can never be marked as ability targets, whatever value is assigned.
                if (_MineState != MineState.Revealed)
                {
                    _IsTargettedBySpecialAbility = false;
                }
                else
                {
                    _IsTargettedBySpecialAbility = value;
                }
            }
        }
        public ActionCentral GetActionCentral()
		{
			return GetComponent <ActionCentral> ();
		}
		public void TakeRawDamage (float rawDamage)
		{
			// For a property health of 50, a hit of 20 leaves 0.6, and a further hit of 30 leaves
			// 0 and sets off the explosion.
			float damageFactor = rawDamage / TrapMineProperties._Health;
			_Health = Mathf.Max(_Health - damageFactor, 0.0f);
			
			if (!IsAlive())
			{
				// When destroyed by damage with no stored target, the mine only plays its effects
				// before being removed.
				TriggerTrap();
			}
    	}
		public float TakeDamage(float damage)
		{
			TakeRawDamage(damage);
			// The full incoming damage is reported back, not the fraction removed.
			return damage;
    	}

		public void ShowDamage(float damage)
		{}

		public bool IsAlive()
		{
			return _Health > 0.0f;
		}

        //Begin IDamageReceiver
		public ActionCentral ActionCentral
		{
			get
			{
				return GetActionCentral();
			}
		}
        //End IDamageReceiver

        //Begin ISpecialAbilityTarget
        public bool CanBeTargetedBy(SpecialAbilityBase specialAbility)
        {
            // Only burst fire and explosive grenade abilities can target a mine.
            if (specialAbility is SpecialAbilityBurstFire || specialAbility is SpecialAbilityExplosiveGrenade)
                return true;
            return false;
        }

        Transform ISpecialAbilityTarget.transform
        { 
            get
            {
                return transform;
            }
        }
        //End ISpecialAbilityTarget
	}
}
