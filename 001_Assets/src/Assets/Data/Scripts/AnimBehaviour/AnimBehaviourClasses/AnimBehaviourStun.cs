/*
 * Animation behaviour for being stunned that leaves on an idle action, going to the cover state
 * when the owner has a current cover and to idle otherwise; every other action is left to the base
 * class.
 */
using Our;

namespace Our {

    public class AnimBehaviourStun : AnimBehaviourBase {

        // Constants

        private const string TAG = "AnimBehaviourStun: ";


        // Methods

        // -- from base class

        public override void OnStateEnter(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex) {
            base.OnStateEnter(animator, stateInfo, layerIndex);
        }

        public override bool OnAction(Action action) {
            if (action is SoldierIdleAction) {
                if (Controller.Owner.Outer.GetCurrentCover() != null) {
                    Finish("TriggerCover");
                } else {
                    Finish("TriggerIdle");
                }
                return true;
            } else {
                return base.OnAction(action);
            }

        }
    }
}
