/*
 * MonoBehaviour flag that lets code defer callbacks while it is blocked. Block starts a new
 * callback list, AddActionOnUnblock queues a callback, and Unblock clears the flag and runs the
 * queued callbacks in order. Watcher lazily finds the UpdateBlock on a Transform or its ancestors
 * and forwards calls to it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace Our
{
    using Action = System.Action;
    public class UpdateBlock : MonoBehaviour
    {
#region Consts

        private const string TAG = "UpdateBlock: ";

#endregion
#region Private fields

        private List<Action> _ActionOnUnblock;

#endregion
#region Public properties

        public bool IsBlocked
        {
            get;
            private set;
        }

#endregion
#region Public methods

        public void Block()
        {
            IsBlocked = true;
            // Each Block creates a new list, so callbacks queued before a second Block without an
            // Unblock between them are dropped.
            _ActionOnUnblock = new List<Action>();
        }

        public void Unblock()
        {
            IsBlocked = false;
            // Requires a prior Block, because the list is null otherwise. The list is detached
            // before it runs, so a callback that calls Block again gets a fresh list instead of
            // adding to the one being invoked.
            var actions = _ActionOnUnblock;
            _ActionOnUnblock = null;
            actions.ForEach(action => action.Invoke());
        }

        public void AddActionOnUnblock(Action action)
        {
            // Only valid between Block and Unblock, because the list exists only during that time.
            _ActionOnUnblock.AddWithoutDuplicate(action);
        }

#endregion
#region Nested types

        public class Watcher
        {
            private Transform _Parent;
            private UpdateBlock _UpdateBlock;

        #region Construction

            public Watcher(Transform parent)
            {
                _Parent = parent;
            }

        #endregion
        #region Properties

            private UpdateBlock UpdateBlock
            {
                get
                {
                    // The found component is cached. While nothing is found, including after the
                    // block has been destroyed, the lookup runs again on every access.
                    // GetComponentInParent also checks the given Transform itself.
                    if (_UpdateBlock == null)
                    {
                        _UpdateBlock = _Parent.GetComponentInParent<UpdateBlock>();
                    }

                    return _UpdateBlock;
                }
            }

            public bool IsBlocked
            {
                get
                {
                    return UpdateBlock.IsBlocked;
                }
            }

        #endregion
        #region Public methods

            public void AddActionOnUnblock(Action action)
            {
                UpdateBlock.AddActionOnUnblock(action);
            }

        #endregion
        }

#endregion
    }
}
