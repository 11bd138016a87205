/*
 * Auto-activating action that hands itself to the soldier body's OnSoldierSpawnAction when
 * activated. The creator must be a Soldier, which Create guarantees, and must have a Body.
 */
using UnityEngine;

namespace Our
{
    public class SoldierSpawnAction : Action
    {
        protected SoldierSpawnAction(MonoBehaviour creator) : base(creator)
        {
            _AutoActivate = true;
        }


        public static SoldierSpawnAction Create(Soldier instigator)
        {
            SoldierSpawnAction action = new SoldierSpawnAction(instigator);
            return action;
        }

        public override void Activate(object activator)
        {
            base.Activate(activator);

            Soldier soldier = Creator as Soldier;
            soldier.Body.OnSoldierSpawnAction(this);
        }
    }
}
