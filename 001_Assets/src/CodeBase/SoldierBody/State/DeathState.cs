/*
 * On entering, removes the soldier from the grid, then unregisters it from the soldier manager.
 */
using UnityEngine;
using Quanolix.Utility;

namespace Our {
	public class DeathState : BaseState {
		public DeathState(SoldierBody owner) : base(owner) {
			OnEnter = Enter;
		}

		void Enter() {
			GridUtils.RemoveSoldier(Soldier);
			GameObjectManager<Soldier, SoldierManager>.Get().Unregister(Soldier);
		}
	}
}
