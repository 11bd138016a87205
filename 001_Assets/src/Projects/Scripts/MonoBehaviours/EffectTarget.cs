/*
 * Resolves which transform visual effects should spawn at or attach to for a given object. A
 * component can name a child transform through this IEffectTarget implementation; the static
 * helpers ask the object itself, then an IEffectTarget on its GameObject, and finally fall back to
 * the object's own transform. ExecuteInEditMode lets the component run in the editor too.
 */
using UnityEngine;

namespace Our
{
    [ExecuteInEditMode]
    public class EffectTarget : MonoBehaviour, IEffectTarget
    {
        #region Constants
        private const string TAG = "EffectTarget: ";
        #endregion

        #region Editor - assigned
        [SerializeField]
        private Transform _EffectTarget;
        #endregion

        #region Interface funcitons
        /// <summary>
        /// Ignores effectType and returns the assigned transform, or this object's own transform
        /// when none is assigned.
        /// </summary>
        Transform IEffectTarget.GetEffectTargetTransform(EffectType effectType)
        {
            return (_EffectTarget != null) ? _EffectTarget : transform;
        }
        #endregion

        #region Static Functions
        public static Transform GetEffectTargetTransform(Component component, EffectType effectType)
        {
            Transform target = null;

            if(component != null)
            {
                IEffectTarget effectTarget = component as IEffectTarget;
                if(effectTarget != null)
                {
                    target = effectTarget.GetEffectTargetTransform(effectType);
                }
                else
                {
                    // A component that is not an IEffectTarget defers to any IEffectTarget on the
                    // same GameObject.
                    target = GetEffectTargetTransform(component.gameObject, effectType);
                }
                
                // Also covers an IEffectTarget that returns null.
                if(target == null)
                {
                    target = component.transform;
                }
            }

            // Null only when the component is null.
            return target;
        }

        public static Transform GetEffectTargetTransform(GameObject gameObject, EffectType effectType)
        {
            Transform target = null;

            if (gameObject != null)
            {
                IEffectTarget effectTarget = gameObject.GetComponent<IEffectTarget>();
                if(effectTarget != null)
                {
                    target = effectTarget.GetEffectTargetTransform(effectType);
                }

                if (target == null)
                {
                    target = gameObject.transform;
                }
            }

            return target;
        }

        public static Vector3 GetEffectTargetPosition(Component component, EffectType effectType)
        {
            // Needs a non-null argument, since a null one yields a null transform here.
            return GetEffectTargetTransform(component, effectType).position;
        }

        public static Vector3 GetEffectTargetPosition(GameObject gameObject, EffectType effectType)
        {
            return GetEffectTargetTransform(gameObject, effectType).position;
        }
        #endregion
    }
}
