/*
 * Base for animations ticked by AnimationManager rather than by Unity directly. Start and Stop
 * guard on IsPlaying before deferring to subclass hooks, and IsPlaying changes only inside
 * StateChange. Entering the playing state registers the animation with the manager, which then
 * passes it scaled or unscaled frame time through Update; the PausingGameFlow flag feeds the
 * manager's global pause state.
 */
using System;
using UnityEngine;

namespace Our
{
[Serializable]
public abstract class AnimationBase
{
public delegate void AnimationEventFunc(AnimationBase animation);

[SerializeField]
public bool UsingRealTime = true;

public AnimationBase(bool useRealTime)
{
	UsingRealTime = useRealTime;
}

////////////////////////////////////////////////////////////////////////////////
private bool _PausingGameFlow;

public bool PausingGameFlow
{
	get
	{
		return _PausingGameFlow;
	}
	set
	{
		_PausingGameFlow = value;

		// notify manager that something changed
		if (IsPlaying)
		{
			// Only while playing; a stopped animation is left out of the manager's pause check
			// anyway.
			AnimationManager.CheckForPausingGameflow();
		}
	}
}

////////////////////////////////////////////////////////////////////////////////
private bool _IsPlaying;

public bool IsPlaying
{
	get
	{
		return _IsPlaying;
	}
	private set
	{
		_IsPlaying = value;
	}
}

public virtual void Start()
{
	if (!IsPlaying)
	{
		StartImpl();
	}
}

protected abstract void StartImpl();

public void Stop()
{
	if (IsPlaying)
	{
		StopImpl();
	}
}

protected abstract void StopImpl();

public float GetRelativeProgress()
{
	float relProgress = 0f;
	if (IsPlaying)
	{
		// Returns 0 when stopped, otherwise the subclass fraction limited to 0..1.
		relProgress = Mathf.Clamp01(GetProgressImpl());
	}

	return relProgress;
}

protected abstract float GetProgressImpl();

public virtual void Update(float deltaTime)
{
}

protected virtual void Started()
{
}

protected virtual void Stopped()
{
}

protected void StateChange(bool playing) // setter should use this function for state change in implementation
{
	if (playing != IsPlaying)
	{
		IsPlaying = playing;

		if (IsPlaying)
		{
			// Stopping doesn't deregister; the manager drops animations that are no longer playing
			// in its own Update.
			AnimationManager.AddPlayingAnimation(this);
		}

		if (IsPlaying)
		{
			// The subclass hook runs before OnAnimStart listeners, just as Stopped runs before
			// OnAnimStop.
			Started();

			if (OnAnimStart != null)
			{
				OnAnimStart(this);
			}
		}
		else
		{
			Stopped();

			if (OnAnimStop != null)
			{
				OnAnimStop(this);
			}
		}
	}
}

////////////////////////////////////////////////////////////////////////////////
private AnimationEventFunc _OnAnimStart;

public AnimationEventFunc OnAnimStart
{
	get
	{
		return _OnAnimStart;
	}
	set
	{
		_OnAnimStart = value;
	}
}

private AnimationEventFunc _OnAnimStop;

public AnimationEventFunc OnAnimStop
{
	get
	{
		return _OnAnimStop;
	}
	set
	{
		_OnAnimStop = value;
	}
}

public AnimationEventFunc _OnAnimLoopReset;

protected void AnimLoopReset()
{
	if (_OnAnimLoopReset != null)
	{
		_OnAnimLoopReset(this);
	}
}

}
}
