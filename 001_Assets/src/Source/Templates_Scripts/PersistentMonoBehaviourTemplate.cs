/*
 * Keeps one instance alive across scene loads. The first Awake stores itself as the static
 * instance returned by Get and marks its GameObject DontDestroyOnLoad. Any later copy destroys its
 * whole GameObject immediately.
 */
namespace Our
{
    using UnityEngine;

    public class PersistentMonoBehaviourTemplate : MonoBehaviour
    {
        private const string TAG = "PersistentMonoBehaviourTemplate: ";

        private static PersistentMonoBehaviourTemplate _Instance;

        float ExampleProperty { get; set; }

        // <summary>Returns an instance of the PersistentMonoBehaviourTemplate.</summary>
        public static PersistentMonoBehaviourTemplate Get()
        {
            // Returns null until the first instance's Awake has run.
            return _Instance;
        }

        void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Debug.Log("PersistentMonoBehaviourTemplate: Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
                // Destroys the entire GameObject, including any other components on it, not just
                // this component.
                DestroyImmediate(gameObject);
                return;
            }
        }

        public float ExampleFunction()
        {
            return this.ExampleProperty;
        }
    }
}
