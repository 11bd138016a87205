/*
 * Animation behaviour for flying idle: idle and move actions leave through TriggerIdle, special
 * ability actions are finished right away instead of played, and every action still reaches the
 * base handler.
 */
using Our;

namespace Our {

    public class AnimBehaviourFlyingIdle : AnimBehaviourBase {

        // Constants

        private const string TAG = "AnimBehaviourFlyingIdle: ";


        // Methods

        // -- from base class

       

        public override bool OnAction(Action action) {
            
            if (action is SoldierIdleAction) {

                Finish("TriggerIdle");
            } else if (action is SoldierMoveAction) {
                Finish("TriggerIdle");
            } else if (action is SoldierSpecialAbilityAction) {
                action.Finish(this);
            }
            
            return base.OnAction(action);
        }

       

    }
}
