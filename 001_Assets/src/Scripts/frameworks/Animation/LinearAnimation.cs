/*
 * Concrete LinearAnimationBase that hands each frame's raw Progress to an OnProgress callback,
 * e.g. Start(0.2f, 0.8f) reports values from 0.2 to 0.8, not a 0..1 fraction.
 */
using System;
using UnityEngine;

namespace Our
{
////////////////////////////////////////////////////////////////////////////////
[Serializable]
public class LinearAnimation : LinearAnimationBase
{
public delegate void OnProgressFunc(float progress);

public LinearAnimation(bool useUnscaledTimer) : base(useUnscaledTimer)
{
}

////////////////////////////////////////////////////////////////////////////////
private OnProgressFunc _OnProgress;

public OnProgressFunc OnProgress
{
	get
	{
		return _OnProgress;
	}
	set
	{
		_OnProgress = value;
	}
}


////////////////////////////////////////////////////////////////////////////////
protected override void UpdateAnimation(float progress)
{
	// Without a callback the animation still advances and stops, just silently.
	if (OnProgress != null)
	{
		OnProgress(progress);
	}
}
}
}
