/*
 * One shooting attack by a soldier at a target, driven by fire animation events. Create records
 * the target, shots per animation, the audio handler and the child gun. On each event OnFire deals
 * damage through one reused DamageAction when the gun spawns no projectile, then plays the shot
 * sound and the gun's shot effects aimed at the target's shooting transform.
 */
using UnityEngine;
using System;

namespace Our
{
    public class SoldierShootAction : Action
    {
        /// <summary>
        /// Setting the target also resolves the transform shots aim at; a null target clears it.
        /// </summary>
        public MonoBehaviour Target { get
            {
                return _Target;
            } 
            private set
            {
                _Target = value;
                ShootTransformTarget = (Target == null) ? null : EffectTarget.GetEffectTargetTransform(Target, EffectType.Shooting);
            } }

        public Transform ShootTransformTarget { get; private set; }

        public int ShotsPerAttack { get { return _ShotsPerAttack; } }
        public int ShotsFired { get; set; }

        protected MonoBehaviour _Target;
        protected int _ShotsPerAttack;
        protected DamageAction _DamageAction;
        protected AudioHandler _AudioHandler;
        protected WeaponGun _WeaponGun;

        protected SoldierShootAction(MonoBehaviour creator) : base(creator)
        {
            _Unique = true;
        }

        public static SoldierShootAction Create(Soldier instigator, TargetSelector.TargetInfo targetInfo)
        {
            SoldierShootAction action = new SoldierShootAction(instigator);
            action.Target = targetInfo._Target;
            action._ShotsPerAttack = instigator.FireEventsPerShotAnimation;
            action._AudioHandler = instigator.AudioHandler;

            action._WeaponGun = instigator.GetComponentInChildren<WeaponGun>();
            return action;
        }

        public override void Activate(object activator)
        {
            base.Activate(activator);
        }

        public void OnFire(AnimationEvent animEvent)
        {
            // Without a gun, or with a gun that spawns no projectile, the DamageAction is created
            // and handed to the target's ActionCentral only once, then reused on later events.
            if (_WeaponGun == null || !_WeaponGun.SpawnsProjectile)
            {
                if (_DamageAction == null)
                {
                    ActionCentral ac = Target.GetComponent<ActionCentral>();
                    Soldier instigator = Creator as Soldier;

                    if (ac != null && instigator != null)
                    {
                        _DamageAction = DamageAction.WeaponFire(instigator, this);
                        ac.DoAction(_DamageAction);
                    }
                }
            }

            // For projectile guns _DamageAction stays null, so OnFire deals no damage for them.
            if (_DamageAction != null)
                _DamageAction.DoDamage();

            if (_AudioHandler != null)
                _AudioHandler.PlayShot();

            if (_WeaponGun != null)
            {
                _WeaponGun.PlayShotEffects(ShootTransformTarget);
            }
        }
    }
}
