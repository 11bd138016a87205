/*
 * Base for animation controllers, exposing the Animator that subclasses store in _Animator.
 */
using UnityEngine;

public abstract class AnimationController<T> where T : AnimationController<T>
{
	protected Animator _Animator;
	
	protected AnimationController() 
	{
	}

	public Animator Animator 
	{
		get { return _Animator; }
	}
}
