namespace Our
{
    using UnityEngine;

    //Use extreme caution when using a singleton. If possible, use a persistent object that has one instance attached with only one instance in the scene.
    public class SingletonMonoBehaviourTemplate : MonoBehaviour
    {
        private const string TAG = "SingletonMonoBehaviourTemplate: ";

        private static SingletonMonoBehaviourTemplate _Instance;

        float ExampleProperty { get; set; }

        // <summary>Returns an instance of the SingletonMonoBehaviourTemplate.</summary>
        public static SingletonMonoBehaviourTemplate Get()
        {
            // Null until the first instance's Awake has run.
            return _Instance;
        }

        void Awake()
        {
            // Unlike the persistent template, the instance is not kept across scene loads. A
            // duplicate is only logged and stays alive, while Get keeps returning the first.
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError("SingletonMonoBehaviourTemplate: Instance already exists on GameObject: " + gameObject.name);
                return;
            }
        }

        public float ExampleFunction()
        {
            return this.ExampleProperty;
        }
    }
}
