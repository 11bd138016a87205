/*
 * Moves Progress from BeginProgress toward EndProgress at Speed units per second, forward or
 * backward depending on which bound is larger, optionally looping. Update advances it and passes
 * it to the subclass's UpdateAnimation, and GetPhase tests which sub-range it is in.
 */
using System;
using UnityEngine;

namespace Our
{
////////////////////////////////////////////////////////////////////////////////
public abstract class LinearAnimationBase : AnimationBase
{
private float _BeginProgress;

public float BeginProgress
{
	get
	{
		return _BeginProgress;
	}
	set
	{
		_BeginProgress = value;
	}
}

private float _EndProgress;

public float EndProgress
{
	get
	{
		return _EndProgress;
	}
	set
	{
		_EndProgress = value;
	}
}

private float _Progress;

public float Progress
{
	get
	{
		return _Progress;
	}
	private set
	{
		_Progress = value;
	}
}

[SerializeField]
private float _Speed = 1f;
public float Speed
{
	get
	{
		return _Speed;
	}
	set
	{
		// Non-positive values are ignored, so direction comes only from the order of BeginProgress
		// and EndProgress.
		if (value > 0f)
		{
			_Speed = value;
		}
	}
}

public bool Looped;
private int _LoopIdx;

public int LoopIdx
{
	get
	{
		return _LoopIdx;
	}
	private set
	{
		_LoopIdx = value;
	}
}

////////////////////////////////////////////////////////////////////////////////
public LinearAnimationBase(bool useRealTime) : base(useRealTime)
{
}

public override void Start()
{
	Start(0f, 1f);
}

/// <summary>
/// Restarts even while playing: Progress jumps to beginProgress and no start callbacks fire, since
/// StateChange ignores an unchanged state; Start() does the same with 0 and 1.
/// </summary>
public void Start(float beginProgress, float endProgress)
{
	BeginProgress = beginProgress;
	EndProgress = endProgress;
	Progress = BeginProgress;

	StateChange(true);
}

public void Start(float endProgress)
{
	// Continues from the current Progress, e.g. after Stop(0.5f), Start(0f) plays backward from
	// 0.5 to 0.
	BeginProgress = Progress;
	EndProgress = endProgress;

	StateChange(true);
}

public void Stop(float newProgress)
{
	// Progress is set even when already stopped, so this can position the animation for a later
	// Start(endProgress).
	Progress = newProgress;

	StopImpl();
}

protected abstract void UpdateAnimation(float progress);

////////////////////////////////////////////////////////////////////////////////
public bool GetPhase(float startPhaseProgress, float endPhaseProgress,
	ref float relativeProgress)
{
	bool isWithinPhase = false;
	// test, if inside current progress state
	if (startPhaseProgress < endPhaseProgress)
	{
		if (Progress >= startPhaseProgress &&
			Progress <= endPhaseProgress)
		{
			isWithinPhase = true;
			// E.g. Progress 0.3 in phase 0.25..0.75 gives (0.3 - 0.25) / 0.5 = 0.1; when Progress
			// is outside the phase, relativeProgress is left untouched.
			relativeProgress = (Progress - startPhaseProgress) / (endPhaseProgress - startPhaseProgress);
		}
	}
	// test forward for backward animation progress
	else if (startPhaseProgress > endPhaseProgress)
	{
		if (GetPhase(endPhaseProgress, startPhaseProgress, ref relativeProgress))
		{
			isWithinPhase = true;
			// A reversed phase 0.75..0.25 at Progress 0.3 gives 1 - 0.1 = 0.9; equal bounds never
			// match.
			relativeProgress = 1f - relativeProgress;
		}
	}

	return isWithinPhase;
}

public bool GetPhase(float startPhaseProgress, float endPhaseProgress)
{
	float dummy = 0f;
	return GetPhase(startPhaseProgress, endPhaseProgress, ref dummy);
}

////////////////////////////////////////////////////////////////////////////////
protected override void StartImpl()
{
	// set progress to begin progress
	Progress = BeginProgress;
	LoopIdx = 0;

	StateChange(true);
}

protected override void StopImpl()
{
	StateChange(false);
	LoopIdx = 0;
}

protected override float GetProgressImpl()
{
	// E.g. Begin 1, End 0 and Progress 0.25 give (0.25 - 1) / (0 - 1) = 0.75.
	return (Progress - BeginProgress) / (EndProgress - BeginProgress);
}

////////////////////////////////////////////////////////////////////////////////
public override void Update(float deltaTime)
{
	if (IsPlaying)
	{
		bool progressReached = false;
		// progressing forward
		if (EndProgress > BeginProgress)
		{
			Progress += deltaTime * Speed;
			// Strict comparison: landing exactly on EndProgress finishes only on a later frame
			// that passes it.
			progressReached = Progress > EndProgress;
		}
		// progressing backward
		else
		{
			Progress -= deltaTime * Speed;
			progressReached = Progress < EndProgress;
		}

		if (progressReached)
		{
			if (Looped)
			{
				// Wraps back by one span, e.g. forward 0..1 at 1.1 becomes 0.1, and backward 1..0
				// at -0.05 becomes 0.95.
				Progress -= (EndProgress - BeginProgress);
			}
			else
			{
				Progress = EndProgress;
			}
		}

		try
		{
			// Exceptions from the subclass are logged so the loop and stop handling below still
			// run.
			UpdateAnimation(Progress);
		}
		catch (Exception err)
		{
			Debug.LogException(err);
		}

		if (progressReached)
		{
			if (Looped)
			{
				AnimLoopReset();

				++LoopIdx;
			}
			else
			{
				Stop();
			}
		}
	}
}
}
}
