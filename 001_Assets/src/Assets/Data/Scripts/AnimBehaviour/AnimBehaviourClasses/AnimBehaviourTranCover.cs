/*
 * Transition into cover that a move action leaves through TriggerMove; other actions go to the
 * base class.
 */
using System;
using Our;
using UnityEngine;

public class AnimBehaviourTranCover : AnimBehaviourBase {

	// Methods

	// -- from base class

	public override bool OnAction(Action action) {
		if (action is SoldierMoveAction) {
			Finish("TriggerMove");
		} else {
			return base.OnAction(action);
		}
		return true;
	}

}
