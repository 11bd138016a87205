/*
 * Three explosion falloff kinds: point damage, linear and linear square.
 */
namespace Our
{
    public enum ExplosionFalloffType
    {
        PointDamage,
        Linear,
        LinearSquare
    }
}
