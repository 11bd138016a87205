/*
 * Runs parameterless callbacks after a delay. ScheduleAction stores each callback with an absolute
 * Time.time deadline in a list kept sorted by deadline, and Update pops and invokes every due
 * entry from the front. The registered instance disables itself while nothing is queued, so Update
 * does no work until a schedule call turns it back on.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
////////////////////////////////////////////////////////////////////////////////
public class ActionScheduler : MonoBehaviour
{
////////////////////////////////////////////////////////////////////////////////
private class ScheduledAction
{
	public ActionDelegate _Action;
	public float _ExecutionTime;

	public ScheduledAction(ActionDelegate action, float executionTime)
	{
		_Action = action;
		_ExecutionTime = executionTime;
	}
}

////////////////////////////////////////////////////////////////////////////////
public delegate void ActionDelegate();

private const string TAG = "ActionScheduler: ";

/// <summary>
/// Set by the first Awake to run; Get returns null before that.
/// </summary>
private static ActionScheduler _Instance;

#region singleton

private List<ScheduledAction> _ScheduledActions = new List<ScheduledAction>();

public static ActionScheduler Get()
{
	return _Instance;
}

protected void Awake()
{
	if (_Instance == null)
	{
		_Instance = this;
	}
	else
	{
		Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
		return;
	}

	// Update stays off until ScheduleAction or RescheduleAction sets enabled.
	enabled = false;
}

public void ScheduleAction(ActionDelegate action, float delay)
{
	_ScheduledActions.Add(new ScheduledAction(action, Time.time + delay));
	// Ascending by deadline; List.Sort isn't stable, so two actions with the same deadline may run
	// in either order.
	_ScheduledActions.Sort((a1, a2) =>
		{
			return Mathf.RoundToInt(Mathf.Sign(a1._ExecutionTime - a2._ExecutionTime));
		});
	enabled = true;
}

// reschedules the earliest scheduled instance of action to another place on timeline
public void RescheduleAction(ActionDelegate action, float delay)
{
	// Find returns the first match in the sorted list, which is the earliest; two delegates
	// compare equal when they share method and target.
	ScheduledAction scheduledAction = _ScheduledActions.Find
		(
		p => p._Action == action
		);
	if (scheduledAction != null)
	{
		scheduledAction._ExecutionTime = Time.time + delay;
		_ScheduledActions.Sort((a1, a2) =>
			{
				return Mathf.RoundToInt(Mathf.Sign(a1._ExecutionTime - a2._ExecutionTime));
			});
		enabled = true;
	}
	else
	{
		Debug.LogError(TAG + "Cannot reschedule an action; couldn't find it!");
	}
}

#endregion


protected void Update()
{
	if (_ScheduledActions.Count > 0)
	{
		// Count and the head are re-checked on each pass: an action that schedules another with
		// delay 0 gives it deadline Time.time, which sorts to the front and runs in this same
		// frame.
		while (_ScheduledActions.Count > 0 && _ScheduledActions[0]._ExecutionTime <= Time.time)
		{
			ActionDelegate actionToExecute = _ScheduledActions[0]._Action;
			// The entry is removed before invoking, so the callback can add or reschedule actions
			// without this entry being found or run again.
			_ScheduledActions.RemoveAt(0);

			if (actionToExecute != null)
			{
				actionToExecute();
			}
		}
	}
	else
	{
		// Reached on a frame that starts with an empty list, one frame after the last action ran.
		enabled = false;
	}
}
}
}
