/*
 * The members a damageable object offers: its ActionCentral, whether it is alive, taking damage
 * and showing it.
 */
namespace Our
{
    public interface IDamageReceiver
    {
        ActionCentral GetActionCentral();
        bool IsAlive();
        void TakeRawDamage(float damage);
        // returns the damage actually taken
        float TakeDamage(float damage);
        void ShowDamage(float damage);
    }
}
