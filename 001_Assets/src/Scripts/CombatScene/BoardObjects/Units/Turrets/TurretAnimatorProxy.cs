/*
 * Animation event receiver that finds its TurretBase among its parents in Awake and passes the
 * animator's events on to it. Fire goes to the turret, and the state transition events play the
 * clip of the same name on the turret's audio handler. Reload has no default receiver and logs an
 * error unless a subclass overrides it.
 */
using UnityEngine;

namespace Our
{
    public class TurretAnimatorProxy : MonoBehaviour
    {
        private const string TAG = "TurretAnimatorProxy: ";
        protected TurretBase Turret;

        private void Awake()
        {
            Turret = GetComponentInParent<TurretBase>();
        }

        public virtual void Animator_Fire()
        {
            Turret.Animator_Fire();
        }

        public virtual void Animator_Reload()
        {
            Debug.LogError(TAG + "No receiver of AnimEvent: Animator_Reload!");
        }

        public void Animator_idle_to_nopower()
        {
            Turret.AudioHandler.PlayClip("idle_to_nopower");
        }

        public void Animator_nopower_idle()
        {
            Turret.AudioHandler.PlayClip("nopower_idle");
        }

        public void Animator_nopower_to_idle()
        {
            Turret.AudioHandler.PlayClip("nopower_to_idle");
        }

        public void Animator_to_combat()
        {
            Turret.AudioHandler.PlayClip("to_combat");
        }
    }
}
