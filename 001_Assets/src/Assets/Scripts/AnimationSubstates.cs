/*
 * Three state kinds built on AnimationState: transition states that point at a fixed next state,
 * volatile states that pick a successor by matching an action's exact runtime type against their
 * edges, and an entry transition that is finished at once. A volatile state's OnRequest resolves
 * an edge target through the transition's own OnRequest when the target is a transition, and
 * reports the chosen pair through its ref parameters.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class AnimationStateEntry<T>: AnimationStateTransition<T> where T : AnimationController<T>
{
	public AnimationStateEntry(T controller, AnimationState<T> nextState): base(controller, nextState)
	{}

	public override void Enter()
	{}

	public override void Leave()
	{}

	public override void Update()
	{}

	public override void UpdateRootMotion()
    {}

    public override bool RejectAction(Action action)
    {
         return false;
    }

	public override bool OnRequest(Action action)
	{
		return false;
	}

	public override bool IsFinished()
	{
		// always true so we can switch to the next state we entered with
		return true;
	}
}

public abstract class AnimationStateTransition<T> : AnimationState<T> where T : AnimationController<T>
{
	AnimationState<T> _NextState;
	
	public AnimationStateTransition(T controller, AnimationState<T> nextState) : base(controller)
    {
	    NextState = nextState;
	}

	public AnimationState<T> NextState 
	{
		get { return _NextState; }
		private set { _NextState = value; }
	}

	public abstract bool OnRequest(Action action);
	public abstract bool IsFinished();
}

public abstract class AnimationStateVolatile<T> : AnimationState<T> where T : AnimationController<T>
{
	public class Edge
	{
		AnimationState<T> _State;
		Type _ActionType;

        public Edge(AnimationState<T> state, Type type) 
		{
            _State = state;
            _ActionType = type;
		}

        public bool SupportsAction(Action action)
        {
            // Exact type comparison, so an action whose type derives from the edge's type does not
            // match.
            return action.GetType() == _ActionType;
        }

		public AnimationState<T> State
		{
			get { return _State; }
		}
	}

	protected List<Edge> _Edges;

	public AnimationStateVolatile(T controller) : base(controller)
	{
        _Edges = new List<Edge>();
    }

	public virtual void OnRequest(Action action, ref AnimationStateVolatile<T> outNewVolatileState, 
        ref AnimationStateTransition<T> outNewTransitionState)
	{
		// Every edge is scanned with no break, so when several edges match, the last one that
		// yields a volatile state wins; the ref parameters are left untouched when nothing
		// matches.
		foreach (Edge e in _Edges)
		{
			if (e.SupportsAction(action))
			{
				AnimationStateVolatile<T> nextConcreteState = e.State as AnimationStateVolatile<T>;
				AnimationStateTransition<T> nextTransitionState = (AnimationStateTransition<T>)(e.State as AnimationStateTransition<T>); 
				
				if (nextTransitionState != null)
				{
					if (nextTransitionState.OnRequest(action))
					{
						// If the transition declines the request, nextConcreteState stays null,
						// because a transition is not a volatile state, and this edge produces no
						// result.
						nextConcreteState = nextTransitionState.NextState as AnimationStateVolatile<T>;
					}
				}
				
				if (nextConcreteState != null)
				{
					outNewVolatileState = nextConcreteState;
					outNewTransitionState = nextTransitionState;
				}
			}
		}
	}
	
    public void AddEdge<A>(AnimationState<T> state) where A : Action
    {
        _Edges.Add(new Edge(state, typeof(A)));
    }
}
