/*
 * Single scene instance that ticks every registered AnimationBase each frame and derives a global
 * IsPausingGameflow flag from them. Its static accessors go through _Instance, so they need this
 * component's Awake to have run first; Exists tells callers whether it has.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
public class AnimationManager : MonoBehaviour
{
private const string TAG = "AnimationManager: ";

private static AnimationManager _Instance;

////////////////////////////////////////////////////////////////////////////////
public static bool Exists
{
	get
	{
		return _Instance != null;
	}
}

////////////////////////////////////////////////////////////////////////////////
private List<AnimationBase> _PlayingAnimations = new List<AnimationBase>();

private static List<AnimationBase> PlayingAnimations
{
	get
	{
		return _Instance._PlayingAnimations;
	}
}

private bool _IsPausingGameflow;

public static bool IsPausingGameflow
{
	get
	{
		return _Instance._IsPausingGameflow;
	}
	private set
	{
		_Instance._IsPausingGameflow = value;
	}
}

////////////////////////////////////////////////////////////////////////////////
public static void CheckForPausingGameflow()
{
	bool isPausing = false;
	foreach (AnimationBase a in PlayingAnimations)
	{
		if (a.IsPlaying && a.PausingGameFlow)
		{
			isPausing = true;
			break;
		}
	}

	IsPausingGameflow = isPausing;
}

public static void AddPlayingAnimation(AnimationBase animation)
{
	if (animation == null)
	{
		Debug.LogError(TAG + "Cannot add empty animation!");
		return;
	}

	// Adds each animation by reference only once; a duplicate add leaves the list and the pause
	// flag unchanged.
	int index = PlayingAnimations.FindIndex(a => a == animation);
	if (index < 0 || index >= PlayingAnimations.Count)
	{
		PlayingAnimations.Add(animation);

		CheckForPausingGameflow();
	}
}

protected void Awake()
{
	if (_Instance != null)
	{
		Debug.LogError("Instance alrady exists!");
		// Destroys only this extra component, leaving its GameObject and the first instance in
		// place.
		Destroy(this);
		return;
	}

	_Instance = this;
}

protected void Update()
{
	bool isPausing = false;
	float deltaTimeNonScaled = Time.unscaledDeltaTime;
	float deltaTimeScaled = Time.deltaTime;
	// Count is re-read on each pass, so an animation started during another's Update is appended
	// and ticked in this same frame.
	for (int anIdx = 0; anIdx < PlayingAnimations.Count; anIdx++)
	{
		AnimationBase animation = PlayingAnimations[anIdx];
		if (animation.IsPlaying)
		{
			// play animation properly
			animation.Update(animation.UsingRealTime ? deltaTimeNonScaled : deltaTimeScaled);

			// test for asking pause
			if (animation.IsPlaying && animation.PausingGameFlow)
			{
				isPausing = true;
			}
		}

		// clean animation
		if (!animation.IsPlaying)
		{
			PlayingAnimations.RemoveAt(anIdx);
			// Steps back so the element shifted into this slot isn't skipped; an animation that
			// finishes inside its Update is removed in the same frame.
			--anIdx;
		}
	}

	IsPausingGameflow = isPausing;
}
}
}
