/*
 * On exit, clears the brain's special-ability action reference.
 */
using UnityEngine;

namespace Our {
	public class SpecialAbilityState : BaseState {
		public SpecialAbilityState(SoldierBody owner) : base(owner) {
			OnEnter = null;
			OnUpdate = null;
			OnExit = Exit;
		}

		void Exit() {
			Brain.SpecialAbilityAction = null;
		}
	}
}
