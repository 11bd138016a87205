/*
 * Lets an object name the transform that an effect of a given kind should use.
 */
using UnityEngine;

namespace Our
{
    public interface IEffectTarget
    {
        Transform GetEffectTargetTransform(EffectType effectType);
    }
}
