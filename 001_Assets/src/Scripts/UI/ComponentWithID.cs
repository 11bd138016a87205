/*
 * Pairs an inspector-assigned component with a string ID; GetComponentWithID returns it cast with
 * as, giving null when the stored component is not of the requested type.
 */
using UnityEngine;

namespace Our
{
    public class ComponentWithID : MonoBehaviour
    {
        private const string TAG = "ComponentID: ";

        [SerializeField]
        protected Component _Component = null;
        [SerializeField]
        protected string _ID;
        
		public Component Component
		{
			get { return _Component; }
		}

		public string ID
		{
			get { return _ID; }
		}

        public ExpectedType GetComponentWithID<ExpectedType>() where ExpectedType : Component
        {
            return _Component as ExpectedType;
        }
    }
}
