/*
 * Animation behaviour for healing that stays while a SoldierHealAction is active and leaves
 * through a configurable trigger once it ends. Each frame OnStateUpdate asks the action central
 * for the active heal action. Idle, move and special ability actions also leave early, while
 * flying and stun switch to their own states. Leaving or terminating finishes the heal action in
 * the action central.
 */
using System;
using Our;
using UnityEngine;

namespace Our {

    public class AnimBehaviourHeal : AnimBehaviourBase {

        #region FIELDS
        private const string TAG = "AnimBehaviourHeal: ";

        // -- Unity editor fields
        /// <summary>
        /// Name of the trigger that is used to leave this animation behaviour when everything is ready.
        /// </summary>
        [SerializeField]
        private string _LeaveTriggerName = "TriggerFinishHealing";
        #endregion

        #region METHODS

        // -- from base class

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            base.OnStateEnter(animator, stateInfo, layerIndex);
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            if (IsFinished) {
                return;
            }

            base.OnStateUpdate(animator, stateInfo, layerIndex);

            SoldierHealAction activeAction = Controller.ActionCentral.GetActiveAction<SoldierHealAction>();
            // Leaves when no heal action is registered and also when one is still registered but
            // no longer active.
            if (activeAction == null || !activeAction.Active)
            {
                Finish(_LeaveTriggerName);
            }

        }

        public override void OnExit() {
			Controller.ActionCentral.FinishActiveAction<SoldierHealAction>(this);
		}

        public override bool OnAction(Action action) {
            if (action is SoldierIdleAction) {
                Finish(_LeaveTriggerName);
                // Idle, move and special ability actions return false here, while flying and stun
                // return true after switching.
                return false;
            } else if (action is SoldierMoveAction) {
                Finish(_LeaveTriggerName);
                return false;
            } else if (action is SoldierSpecialAbilityAction) {
                Finish(_LeaveTriggerName);
                return false;
            } else if (action is FlyingAction) {
                Finish("TriggerFlyingIdle");
                return true;
            } else if (action is SoldierStunAction) {
                Finish("TriggerStun");
                return true;
            } else {
                return base.OnAction(action);
            }
        }

		/// <summary>
		/// The heal action is finished before delegating, so a termination releases it as well as a
		/// normal exit.
		/// </summary>
		public override string OnTerminateAction(Action action) {
			Controller.ActionCentral.FinishActiveAction<SoldierHealAction>(this);
			return base.OnTerminateAction(action);
		}

        #endregion
    }
}
