/*
 * MonoBehaviour that owns actions, sorts them into inactive and active lists, and runs Update and
 * LateUpdate on the active ones every frame. DoAction gives an action its central, lets listeners
 * react, then files the action by its state. DoActionLater defers that work to the start of the
 * next Update. Each Update handles deferred actions, drops finished inactive actions, promotes
 * newly active ones and offers the rest to listeners again. It then updates the active actions and
 * removes any that finish. Lookup and finish helpers select active actions by type, either
 * including subclasses or matching the exact type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class ActionCentral: UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Listeners receive the central and an action, and may activate or finish the action.
    /// </summary>
    public delegate void OnActionDelegate(ActionCentral actionCentral, Action action);

#region Private fields

    protected ActionCentral.OnActionDelegate _OnAction;
    /// <summary>
    /// Received actions that are neither active nor finished. Update re-checks their state every
    /// frame.
    /// </summary>
    protected List<Action> _InactiveActions = new List<Action>();
    /// <summary>
    /// Actions updated every frame. Only Active actions are added, and Update removes the ones that
    /// finish.
    /// </summary>
    protected List<Action> _ActiveActions = new List<Action>();
    /// <summary>
    /// Actions queued by DoActionLater. They go through DoAction at the start of the next Update.
    /// </summary>
    protected List<Action> _PostponedActions = new List<Action>();

#endregion
#region Public methods

    //this way other objects (especially loaders) could add delegates in the future (for example disable finished actions or create its own)
    public void AddListener(ActionCentral.OnActionDelegate onActionDelegate)
    {
        _OnAction += onActionDelegate;
    }

    public void RemoveListener(ActionCentral.OnActionDelegate onActionDelegate)
    {
        _OnAction -= onActionDelegate;
    }

    /// <summary>
    /// The order matters. OnReceived runs first, so an auto-activating action is already Active,
    /// with its uniqueness applied, before listeners see it. An action that is Finished after
    /// OnReceived is dropped before it reaches listeners or any list.
    /// </summary>
    public virtual void DoAction(Action action)
    {
        if (action == null)
        {
            return;
        }
        
        action.OnReceived(this);

        if (action.Finished)
        {
            return;//!!!this should be here if we want to finish action from inside via Activate()
        }

        if (_OnAction != null)
        {
            _OnAction(this, action); //this is where actions which are connected to buttons and other events should be changed
        }

        // State is read after the listeners run. An action a listener activated goes straight to
        // the active list, and one a listener finished goes nowhere.
        if (action.Active)
        {
            _ActiveActions.Add(action);
        }
        else if (!action.Finished)
        {
            _InactiveActions.Add(action);
        }
    }

    /// <summary>
    /// There is no null check here. A null entry is skipped later, because DoAction returns on
    /// null.
    /// </summary>
    public virtual void DoActionLater(Action action)
    {
        _PostponedActions.Add(action);
    }

//This is for active actions because it is impossible to work with inactive actions in any logical way no matter what you do.
//Think twice before you implement any other methods operating on inactive actions.
    public T GetActiveAction<T>() where T : Action
    {
        // Returns the first active match in list order, or null when there is none. The cast holds
        // because the predicate only accepts T or its subclasses.
        return (T)GetActiveAction(aa => (aa.GetType() == typeof(T) || aa.GetType().IsSubclassOf(typeof(T))));
    }

    public T GetActiveActionExact<T>() where T : Action
    {
        return (T)GetActiveAction(aa => (aa.GetType() == typeof(T)));
    }

    /// <summary>
    /// Appends matches to the caller's list without clearing it first.
    /// </summary>
    public void GetActiveActions<T>(List<T> actions) where T : Action
    {
        GetActiveActions<T>(actions, aa => (aa.GetType() == typeof(T) || aa.GetType().IsSubclassOf(typeof(T))));
    }

    public void GetActiveActionsExact<T>(List<T> actions) where T : Action
    {
        GetActiveActions<T>(actions, aa => (aa.GetType() == typeof(T)));
    }

    /// <summary>
    /// Finishes and removes only the first matching active action.
    /// </summary>
    public void FinishActiveAction<T>(object finisher) where T : Action
    {
        FinishActiveAction(finisher, aa => (aa.GetType() == typeof(T) || aa.GetType().IsSubclassOf(typeof(T))));
    }

    public void FinishActiveActionExact<T>(object finisher) where T : Action
    {
        FinishActiveAction(finisher, aa => (aa.GetType() == typeof(T)));
    }

    public void FinishActiveActions<T>(object finisher) where T : Action
    {
        FinishActiveActions(finisher, aa => (aa.GetType() == typeof(T) || aa.GetType().IsSubclassOf(typeof(T))));
    }

    public void FinishActiveActionsExact<T>(object finisher) where T : Action
    {
        FinishActiveActions(finisher, aa => (aa.GetType() == typeof(T)));
    }

    /// <summary>
    /// An action activated since the last Update stays in the inactive list until that Update runs,
    /// so it can still be matched and finished here.
    /// </summary>
    public void FinishInactiveActions<T>(object finisher) where T : Action
    {
        FinishInactiveActions(finisher, aa => (aa.GetType() == typeof(T) || aa.GetType().IsSubclassOf(typeof(T))));
    }

    /// <summary>
    /// Linear scan in list order, so when several actions match, the earliest added wins.
    /// </summary>
    public Action GetActiveAction(Func<Action, bool> CheckType)
    {
        for (int i = 0; i < _ActiveActions.Count; i++)
        {
            Action action = _ActiveActions[i];

            if (CheckType(action))
            {
                return action;
            }
        }

        return null;
    }

    public void GetActiveActions<T>(List<T> actions, Func<Action, bool> CheckType) where T : Action
    {
        for (int i = 0; i < _ActiveActions.Count; i++)
        {
            Action action = _ActiveActions[i];

            if (CheckType(action))
            {
                actions.Add((T)action);
            }
        }
    }

    /// <summary>
    /// Stops after the first match, so removing by index cannot disturb the loop.
    /// </summary>
    public void FinishActiveAction(object finisher, Func<Action, bool> CheckType)
    {
        for (int i = 0; i < _ActiveActions.Count; i++)
        {
            Action action = _ActiveActions[i];

            if (CheckType(action))
            {
                action.Finish(finisher);
                _ActiveActions.RemoveAt(i);
                return;
            }
        }
    }

    public void FinishActiveActions(object finisher, Func<Action, bool> CheckType)
    {        
        for (int i = 0; i < _ActiveActions.Count; i++)
        {
            Action action = _ActiveActions[i];

            if (CheckType(action))
            {
                action.Finish(finisher);
                _ActiveActions.RemoveAt(i);
                // Steps back so the entry shifted into slot i is not skipped. For example, with
                // [A, B] both matching, removing A moves B to index 0, and i-- followed by i++
                // checks index 0 again.
                i--;
            }
        }
    }

    public void FinishInactiveActions(object finisher, Func<Action, bool> CheckType)
    {
        for (int i = 0; i < _InactiveActions.Count; i++)
        {
            Action action = _InactiveActions[i];

            if (CheckType(action))
            {
                action.Finish(finisher);
                _InactiveActions.RemoveAt(i);
                i--;
            }
        }
    }

#endregion
#region Update methods

    private void Update()
    {
        // Count is re-read on every pass. Actions queued by DoActionLater while this loop runs
        // (from OnReceived or a listener) are handled in the same pass before the list is cleared.
        for (int i = 0; i < _PostponedActions.Count; i++)
        {
            DoAction(_PostponedActions[i]);
        }
        _PostponedActions.Clear();

        for (int i = 0; i < _InactiveActions.Count; i++)
        {
            Action action = _InactiveActions[i];

            if (action.Finished)//action could be finished by another
            {
                _InactiveActions.RemoveAt(i);
                i--;
                continue;
            }

            // The action was activated elsewhere after it was filed. It moves to the active list
            // before the active loop below runs, so it gets its first Update in this same frame.
            if (action.Active)
            {
                _ActiveActions.Add(action);
                _InactiveActions.RemoveAt(i);
                i--;
                continue;
            }

            // Listeners see each still-inactive action once per frame, so they can activate it in
            // response to events.
            if (_OnAction != null)
            {
                _OnAction(this, action);

                if (action.Active)
                {
                    _ActiveActions.Add(action);
                    _InactiveActions.RemoveAt(i);
                    i--;
                    continue;
                }
            }
        }

        // This loop copes with the list changing during action.Update(), for example when another
        // action's Update finishes and removes entries or DoAction adds new ones.
        for (int i = 0; i < _ActiveActions.Count; i++)
        {
            Action action = _ActiveActions[i];

            if (!action.Finished)//action could be finished by another
            {
                action.Update();
            }

            // Searches backwards from min(i, Count - 1) for the same action, because removing
            // earlier entries shifts it to a lower index. Example: with [A, B, C] at i = 2, if C's
            // Update removes A, the list becomes [B, C], the search starts at index 1, finds C
            // there, and sets i = 1.
            int index = _ActiveActions.LastIndexOf(action, Mathf.Min(i, _ActiveActions.Count - 1));
            if (index >= 0)
            {
                i = index;
            }

            // A finished action is removed at the index just found. Then i-- makes the loop
            // revisit that slot, which now holds the next entry.
            if (action.Finished)
            {
                if (index >= 0)
                {
                    _ActiveActions.RemoveAt(index);
                }
                i--;
            }
        }
    }

    /// <summary>
    /// Runs after every Update in the frame. This loop does not check Finished, so an action
    /// finished after Update still gets its LateUpdate call this frame.
    /// </summary>
    private void LateUpdate()
    {
        for (int i = 0; i < _ActiveActions.Count; i++)
        {
            _ActiveActions[i].LateUpdate();
        }
    }

#endregion
}
