/*
 * Applies incoming damage to the IDamageReceiver on the same GameObject, either at once or spread
 * over several ticks. OnDamageAction applies a single-tick hit immediately and shows the damage
 * number, while a multi-tick hit becomes a DamageState entry that Update works through over time.
 * Soldiers take damage through their cover-aware overload; for other receivers, a killing
 * single-tick hit sends at most one emplacement-destroyed analytics event over the component's
 * lifetime.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public class DamageHandlerComponent : MonoBehaviour
    {
        private IDamageReceiver _Receiver;
        private List<DamageState> _DamageStates;
        /// <summary>
        /// Set once the destroyed event has been sent, so later hits on a dead receiver do not send
        /// it again.
        /// </summary>
        private bool _DestroyedNotificationSent;

        private void Awake()
        {
            // We must have a script inheriting from IDamageReceiver interface
            _Receiver = GetComponent(typeof(IDamageReceiver)) as IDamageReceiver;
            if (_Receiver == null)
            {
                Debug.LogError("No component found which inherits from the IDamageReceiver interface!");
            }

            // Starts empty; entries are only added by multi-tick hits.
            _DamageStates = new List<DamageState>();
        }

        private void Update()
        {
            // Iterates backwards so RemoveAt does not skip the entry that follows.
            for (int i = _DamageStates.Count - 1; i >= 0; --i)
            {
                // Check to see if the instigator of the damage died - for example a soldier that has died but his bomb is still primed
                if ((_DamageStates[i].ShootAction != null) && _DamageStates[i].ShootAction.Finished)
                {
                    _DamageStates.RemoveAt(i);
                }
                else if (Time.time >= _DamageStates[i].NextDamageTime)
                {
                    // Example: Damage 30 with NumTicks 3 and Duration 2 gives 10 per tick every
                    // 0.667 seconds; NextDamageTime starts at the time the state was added, so the
                    // first tick lands on the next Update.
                    float damage = _DamageStates[i].DamagePerTick;
                    if (_Receiver is Soldier)
                    {
                        // Damage a soldier with cover reduction
                        damage = (_Receiver as Soldier).TakeDamage(damage, _DamageStates[i]._DamageInfo.CoverReductionEffectiveness);
                    }
                    else
                    {
                        // Damage generic receiver
                        damage = _Receiver.TakeDamage(damage);
                    }

                    // At most one tick per state per frame; if frames run longer than the
                    // interval, NextDamageTime lags and the remaining ticks fire on consecutive
                    // frames until it catches up.
                    _DamageStates[i].TicksRemaining = _DamageStates[i].TicksRemaining - 1;
                    if (_DamageStates[i].TicksRemaining <= 0)
                    {
                        _DamageStates.RemoveAt(i);
                    }
                    else
                    {
                        _DamageStates[i].NextDamageTime += _DamageStates[i].DamageInterval;
                    }
                }
            }
        }

        public void OnDamageAction(DamageAction.ReceiverDamageInfo damageInfo)
        {
            // Only hits with more than one tick are deferred, which also keeps NumTicks above zero
            // for the per-tick divisions in DamageState.
            if (damageInfo.NumTicks > 1)
            {
                _DamageStates.Add(new DamageState(damageInfo));
            }
            else
            {
                float damage = 0;
                if (_Receiver is Soldier)
                {
                    // Damage a soldier with cover reduction
                    damage = (_Receiver as Soldier).TakeDamage(damageInfo.Damage, damageInfo.CoverReductionEffectiveness);
                }
                else
                {
                    // Damage generic receiver
                    damage = _Receiver.TakeDamage(damageInfo.Damage);

                    // Only non-soldier receivers are checked for death here, and only on
                    // single-tick hits; tick damage in Update never sends analytics.
                    if(!_Receiver.IsAlive())
                    {
                        SendEmplacementDeathAnalytics(damageInfo);
                    }
                }
                // Shows the amount returned by TakeDamage, not the requested damage.
                _Receiver.ShowDamage(damage);
            }
        }

        #region Private Methods
        private void SendEmplacementDeathAnalytics(DamageAction.ReceiverDamageInfo damageInfo)
        {
            if(_DestroyedNotificationSent)
            {
                return;
            }

            _DestroyedNotificationSent = true;
            GameDataHandlerBase gameDataHandler = null;

            // Only turrets and power generators provide a data handler to report; any other
            // receiver sends nothing.
            TurretBase turret = damageInfo.Receiver as TurretBase;
            if (turret != null)
            {
                gameDataHandler = turret.CachedDataHandler;
            }
            else
            {
                PowerGeneratorBase generator = damageInfo.Receiver as PowerGeneratorBase;
                if (generator != null)
                {
                    gameDataHandler = generator.CachedDataHandler;
                }
            }

            if(gameDataHandler != null)
            {
                // The instigator's type picks the event; other instigator types send nothing, but
                // the sent flag is already set.
                if (damageInfo.Instigator is WeaponThrowable)
                {
                    GameplayEventLogger.Get().SendEmplacementDestroyedBySpecialAbility(gameDataHandler.GameDataTypeID);
                }
                else if (damageInfo.Instigator is Soldier)
                {
                    GameplayEventLogger.Get().SendEmplacementDestroyedByPrimary(gameDataHandler.GameDataTypeID);
                }
                else if (damageInfo.Instigator is CommanderSpecialAbilityBase)
                {
                    GameplayEventLogger.Get().SendEmplacementDestroyedByCommanderAbility(gameDataHandler.GameDataTypeID);
                }
            }
        }
        #endregion

        #region Toolset functions
        /// <summary>
        /// One pending multi-tick hit: when the next tick is due and how many ticks remain, with
        /// the per-tick amount and spacing derived from the hit's totals.
        /// </summary>
        private class DamageState
        {
            public DamageAction.ReceiverDamageInfo _DamageInfo;

            public float NextDamageTime
            {
                get;
                set;
            }

            public int TicksRemaining
            {
                get;
                set;
            }

            public DamageState(DamageAction.ReceiverDamageInfo damageInfo)
            {
                _DamageInfo = damageInfo;
                // Due immediately, so the first tick does not wait an interval.
                NextDamageTime = Time.time;
                TicksRemaining = damageInfo.NumTicks;
            }

            public MonoBehaviour Instigator
            {
                get { return _DamageInfo != null ? _DamageInfo.Instigator : null; }
            }

            public Action ShootAction
            {
                get { return _DamageInfo != null ? _DamageInfo.ShootAction : null; }
            }

            public float DamagePerTick
            {
                // Zero when there is no damage info.
                get { return _DamageInfo != null ? _DamageInfo.Damage / _DamageInfo.NumTicks : 0f; }
            }

            public float DamageInterval
            {
                get { return _DamageInfo != null ? _DamageInfo.Duration / _DamageInfo.NumTicks : 0f; }
            }
        }
        #endregion
    }
}
