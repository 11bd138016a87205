/*
 * Shows the ID lookup in use. Two string fields marked RequiredComponentID hold IDs. Start
 * resolves them through the sibling NewRequiredComponentsWithID, whose first lookup runs its
 * registration scan, and logs the Transforms and the count for one ID.
 */
using UnityEngine;

namespace Our
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class NewRequiredComponentsWithIDUsageExample : MonoBehaviour
    {
        private const string TAG = "NewRequiredComponentsWithIDUsageExample: ";
        public int xy;

        //--------------------------------------------------
        // SerializedFields
        //--------------------------------------------------
        [RequiredComponentID(typeof(Transform), true)]
        [SerializeField]
        protected string _TestTransform = "MyRequiredTransform";
        /// <summary>
        /// The string's value, not the field name, is the ID that is looked up.
        /// </summary>
        [SerializeField, RequiredComponentID(typeof(Transform))]
        protected string _TestTransform1 = "MyRequiredTransform1";

        //--------------------------------------------------
        // Methods
        //--------------------------------------------------

        private void Start()
        {
            var requiredComponentsWithID = GetComponent<NewRequiredComponentsWithID>();

            // If the scan has not yet run, this first call triggers it.
            var obj1 = requiredComponentsWithID.GetRegisteredComponent<Transform>(_TestTransform1);
            var obj = requiredComponentsWithID.GetRegisteredComponent<Transform>(_TestTransform);

            Debug.Log(TAG + obj1);
            Debug.Log(TAG + obj);

            // Counts every component stored under the ID, not just the first.
            Debug.Log(TAG + "Count: " + requiredComponentsWithID.GetRegisteredComponents<Transform>(_TestTransform).Count);
        }
    }
}
