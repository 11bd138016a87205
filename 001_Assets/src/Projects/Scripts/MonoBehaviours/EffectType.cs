/*
 * Kinds of effect an effect target can be asked to give a transform for.
 */
namespace Our
{
    public enum EffectType
    {
        Particles,
        Shooting
    }
}
