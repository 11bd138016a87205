using UnityEngine;

namespace Our.UI
{
    /// <summary>
    /// Intelligence screen (opponents' bases); opened only when signed in to the cloud.
    /// </summary>
    public class IntelligenceScreen : BaseUnityUIScreen
    {
        private const string TAG = "IntelligenceScreen: ";

        private static IntelligenceScreen _Instance;

        public static IntelligenceScreen Get()
        {
            return _Instance;
        }

        protected override void Awake()
        {
            // Unlike the other screens, base.Awake runs even for a duplicate. The duplicate just
            // stays unregistered.
            base.Awake();

            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
            }
        }
    }
}
