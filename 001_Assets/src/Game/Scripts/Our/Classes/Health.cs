/*
 * Tracks a float health value clamped to 0..MaxValue and reports death once. AddHealth and
 * TakeHealth both go through SetHealth, where an optional _CanBeDamaged gate can veto decreases;
 * Update then flips IsAlive and fires _OnDestroyed when the value first reaches zero. Clear resets
 * the values and drops the handlers before reuse through Initialize.
 */
namespace Our
{
    // class for damageables
    public class Health
    {
        private const string TAG = "Health: ";

        public delegate bool CanBeDamagedDelegate();

        public CanBeDamagedDelegate _CanBeDamaged;

        public delegate void OnDestroyedDelegate();

        public OnDestroyedDelegate _OnDestroyed;

        public float Value { get; private set; }

        public float MaxValue { get; private set; }

        public bool IsAlive { get; private set; }

        // ******************* PUBLIC METHODS ********************

        public Health()
        {

        }

        public Health(float maxHealth, OnDestroyedDelegate onDestroyed)
        {
            Initialize(maxHealth, onDestroyed);
        }

        public void Initialize(float maxHealth, OnDestroyedDelegate onDestroyed)
        {
            Value = maxHealth;
            MaxValue = maxHealth;
            IsAlive = true;
            // Adds to any handlers already attached rather than replacing them; only Clear removes
            // them.
            _OnDestroyed += onDestroyed;
        }

        public void Clear()
        {
            Value = 0;
            MaxValue = 0;
            IsAlive = false;
            _OnDestroyed = null;
        }

        public void AddHealth(float amount)
        {
            SetHealth(Value + amount);
        }

        public void TakeHealth(float amount)
        {
            SetHealth(Value - amount);
        }

        /// <summary>
        /// Increases and equal values always pass, while a decrease needs either no gate or a gate
        /// returning true; for example, Value 10 with TakeHealth(15) and no gate clamps to 0 and
        /// kills.
        /// </summary>
        public void SetHealth(float value)
        {
            // can be damaged check
            if (value >= Value || _CanBeDamaged == null || _CanBeDamaged.Invoke())
            {
                Value = UnityEngine.Mathf.Clamp(value, 0, MaxValue);
                Update();
            }
        }

        // ******************* PRIVATE/PROTECTED METHODS ********************

        private void Update()
        {
            // Runs only while alive, so _OnDestroyed fires once, and healing after death raises
            // Value but leaves IsAlive false.
            if (IsAlive)
            {
                // check if damagable is destroyed
                IsAlive = Value > 0.0f;
                if (!IsAlive && _OnDestroyed != null)
                {
                    _OnDestroyed.Invoke();
                }
            }
        }

        // ******************* IMPLICIT OPERATORS ********************

        // conversion to float
        public static implicit operator float(Health health)
        {
            return health.Value;
        }
    }
}
