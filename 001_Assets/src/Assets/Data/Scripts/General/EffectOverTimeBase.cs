/*
 * Base for actions that last a fixed time: the constructor marks the action to auto-activate and
 * stores the end time as the current time plus the duration, and Update finishes the action once
 * that time has passed.
 */
using System;
using UnityEngine;

namespace Our
{
    public abstract class EffectOverTimeBase : Action
    {

        protected static float _RepeatInterval = 1f;

        protected ISpecialAbilityTarget _Target;
        protected float _EndTime;

        protected EffectOverTimeBase(float duration, ISpecialAbilityTarget target) : base(null)
        {
            _AutoActivate = true;
            _EndTime = Time.time + duration;
            _Target = target;
        }

        public static float RepeatInterval
        {
            get { return _RepeatInterval; }
        }


        public ISpecialAbilityTarget Target
        {
            get { return _Target; }
        }


        public override void Update()
        {
            if(_EndTime < Time.time)
            {
                Finish(this);
            }
        }

    }

}
