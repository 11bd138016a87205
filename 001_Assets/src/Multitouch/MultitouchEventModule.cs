/*
 * Base for modules that turn doubletouch events into handler events. It must sit beside a
 * MultitouchInputModule, which finds it on the same GameObject and calls Begin, Update and End.
 * Those calls track one active event with _EventBegan, log misuse but always run the subclass
 * Impl, and return whether the event was used. Subclasses broadcast their results to the
 * GameObjects in _EventHandlers through ExecuteEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our
{
    [RequireComponent(typeof(MultitouchInputModule))]
    public abstract class MultitouchEventModuleBase : MonoBehaviour
    {
        private const string TAG = "MultitouchEventModuleBase: ";

        [SerializeField]
        protected List<GameObject> _EventHandlers;

        private bool _EventBegan;

        /// <summary>
        /// Shared by all subclasses: the first instance to run Awake is kept and later ones only
        /// log, so Get returns that first module.
        /// </summary>
        private static MultitouchEventModuleBase _Instance;

        protected abstract bool OnMultitouchEventBeginImpl(DoubletouchEventData data);
        protected abstract bool OnMultitouchEventUpdateImpl(DoubletouchEventData data);
        protected abstract bool OnMultitouchEventEndImpl(DoubletouchEventData data);

        public static MultitouchEventModuleBase Get()
        {
            return _Instance;
        }

        protected virtual void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }
        }

        public bool OnMultitouchEventBegin(DoubletouchEventData data)
        {
            if (_EventBegan)
            {
                Debug.LogError(TAG + "Event began twice!");
            }
            // Set even after the double-begin error, so the following Update and End calls pass
            // their checks.
            _EventBegan = true;
            return OnMultitouchEventBeginImpl(data);
        }

        public bool OnMultitouchEventUpdate(DoubletouchEventData data)
        {
            if (!_EventBegan)
            {
                Debug.LogError(TAG + "Updating while no event began!");
            }
            return OnMultitouchEventUpdateImpl(data);
        }

        public bool OnMultitouchEventEnd(DoubletouchEventData data)
        {
            if (!_EventBegan)
            {
                Debug.LogError(TAG + "Ending event which didn't began!");
            }
            _EventBegan = false;
            return OnMultitouchEventEndImpl(data);
        }


        public void AddEventHandler(GameObject obj)
        {
            _EventHandlers.AddWithoutDuplicate(obj);
        }

        public bool RemoveEventHandler(GameObject obj)
        {
            return _EventHandlers.Remove(obj);
        }


        protected void ExecuteEvent<T>(BaseEventData data, ExecuteEvents.EventFunction<T> functor) where T : IEventSystemHandler
        {
            // Handlers receive the event in list order, and each one is called whatever the
            // earlier ones did.
            foreach (var obj in _EventHandlers)
            {
                ExecuteEvents.Execute<T>(obj, data, functor);
            }
        }
    }
}
