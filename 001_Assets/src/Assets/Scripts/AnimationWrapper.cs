/*
 * Handle on one Animator state in one layer, identified by hash, that answers whether it is the
 * current or next state, reports its length, looping flag and progress, and plays it. The getters
 * only answer while the state is current; otherwise they log an error and return false or 0.
 */
using System;
using UnityEngine;

public class AnimationWrapper {

	Animator _Animator;
	int _Layer;
	int _NameHash;

	public AnimationWrapper(Animator animator, int layer, int nameHash)
	{
        _Animator = animator;
        _Layer = layer; 
        _NameHash = nameHash;
	}

    public AnimationWrapper(Animator animator, int layer, String name)
    {
        _Animator = animator;
        _Layer = layer;
        // The hash is compared with fullPathHash, so the name should be the full layer-qualified
        // path for IsCurrent and IsNext to match.
        _NameHash = Animator.StringToHash(name);
    }

	public bool IsNext()
	{
	    return _Animator.GetNextAnimatorStateInfo(_Layer).fullPathHash == _NameHash;
	}
	
	public bool IsCurrent()
	{
	    return _Animator.GetCurrentAnimatorStateInfo(_Layer).fullPathHash == _NameHash;
	}

	public bool IsLooping()
	{
		if (!IsCurrent())
		{
			Debug.LogError("Invalid call to IsLooping() as AnimatorState is not the current state!");
			return false;
		}

		return _Animator.GetCurrentAnimatorStateInfo(_Layer).loop;
	}

	public float GetLenght()
	{
		if (!IsCurrent())
		{
			Debug.LogError("Invalid call to GetLenght() as AnimatorState is not the current state!");
			return 0;
		}

		return _Animator.GetCurrentAnimatorStateInfo(_Layer).length;
	}

	public float GetNormalizedTime()
	{
		if (!IsCurrent())
		{
			Debug.LogError("Invalid call to GetLenght() as AnimatorState is not the current state!");
			return 0;
		}

		return _Animator.GetCurrentAnimatorStateInfo(_Layer).normalizedTime;
	}

	public bool IsFinished()
	{
		if (!IsCurrent())
		{
			Debug.LogError("Invalid call to IsFinished() as AnimatorState is not the current state!");
			return false;
		}

		// A looping state is never reported finished, since its normalized time keeps growing past
		// 1.
		if (IsLooping())
		{
			Debug.LogError("AnimatorState IsFinished() will always return false as the animation is looping!");			
			return false;
		}

		// 0.95f because non looping animations are sometimes repeated for a few frames
		return _Animator.GetCurrentAnimatorStateInfo(_Layer).normalizedTime > 0.95f;
	}

	public void Play()
	{
		_Animator.Play(_NameHash);
	}
}
