/*
 * Turns requests to a SoldierBrain into impulse objects whose Trigger converts them into queued
 * actions. Move and special-ability impulses build a new action when triggered and report whether
 * the brain accepted it. The stun impulse works differently: its constructor changes the brain's
 * shared StunAction by adding or removing an instigator, and Trigger only queues that shared
 * action. Constructing a StunImpulse therefore already changes stun state, even if Trigger is
 * never called.
 */
using UnityEngine;
using Our;

namespace Our
{
    public abstract class ImpulseBase
    {
        private const string TAG = "ImpulseBase: ";

        protected SoldierBrain _Brain;

        /// <summary>
        /// Because this constructor is private, subclasses must use the constructor that takes a
        /// brain.
        /// </summary>
        private ImpulseBase()
        {
        }

        public ImpulseBase(SoldierBrain brain)
        {
            _Brain = brain;
        }

        /// <summary>
        /// Returns true when the impulse got its action to the brain. Move and special-ability
        /// impulses pass on EnqueueAction's result.
        /// </summary>
        public abstract bool Trigger();
    }

    public class MoveImpulse : ImpulseBase
    {
        private const string TAG = "MoveImpulse: ";

        private GridCell _Destination;

        public MoveImpulse(SoldierBrain brain, GridCell destination) : base(brain)
        {
            _Destination = destination;
        }

        public override bool Trigger()
        {
            if (_Destination != null)
            {
                // The callback handed to the action plays the illegal-movement sound on the
                // soldier's body.
                SoldierMoveAction action = SoldierMoveAction.Create(_Brain._Soldier, _Destination, 
                    illegalMoveAction =>
                {
                        _Brain._SoldierBody.AudioHandler.PlayIllegalMovement();
                });

                // False when the brain refuses the action, for instance a move while a stunned
                // effect is active.
                return _Brain.EnqueueAction(action);
            }

            return false;
        }
    }

    public class SpecialAbilityImpulse : ImpulseBase
    {
        private const string TAG = "SpecialAbilityImpulse: ";

        private ISpecialAbilityTarget _Target;

        public SpecialAbilityImpulse(SoldierBrain brain, ISpecialAbilityTarget target) : base(brain)
        {
            _Target = target;
        }

        public override bool Trigger()
        {
            if (_Target != null)
            {
                var soldierSpecialAbilityAction = SoldierSpecialAbilityAction.Create(_Brain._Soldier, _Target);
                return _Brain.EnqueueAction(soldierSpecialAbilityAction);
            }

            return false;
        }
    }

    public class StunImpulse : ImpulseBase
    {
        private const string TAG = "StunImpulse: ";
        private MonoBehaviour _Instigator;

        public StunImpulse(SoldierBrain brain, MonoBehaviour instigator, bool stun) : base(brain)
        {
            _Instigator = instigator;

            if (stun)
                AddStunner();
            else
                RemoveStunner();
        }

        public override bool Trigger()
        {
            // Reports true whatever EnqueueAction returns. That method refuses null or already
            // active actions.
            _Brain.EnqueueAction(_Brain.StunAction);
            return true;
        }

        private void AddStunner()
        {
            // Several instigators share one stun action. A new action is created only when the
            // brain has none yet.
            if (_Brain.StunAction != null)
                _Brain.StunAction.AddStunner(_Instigator);
            else
                _Brain.StunAction = SoldierStunAction.Create(_Brain, _Instigator);
        }

        private void RemoveStunner()
        {
            // With no stun action there is nothing to remove, so the call does nothing.
            if (_Brain.StunAction != null)
                _Brain.StunAction.RemoveStunner(_Instigator);
        }
    }
}
