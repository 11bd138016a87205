/*
 * Generic LinearAnimationBase that turns Progress into a value of type T with a caller-supplied
 * interpolation function, and reports each frame's interpolated value through OnProgress.
 * Start(begin, end, lerp) stores both ends and the function, then plays Progress from 0 to 1
 * through the base Start.
 */
using System;
using UnityEngine;

namespace Our
{
////////////////////////////////////////////////////////////////////////////////
[Obsolete("Avoid using templates!")]
public class LinearAnimationOfLerpableType<T> : LinearAnimationBase
{
private const string TAG = "LinearAnimationOfLerpableType";

public delegate void OnProgressFunc(T currentValue);

public delegate T LerpTFunc(T a, T b, float progress);

public LinearAnimationOfLerpableType(bool useRealTime) : base(useRealTime)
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

private LerpTFunc _LerpT;

private LerpTFunc LerpT
{
	get
	{
		return _LerpT;
	}
	set
	{
		_LerpT = value;
	}
}

////////////////////////////////////////////////////////////////////////////////
private T _BeginValue;

private T BeginValue
{
	get
	{
		return _BeginValue;
	}
	set
	{
		_BeginValue = value;
	}
}

private T _EndValue;

private T EndValue
{
	get
	{
		return _EndValue;
	}
	set
	{
		_EndValue = value;
	}
}

public void Start(T beginValue, T endValue, LerpTFunc lerpT)
{
	// Rejected before any state changes, so a failed call leaves the previous values and playing
	// state intact.
	if (lerpT == null)
	{
		Debug.LogError(TAG + "Cannot start animation: empty lerp functor!");
		return;
	}

	BeginValue = beginValue;
	EndValue = endValue;

	LerpT = lerpT;

	Start();
}

protected override void StartImpl()
{
	if (LerpT == null)
	{
		Debug.LogError(TAG + "Cannot start animation: empty lerp functor!");
		StateChange(false);
		return;
	}

	base.StartImpl();
}

protected override void UpdateAnimation(float progress)
{
	if (OnProgress != null)
	{
		// LerpT runs only when someone listens; e.g. with Mathf.Lerp and values 10 and 20,
		// Progress 0.25 reports 12.5.
		OnProgress.Invoke(LerpT(BeginValue, EndValue, progress));
	}
}
}
}
