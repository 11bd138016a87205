/*
 * Throwable that explodes when it lands. Throw stores the radius, damage, falloff type and whether
 * covers are hit, then starts the base throw. OnImpact asks DamageAction.Explosion for the damage
 * actions around the impact point and queues each one on its target's ActionCentral, and the base
 * impact runs once all of them are queued.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public class WeaponGrenade : WeaponThrowable
    {
        //
        //	PRIVATE FIELDS
        /////////////////////////////////////////

        private int _ExplosionGridRadius;
        private float _ExplosionDamage;
        private ExplosionFalloffType _FalloffType;
        private bool _DealDamageToCovers;


        //
        //	MONOBEHAVIOUR
        /////////////////////////////////////////

        protected override string TAG()
        {
            return "WeaponGrenade: ";
        }


        //
        //	THROW
        /////////////////////////////////////////

        public void Throw(Vector3 impactPosition, int explosionGridRadius, float explosionDamage, ExplosionFalloffType falloffType, bool dealDamageToCovers)
        {
            _ExplosionGridRadius = explosionGridRadius;
            _ExplosionDamage = explosionDamage;
            _FalloffType = falloffType;
            _DealDamageToCovers = dealDamageToCovers;

            Throw(impactPosition);
        }

        
        //
        //	IMPACT
        /////////////////////////////////////////

        protected override void OnImpact(Vector3 impactPosition)
        {
            // The grenade itself is passed as the instigator of every explosion action, along with
            // the values stored by Throw.
            List<DamageAction> damageActions = DamageAction.Explosion(this, impactPosition, _ExplosionGridRadius, _ExplosionDamage, _FalloffType, _DealDamageToCovers);

            foreach (DamageAction curDamageAction in damageActions)
            {
                MonoBehaviour explodeTarget = curDamageAction.GetTarget();
                // Actions whose target is gone or lacks an ActionCentral are dropped without
                // effect.
                if (explodeTarget != null)
                {
                    ActionCentral targetActionCentral = explodeTarget.GetComponent<ActionCentral>();
                    if (targetActionCentral != null)
                    {
                        targetActionCentral.DoAction(curDamageAction);
                    }
                }
            }

            // Runs only after all damage has been queued, whether or not any target was found.
            base.OnImpact(impactPosition, 1.0f);
        }
    }
}
