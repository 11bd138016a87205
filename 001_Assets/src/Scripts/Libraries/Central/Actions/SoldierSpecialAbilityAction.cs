/*
 * A special ability use aimed at an ISpecialAbilityTarget. Setting the target also resolves the
 * transform that effects aim at. Both methods look up the creator's SoldierSpecialAbilityHandler.
 * One passes this action to the handler; the other returns the ability's animation trigger, or
 * null when there is no handler or no ability.
 */
using UnityEngine;
using System;

namespace Our
{
    public class SoldierSpecialAbilityAction : Action
    {
        private ISpecialAbilityTarget _Target;
        public bool _AnimActivated = false;

        public ISpecialAbilityTarget Target
        {
            get
            {
                return _Target;
            }
            private set
            {
                _Target = value;
                AbilityTransformTarget = (Target == null) ? null : EffectTarget.GetEffectTargetTransform(Target.transform, EffectType.Shooting);
            }
        }

        public Transform AbilityTransformTarget { get; private set; }

        protected SoldierSpecialAbilityAction(MonoBehaviour creator)
            : base(creator)
        {
            _Unique = true;
        }

        public static SoldierSpecialAbilityAction Create(Soldier instigator, ISpecialAbilityTarget target)
        {
            SoldierSpecialAbilityAction action = new SoldierSpecialAbilityAction(instigator);
            action.Target = target;
            return action;
        }

        /// <summary>
        /// Does nothing when the creator has no handler.
        /// </summary>
        public void PerformSpecialAbility()
        {
            SoldierSpecialAbilityHandler soldierAbilityHandler = _Creator.GetComponent<SoldierSpecialAbilityHandler>();
            if (soldierAbilityHandler != null)
            {
                soldierAbilityHandler.OnSoldierSpecialAbilityAction(this);
            }
        }

        public string GetSpecialAbilityTrigger()
        {
            SoldierSpecialAbilityHandler soldierAbilityHandler = _Creator.GetComponent<SoldierSpecialAbilityHandler>();
            if (soldierAbilityHandler != null && soldierAbilityHandler.SpecialAbility != null)
            {
                return soldierAbilityHandler.SpecialAbility.AnimationTrigger;
            }
            return null;
        }
    }
}
