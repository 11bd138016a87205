/*
 * Base class for work items that pass through three states (Inactive, Active, Finished) and are
 * handed to an ActionCentral. The central calls OnReceived, keeps the action in its inactive or
 * active list, and calls Update and LateUpdate on it while it is active. Subclasses set the
 * protected flags for two behaviours. One makes activation finish other active actions of the same
 * type. The other makes the action activate itself as soon as it is received.
 */
using UnityEngine;
using System;


public abstract class Action
{
#region Construction

    /// <summary>
    /// Every action starts Inactive and has no central until OnReceived is called.
    /// </summary>
    protected Action(UnityEngine.MonoBehaviour creator)
    {
        _Creator = creator;
        _Status = Status.Inactive;
    }

#endregion
#region Private fields

    //has same value through all action's life
    protected bool _Unique = false;
    /// <summary>
    /// With _Unique set, activation finishes active actions of this type and of its subclasses.
    /// _Unique is checked first, so _UniqueExact only applies when _Unique is false, and it matches
    /// the exact type only.
    /// </summary>
    protected bool _UniqueExact = false;
    /// <summary>
    /// When set, OnReceived activates the action at once, so DoAction files it straight into the
    /// active list.
    /// </summary>
    protected bool _AutoActivate = false;

#endregion
#region Protected properties

    protected enum Status
    {
        Inactive,
        Active,
        Finished,
    }

    protected Status _Status
    {
        get;
        private set;
    }

    protected MonoBehaviour _Creator
    {
        get;
        private set;
    }

    public MonoBehaviour Creator
    {
        get
        {
            return _Creator;
        }
    }

    protected ActionCentral _Central
    {
        get;
        private set;
    }

    public ActionCentral Central
    {
        get
        {
            return _Central;
        }
    }

#endregion
#region Public properties

    public bool Inactive
    {
        get
        {
            return (_Status == Status.Inactive);
        }
    }

    public bool Active
    {
        get
        {
            return (_Status == Status.Active);
        }
    }

    public bool Finished
    {
        get
        {
            return (_Status == Status.Finished);
        }
    }

#endregion
#region Public methods

    /// <summary>
    /// Only an Inactive action can be activated. Calling this on an Active or Finished action does
    /// nothing, so a finished action is never revived.
    /// </summary>
    public virtual void Activate(object activator)
    {
        if (_Status == Status.Inactive)
        {
            _Status = Status.Active;

            if (_Central != null) //need this to avoid finish active actions when _Central is not initialized
            {
                if (_Unique)
                {
                    Type actionType = GetType();

                    // The predicate would also match this action. It is not finished here because
                    // an action enters the central's active list only once it is Active, and this
                    // one has only just become Active.
                    _Central.FinishActiveActions(this, aa => (aa.GetType() == actionType || aa.GetType().IsSubclassOf(actionType)));
                }
                else if (_UniqueExact)
                {
                    Type actionType = GetType();

                    _Central.FinishActiveActions(this, aa => (aa.GetType() == actionType));
                }
            }
        }
    }

    /// <summary>
    /// Sets Finished from any state. ActionCentral removes the action from its lists either
    /// directly in its finish methods or on its next Update.
    /// </summary>
    public virtual void Finish(object finisher)
    {
        _Status = Status.Finished;
    }

    /// <summary>
    /// Called by ActionCentral.DoAction before it picks a list for the action. The central is
    /// stored before Activate runs, so the uniqueness rules can use it.
    /// </summary>
    public virtual void OnReceived(ActionCentral receiver)
    {
        _Central = receiver;

        if (_AutoActivate)
        {
            Activate(this);
        }
    }

    public virtual void Update()
    {
    }

    public virtual void LateUpdate()
    {
    }

#endregion
}
