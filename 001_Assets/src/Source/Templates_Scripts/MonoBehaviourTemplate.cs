/*
 * MonoBehaviour skeleton whose Awake, Start, Update and OnDestroy methods have empty bodies.
 */
namespace Our
{
    using UnityEngine;

    public class MonoBehaviourTemplate : MonoBehaviour
    {
        private const string TAG = "MonoBehaviourTemplate: ";
        
        void Awake()
        {

        }
        
        void Start()
        {
        
        }
    
        void Update()
        {

        }

        void OnDestroy()
        {

        }
    }
}
