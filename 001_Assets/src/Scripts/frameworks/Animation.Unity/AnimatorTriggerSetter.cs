/*
 * Fires Animator triggers by name, either on a default Animator or on one picked from an inspector
 * list of named Animators. Awake, which also runs in edit mode, strips ':' from each listed name,
 * falls back to the Animator's object name when a name ends up empty, and writes the cleaned names
 * back. Only in play mode does it fill the name-to-Animator dictionary that
 * Animator_SetTriggerOnAnimator reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
////////////////////////////////////////////////////////////////////////////////
[ExecuteInEditMode]
public class AnimatorTriggerSetter : MonoBehaviour
{
private const string TAG = "AnimatorTriggerSetter: ";

private const char _AnimatorAndTriggerNameSeparator = ':';

////////////////////////////////////////////////////////////////////////////////
[System.Serializable]
public struct AnimatorNameData
{
	[SerializeField]
	public string _Name;

	[SerializeField]
	public Animator _Animator;
}

[SerializeField]
private AnimatorNameData[] _AnimatorNames;

[SerializeField]
private Animator _DefaultAnimator;

/// <summary>
/// Stays empty in edit mode, so named lookups only succeed while playing.
/// </summary>
private Dictionary<string, Animator> _AnimatorNamesDictionary = new Dictionary<string, Animator>();

////////////////////////////////////////////////////////////////////////////////
// a function to send explicit trigger. form:"name_of_the_animator:name_of_trigger"
public void Animator_SetTriggerOnAnimator(string animatorAndTriggerName)
{
	// Only the first ':' splits, e.g. "Door:Open" gives animator "Door" and trigger "Open", while
	// "Door:A:B" gives trigger "A:B"; listed names can't contain ':' after cleaning, so the split
	// is unambiguous.
	int firstSeparatorIdx = animatorAndTriggerName.IndexOf(_AnimatorAndTriggerNameSeparator);
	if (firstSeparatorIdx.IsValidIndex())
	{
		string animatorName = animatorAndTriggerName.Substring(0, firstSeparatorIdx);
		string triggerName = animatorAndTriggerName.Substring(firstSeparatorIdx + 1);

		Animator animator;
		if (_AnimatorNamesDictionary.TryGetValue(animatorName, out animator) && animator != null)
		{
			animator.SetTrigger(triggerName);
		}
		else
		{
			Debug.LogError("There is no animator reference with name \"{0}\"! (request: {1})".Format_(animatorName, animatorAndTriggerName), gameObject);
		}
	}
	else
	{
		Debug.LogError("Bad input: \"{0}\"! It's expected format is \"animator_name{1}trigger_name\"!".Format_(animatorAndTriggerName, _AnimatorAndTriggerNameSeparator), gameObject);
	}
}

// a function to set trigger on default animator
public void Animator_SetTrigger(string triggerName)
{
	if (_DefaultAnimator != null)
	{
		_DefaultAnimator.SetTrigger(triggerName);
	}
}


protected void Awake()
{
	UpdateTriggerData();
}

private void UpdateTriggerData()
{
	if (_DefaultAnimator == null)
	{
		// Falls back to an Animator on this GameObject; if there is none, Animator_SetTrigger does
		// nothing.
		_DefaultAnimator = GetComponent<Animator>();
	}

	// clean animator names
	if (!_AnimatorNames.IsEmptyOrNull())
	{
		for (int aIdx = 0; aIdx < _AnimatorNames.Length; aIdx++)
		{
			string animatorName = _AnimatorNames[aIdx]._Name;
			int idx = animatorName.IndexOf(_AnimatorAndTriggerNameSeparator);
			// Removes every ':', e.g. ":Door:" becomes "Door".
			while (idx.IsValidIndex())
			{
				animatorName = animatorName.Remove(idx, 1);
				idx = animatorName.IndexOf(_AnimatorAndTriggerNameSeparator);
			}

			if (animatorName.IsEmptyOrNull() && _AnimatorNames[aIdx]._Animator != null)
			{
				animatorName = _AnimatorNames[aIdx]._Animator.name;
			}

			_AnimatorNames[aIdx]._Name = animatorName;
		}
	}

	_AnimatorNamesDictionary.Clear();

	if (Application.isPlaying && !_AnimatorNames.IsEmptyOrNull())
	{
		for (int aIdx = 0; aIdx < _AnimatorNames.Length; aIdx++)
		{
			string animatorName = _AnimatorNames[aIdx]._Name;
			Animator animator = _AnimatorNames[aIdx]._Animator;
			if (!animatorName.IsEmptyOrNull() && animator != null)
			{
				// Indexer assignment lets a later entry with a duplicate name replace an earlier
				// one; entries with no name or no Animator are skipped.
				_AnimatorNamesDictionary[animatorName] = animator;
			}
		}
	}
}
}
}
