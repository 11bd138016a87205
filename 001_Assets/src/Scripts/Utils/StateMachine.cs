/*
 * Hierarchical state machine: each state is itself a StateMachine that may own child states, a
 * default child and transitions between its children. The first Update activates the machine,
 * which enters the chain of default children. Each Update then picks one transition whose
 * FromState is the current child and whose condition holds. It exits that child with its own
 * active children, enters the target, updates the active child and finally runs this machine's
 * OnUpdate.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Our {
	using Action = System.Action;
	public class StateMachine {
		const string TAG = "StateMachine: ";

		public string Name { get; private set; }
		public bool IsActive { get; private set; }

		public Action OnEnter { get; set; }
		public Action OnUpdate { get; set; }
		public Action OnExit { get; set; }

		public StateMachine() {
			// Uses the runtime type name, so states are told apart by name only when they are
			// different subclasses.
			Name = GetType().ToString();
		}



		private StateMachine _DefaultState;
		/// <summary>
		/// This child is entered automatically whenever this state is activated while no child is
		/// active.
		/// </summary>
		public StateMachine Default(StateMachine child) {
			_DefaultState = child;
			return this;
		}






		private StateMachine _ActiveState;
		private StateMachine _PreviousState;

		private Transition ActiveTransition;


		private List<Transition> Transitions = new List<Transition>();
		public StateMachine AddTransition(Transition transition) {
			Transitions.Add(transition);
			return this;
		}

		private List<Transition> ValidTransitions = new List<Transition>();
	
		/// <summary>
		/// Only transitions leaving the current child are checked, and the condition of each one is
		/// called. When several hold, one is chosen at random with equal chance.
		/// </summary>
		private Transition EvaluateTransitions() {

			ValidTransitions.Clear();

			foreach (Transition t in Transitions) {
				if (_ActiveState != t.FromState) { continue; }

				if (t.Condition == null) { 
					Debug.LogError(TAG + "Tansition has no condition set!"); 
				}

				if (t.Condition()) { 
					ValidTransitions.Add(t); 
				}
			}

			if (ValidTransitions.Count > 0) { 
				if (ValidTransitions.Count > 1) { 
					int rnd = UnityEngine.Random.Range(0, ValidTransitions.Count); 
					return ValidTransitions[rnd]; 
				} else {
					return ValidTransitions[0]; 
				}
			}

			return null;
		}


		private void ActivateState(StateMachine stateToActivate, StateMachine previousState) { 
			if (stateToActivate == null) { Debug.LogError(TAG + "Null state!"); }
		
			stateToActivate.IsActive = true; 
			stateToActivate._PreviousState = previousState;
			if (stateToActivate.OnEnter != null) {
				stateToActivate.OnEnter(); 
			}

			// Entry runs parent first: OnEnter here, then the default child, recursively down the
			// chain of defaults.
			if (stateToActivate._ActiveState == null && stateToActivate._DefaultState != null) { 
				stateToActivate._ActiveState = stateToActivate._DefaultState; 
				ActivateState(stateToActivate._ActiveState, previousState); 
			}
		}



		private void DeactiveateState(StateMachine stateToDeactivate) { 
			if (stateToDeactivate == null) { Debug.LogError(TAG + "Null state!"); }

			// Exit runs children first: the active child chain is exited and cleared before this
			// state's OnExit.
			stateToDeactivate.IsActive = false; 
			if (stateToDeactivate._ActiveState != null) { 
				DeactiveateState(stateToDeactivate._ActiveState); 
				stateToDeactivate._ActiveState = null; 
			}
			if (stateToDeactivate.OnExit != null) {
				stateToDeactivate.OnExit(); 
			}
		}


		public void Update() {

			if (!IsActive) { 
				ActivateState(this, null); 
			}

			// Transitions are evaluated after activation, so a condition that is already true on
			// the first Update leaves the default child in that same call.
			Transition t = EvaluateTransitions();

			if (t != null) { 
				DeactiveateState(t.FromState);
				ActivateState(t.ToState, t.FromState);
				_ActiveState = t.ToState; 
			}

			if (_ActiveState != null) {
				_ActiveState.Update(); 
			}

			if (OnUpdate != null) { 
				OnUpdate(); 
			}
		}


		//Conditions
		public bool IsActiveState(string name) { 
			return (_ActiveState != null && _ActiveState.Name == name);
		}

		/// <summary>
		/// Refers to the state this machine was entered from, as recorded by ActivateState, and not
		/// to its children's history.
		/// </summary>
		public bool WasPreviousState(string name) { 
			return (_PreviousState != null && _PreviousState.Name == name);
		}




	}
}
