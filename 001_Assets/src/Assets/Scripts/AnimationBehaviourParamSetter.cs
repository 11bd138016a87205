/*
 * Animator state behaviour that, on entering its state, pushes configured float, integer and
 * trigger values onto the same Animator.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AnimationBehaviourParamSetter : StateMachineBehaviour
{
	[Serializable] public class ParamSet
	{
		public string FloatParamName;
		public float FloatValue;
		
		public string IntegerParamName;
		public int IntegerValue;
		
		public string TriggerName;
	}

	[SerializeField] List<ParamSet> _Parameters = new List<ParamSet>();

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Entries run in list order, and each can set any mix of its three parameters; a null or
		// empty name skips that part of the entry.
		foreach(ParamSet p in _Parameters)
		{
			if (!string.IsNullOrEmpty(p.FloatParamName))
				animator.SetFloat(p.FloatParamName, p.FloatValue);
			
			if (!string.IsNullOrEmpty(p.IntegerParamName))
				animator.SetInteger(p.IntegerParamName, p.IntegerValue);
			
			if (!string.IsNullOrEmpty(p.TriggerName))
				animator.SetTrigger(p.TriggerName);
		}
	}
}
