namespace Our
{
    // While active the power supply counts as alive whatever its health.
    public class EffectOverTimeKeepAlive : EffectOverTimeBase
    {
        protected EffectOverTimeKeepAlive(float duration, ISpecialAbilityTarget target) : base(duration, target)
        {
        }
    }
}
