/*
 * Routes the reload animation event to the acid lobber turret in place of the base proxy, which
 * only logs an error.
 */
using UnityEngine;

namespace Our
{
    public class TurretAcidLobberAnimatorProxy : TurretAnimatorProxy
    {
        private const string TAG = "TurretAcidLobberAnimatorProxy: ";

        public override void Animator_Reload()
        {
            (Turret as TurretAcidLobber).Animator_Reload();
        }
    }
}
