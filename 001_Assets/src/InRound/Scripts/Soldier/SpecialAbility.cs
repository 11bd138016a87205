/*
 * Data assets for automatic special abilities. The abstract base holds range, team and target-kind
 * settings and leaves per-tick behavior to subclasses. The heal-over-time subclass spawns a
 * healing effect on the owner each tick and heals every living soldier of the target team within
 * the grid range, except the owner itself. Healing is either a flat amount or a fraction of each
 * target's maximum health.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    /// <summary>
    /// Base class for all "passive" (automatic) special abilities.
    /// </summary>
    public abstract class SpecialAbilityPassiveBase : ScriptableObject
    {
        protected const string TAG = "SpecialAbilityPassive: ";

        /// <summary>
        /// Range in grid cells along X and Y, passed to the soldier manager's grid-range query.
        /// </summary>
        [SerializeField]
        protected int _MaxRangeX = 5;
        [SerializeField]
        protected int _MaxRangeY = 4;
        [SerializeField]
        protected Team _TargetTeam = Team.Enemy;
        [SerializeField]
        protected bool _TargetSoldier = true;
        [SerializeField]
        protected bool _TargetCover = false;

        public int MaxRangeX { get { return _MaxRangeX; } }
        public int MaxRangeY { get { return _MaxRangeY; } }
        public Team TargetTeam { get { return _TargetTeam; } }
        public bool TargetSoldier { get { return _TargetSoldier; } }
        public bool TargetCover { get { return _TargetCover; } }

        /// <summary>
        /// Called with the owning handler on each tick; Init is optional and empty by default.
        /// </summary>
        public abstract void Tick(SoldierSpecialAbilityHandler owner);

        public virtual void Init(SoldierSpecialAbilityHandler owner) { }
    }

    public class SpecialAbilityPassiveHoT : SpecialAbilityPassiveBase
    {
        [SerializeField]
        [Tooltip("This will play every tick on the Owner soldier.")]
        protected GameObject _HealingEffectPrefab;

        /// <summary>
        /// When set, _HealPerTick is a fraction of each target's MaxHealth, e.g. 0.1 on a
        /// 200-health soldier heals 20.
        /// </summary>
        [SerializeField]
        protected bool _UsePercentageHealth;

        [SerializeField]
        protected float _HealPerTick = 10.0f;

        public override void Tick(SoldierSpecialAbilityHandler owner)
        {
            if (_HealingEffectPrefab != null)
            {
                // Spawned on the owner every tick and set to destroy itself once it finishes.
                ParticleEffect effect = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_HealingEffectPrefab, owner.gameObject);
                effect.SetDestroyWhenFinishedMode();
            }

            List<Soldier> soldiers = Quanolix.Utility.GameObjectManager<Soldier, SoldierManager>.Get().GetSoldiersInGridRange(TargetTeam, owner.transform.position, _MaxRangeX, _MaxRangeY);
            // The loop runs backwards so RemoveAt does not skip entries. Null, dead and owner
            // entries are dropped, so the owner never heals itself.
            for (int i = soldiers.Count - 1; i >= 0; i--)
            {
                if (soldiers[i] == null || soldiers[i].IsDead() || soldiers[i] == owner.Soldier)
                {
                    soldiers.RemoveAt(i);
                    continue;
                }

                float healAmount = _HealPerTick;
                if (_UsePercentageHealth)
                {
                    healAmount = _HealPerTick * soldiers[i].MaxHealth;
                }
                soldiers[i].AddHealth(healAmount);
            }
        }
    }
}
