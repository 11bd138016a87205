/*
 * Keeps a soldier stunned while at least one stunner is registered. Stunners are added without
 * duplicates and removed one at a time, and Update finishes the action once the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
    public class SoldierStunAction : Action
    {
        private List<MonoBehaviour> _Stunners = new List<MonoBehaviour>();

        protected SoldierStunAction(MonoBehaviour creator) : base(creator)
        {
            _Unique = true;
        }

        public static SoldierStunAction Create(MonoBehaviour instigator, MonoBehaviour stunner)
        {
            SoldierStunAction action = new SoldierStunAction(instigator);
            action.AddStunner(stunner);
            return action;
        }

        public void AddStunner(MonoBehaviour stunner)
        {
            _Stunners.AddWithoutDuplicate(stunner);
        }

        /// <summary>
        /// Duplicates are never stored, so a single Remove fully releases a stunner.
        /// </summary>
        public void RemoveStunner(MonoBehaviour stunner)
        {
            _Stunners.Remove(stunner);
        }

        public override void Update()
        {
            if (_Stunners.Count < 1)
                Finish(this);
        }
    }
}
