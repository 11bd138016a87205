/*
 * Fluent description of one state change. From, To and Where each set one part and return the same
 * object, so calls chain as new Transition().From(a).To(b).Where(cond).
 */
using System;

namespace Our {
	public class Transition {

		public Func<bool> Condition { get; private set; }

		public StateMachine FromState { get; private set; }

		public StateMachine ToState { get; private set; }          

		public Transition From(StateMachine fromState) {
			FromState = fromState;
			return this;
		}

		public Transition To(StateMachine toState) {
			ToState = toState;
			return this;
		}

		public Transition Where(Func<bool> condition) {
			Condition = condition;
			return this;
		}
	}
}
