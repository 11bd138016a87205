/*
 * Abstract state for a controller-driven animation state machine, holding its controller and a
 * settable link to the previous state. Subclasses implement enter, leave, update, root-motion
 * update and action rejection, and use the protected helpers to query the controller's Animator by
 * layer and full-path hash.
 */
using System;

using UnityEngine;

public abstract class AnimationState<T> where T : AnimationController<T>
{
	private T _Controller;

	private AnimationState<T> _PreviousState;
	
	public AnimationState(T controller) 
	{
		_Controller = controller;
	}
	
	public abstract void Enter();
	public abstract void Leave();
	public abstract void Update();
	public abstract void UpdateRootMotion();

	public abstract bool RejectAction(Action action);

	protected bool IsNextAnimatorState(int layer, int nameHash)
	{
		// Compares against the full path hash, so nameHash must be hashed from the layer-qualified
		// state path, not the short state name.
		return Animator.GetNextAnimatorStateInfo(layer).fullPathHash == nameHash;
	}
	
	protected bool IsCurrentAnimatorState(int layer, int nameHash)
	{
		return Animator.GetCurrentAnimatorStateInfo(layer).fullPathHash == nameHash;
	}

	protected bool HasCurrentAnimatorStateFinishedPlaying(int layer)
	{
		// 0.95f because non looping animations are sometimes repeated for a few frames
		return Animator.GetCurrentAnimatorStateInfo(layer).normalizedTime > 0.95f;
	}

	protected float GetCurrentAnimatorStateNormalizedTime(int layer)
	{
		return Animator.GetCurrentAnimatorStateInfo(layer).normalizedTime;
	}

	protected float GetCurrentAnimatorStateLength(int layer)
	{
		return Animator.GetCurrentAnimatorStateInfo(layer).length;
	}

	protected bool GetCurrentAnimatorStateIsLooping(int layer)
	{
		return Animator.GetCurrentAnimatorStateInfo(layer).loop;
	}

    protected Animator Animator
    {
		get { return _Controller.Animator; }
	}
	
	protected T Controller
    {
		get { return _Controller; }
	}

    /// <summary>
    /// Not assigned anywhere in this class; code that switches states sets it.
    /// </summary>
    public AnimationState<T> PreviousState
    {
        get { return _PreviousState; }
        set { _PreviousState = value; }
    }
}
