/*
 * Combines speed overrides from several sources into one multiplier for a soldier. Create reuses
 * the action already active on the central or makes a new one, then registers or refreshes the
 * caller's entry. Each Update expires entries whose time has run out and recomputes the
 * multiplier. When no entry remains valid, it resets the soldier's speed to 1 and finishes. When a
 * registered instigator calls Finish, only that instigator's entry is invalidated.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Our
{
    public class SoldierOverrideMovementSpeedAction : Action
    {
        private const string TAG = "SoldierOverrideMovementSpeedAction: ";

        public enum MovementOverrideType { Default, Mud, Count }

        /// <summary>
        /// Invalid entries stay in the dictionary, and AddInstigator can revive them.
        /// </summary>
        private Dictionary<MonoBehaviour, MovementSpeedOverrideInstigator> _Instigators = new Dictionary<MonoBehaviour, MovementSpeedOverrideInstigator>();

        private float _GlobalSpeedModifier = 1.0f;

        #region Properties
        public float GlobalSpeedModifier { get { return _GlobalSpeedModifier; } }
        #endregion

        protected SoldierOverrideMovementSpeedAction(MonoBehaviour creator)
            : base(creator)
        {
            _Unique = true;
            _AutoActivate = true;
        }

        /// <summary>
        /// Re-adding a known instigator overwrites its values and restarts its timer instead of
        /// stacking a second entry.
        /// </summary>
        protected void AddInstigator(MonoBehaviour instigator, float duration, float speedModificator, MovementOverrideType movementType)
        {
            MovementSpeedOverrideInstigator newInstigator;
            if (_Instigators.TryGetValue(instigator, out newInstigator))
            {
                newInstigator._MovementType = movementType;
                newInstigator._Duration = duration;
                newInstigator._Speed = speedModificator;
                newInstigator._TimeStarted = Time.timeSinceLevelLoad;
                newInstigator._Valid = true;
            }
            else
            {
                MovementSpeedOverrideInstigator item = new MovementSpeedOverrideInstigator();
                item._Instigator = instigator;
                item._Speed = speedModificator;
                item._Duration = duration;
                item._MovementType = movementType;
                item._TimeStarted = Time.timeSinceLevelLoad;
                item._Valid = true;

                _Instigators.Add(instigator, item);
            }
        }

        public static SoldierOverrideMovementSpeedAction Create(MonoBehaviour instigator, ActionCentral central, float duration, float speedModificator, MovementOverrideType movementType)
        {
            // Check if central already has the action
            SoldierOverrideMovementSpeedAction action = central.GetActiveAction<SoldierOverrideMovementSpeedAction>();
            if (action == null)
                action = new SoldierOverrideMovementSpeedAction(instigator);

            action.AddInstigator(instigator, duration, speedModificator, movementType);
            return action;
        }

        /// <summary>
        /// The instigator must already be registered, because the dictionary indexer throws for
        /// unknown keys. Only the timer restarts; the values stay the same.
        /// </summary>
        public void RefreshSpeedOverrideDuration(MonoBehaviour instigator)
        {
            _Instigators[instigator]._TimeStarted = Time.timeSinceLevelLoad;
        }

        /// <summary>
        /// Counts one valid entry per override type, the first one met in dictionary enumeration,
        /// and multiplies them. A Default entry at 0.5 and a Mud entry at 0.4 give 0.2. With none
        /// valid, the result is 1.
        /// </summary>
        private void UpdateGlobalSpeedModifier()
        {
            _GlobalSpeedModifier = 1.0f;
            for (int i = 0; i < (int)MovementOverrideType.Count; ++i)
            {
                foreach (MovementSpeedOverrideInstigator data in _Instigators.Values)
                    if (data._Valid && (int)data._MovementType == i)
                    {
                        _GlobalSpeedModifier *= data._Speed;
                        break;
                    }
            }
            Central.GetComponent<Soldier>().SpeedModificator = _GlobalSpeedModifier;
        }

        /// <summary>
        /// Calls base.Finish directly, bypassing the instigator check in the Finish override.
        /// </summary>
        private void FinishAction()
        {
            Soldier soldier = Central.GetComponent<Soldier>();
            soldier.SpeedModificator = 1.0f;
            base.Finish(this);
        }

        /// <summary>
        /// A registered finisher only withdraws its own contribution. Any other finisher ends the
        /// action through base.Finish, without the speed reset that FinishAction performs.
        /// </summary>
        public override void Finish(object finisher)
        {
            MonoBehaviour finisherMB = finisher as MonoBehaviour;
            if ((finisherMB != null && _Instigators.ContainsKey(finisherMB)))
            {
                _Instigators[finisherMB]._Valid = false;
                UpdateGlobalSpeedModifier();
                return;
            }
            else
                base.Finish(finisher);
        }

        /// <summary>
        /// Expiry uses time since level load, so an entry started at 10 with duration 3 expires
        /// once the clock passes 13. When no valid entries remain, the action finishes and the
        /// recomputed multiplier is 1.
        /// </summary>
        protected void UpdateInstigators()
        {
            int count = 0;
            bool doUpdate = false;
            foreach (MovementSpeedOverrideInstigator instigator in _Instigators.Values)
            {
                if (!instigator._Valid) continue;

                count++;
                if (Time.timeSinceLevelLoad - instigator._TimeStarted > instigator._Duration)
                {
                    instigator._Valid = false;
                    count--;
                    doUpdate = true;
                }
            }
            if (count < 1)
            {
                FinishAction();
            }
            if (doUpdate == true)
            {
                UpdateGlobalSpeedModifier();
            }
        }

        /// <summary>
        /// Pushes the initial multiplier to the soldier as soon as the action becomes active.
        /// </summary>
        public override void Activate(object activator)
        {
            base.Activate(activator);

            UpdateGlobalSpeedModifier();
        }

        public override void Update()
        {
            UpdateInstigators();
        }

        /// <summary>
        /// One record per instigator. _Valid is false once the entry has expired or been finished.
        /// </summary>
        public class MovementSpeedOverrideInstigator
        {
            public MonoBehaviour _Instigator;
            public MovementOverrideType _MovementType;
            public float _TimeStarted;
            public bool _Valid;
            public float _Speed = 1.0f;
            public float _Duration = 1.0f;
        }
    }
}
