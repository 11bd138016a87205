/*
 * Maps string IDs to components for the behaviours on a GameObject. Entries come from two paths:
 * RegisterComponent, which only records outside play mode, and a lazy reflection scan on the first
 * lookup while _Initialized is false. The scan reads every string field marked with
 * RequiredComponentIDAttribute and resolves it through UnityGuiUtils. Lookups walk the stored list
 * and return the first entry whose ID matches, so the first registration of an ID wins.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Our
{
    public class NewRequiredComponentsWithID : MonoBehaviour
    {
        private const string TAG = "NewRequiredComponentsWithID: ";

        //--------------------------------------------------
        // Serialized fields
        //--------------------------------------------------

        [HideInInspector]
        [SerializeField] private bool _Initialized = false;

        [SerializeField] protected bool _RestrictToPrefab = true;
        /// <summary>
        /// Searched in order, so later entries with a duplicate ID are never returned.
        /// </summary>
        [SerializeField, HideInInspector] protected List<ComponentIDInfo> _ComponentsWithID = new List<ComponentIDInfo>();

        //--------------------------------------------------
        // Properties
        //--------------------------------------------------

        public bool RestrictToPrefab { get { return _RestrictToPrefab; } }

        public List<ComponentIDInfo> ComponentsWithID { get { return _ComponentsWithID; } }

        public bool Initialized { get { return _Initialized; } set { _Initialized = value; } }

        //--------------------------------------------------
        // Types
        //--------------------------------------------------

        [Serializable]
        public class ComponentIDInfo
        {
            /// <summary>
            /// Stored next to the Type as its plain name.
            /// </summary>
            public string _RequiredTypeName = null;
            public Type _RequiredType = null;
            public string _ID = null;
            public List<Component> _Components = null;

            /// <summary>
            /// Starts the entry with a single-component list.
            /// </summary>
            public ComponentIDInfo(Type T, string ID, Component c)
            {
                _RequiredType = T;
                _RequiredTypeName = T.Name;
                _ID = ID;
                _Components = new List<Component>();
                _Components.Add(c);
            }
        }

        //--------------------------------------------------
        // Methods
        //--------------------------------------------------

        public void ClearRegisteredComponents()
        {
            _ComponentsWithID.Clear();
        }

        /// <summary>
        /// Appends without checking for an existing ID, and does nothing in play mode.
        /// </summary>
        public void RegisterComponent(Component c, Type componentType, string ID)
        {
            if(!Application.isPlaying)
            {
                var componentWithIDInfo = new ComponentIDInfo(componentType, ID, c);
                _ComponentsWithID.Add(componentWithIDInfo);
            }
        }

        /// <summary>
        /// Uses the NewRequiredComponentsWithID on the instigator's own GameObject.
        /// </summary>
        public static T GetRegisteredComponent<T>(Component instigator, string ID) where T : Component
        {
            var requiredComponent = instigator.GetComponent<NewRequiredComponentsWithID>();
            return requiredComponent.GetRegisteredComponent<T>(ID);
        }

        /// <summary>
        /// Returns the first stored component. The cast throws InvalidCastException if that
        /// component is not a T.
        /// </summary>
        public T GetRegisteredComponent<T>(string ID) where T : Component
        {
            var componentIDInfo = FindStoredComponent(ID);
            if(componentIDInfo == null || componentIDInfo._Components.Count <= 0)
            {
                Debug.LogError(TAG + "Component with ID: " + ID + " not found on object: " + gameObject.name + "!");
                return null;
            }

            return (T)componentIDInfo._Components[0];
        }

        /// <summary>
        /// Does not use the stored list and asks UnityGuiUtils.GetComponentWithID under
        /// alternateRoot directly.
        /// </summary>
        public T GetRegisteredComponent<T>(string ID, GameObject alternateRoot) where T : Component
        {
            var component = UnityGuiUtils.GetComponentWithID<T>(alternateRoot, ID);
            if(component == null)
            {
                Debug.LogError(TAG + "Component with ID: " + ID + " not found on object: " + alternateRoot.name + "!");
                return null;
            }

            return component;
        }

        public static List<T> GetRegisteredComponents<T>(Component instigator, string ID) where T : Component
        {
            var requiredComponent = instigator.GetComponent<NewRequiredComponentsWithID>();
            return requiredComponent.GetRegisteredComponents<T>(ID);
        }

        /// <summary>
        /// Returns null rather than an empty list when the ID is unknown.
        /// </summary>
        public List<T> GetRegisteredComponents<T>(string ID) where T : Component
        {
            var componentIDInfo = FindStoredComponent(ID);
            if(componentIDInfo == null || componentIDInfo._Components.Count <= 0)
            {
                Debug.LogError(TAG + "Component with ID: " + ID + " not found on object: " + gameObject.name + "!");
                return null;
            }

            var list = new List<T>(componentIDInfo._Components.Count);
            foreach(var comp in componentIDInfo._Components)
            {
                list.Add((T)comp);
            }

            return list;
        }

        //--------------------------------------------------
        // Service methods
        //--------------------------------------------------

        private ComponentIDInfo FindStoredComponent(string componentID)
        {
            // The first lookup triggers the scan. The scan calls back into this method, which is
            // why it sets _Initialized before it starts.
            if(!_Initialized)
            {
                RegisterRequiredComponents();
            }

            for(var q = 0; q < _ComponentsWithID.Count; q++)
            {
                // The length test is a cheap reject before the full string comparison.
                if((_ComponentsWithID[q]._ID.Length == componentID.Length) && (_ComponentsWithID[q]._ID == componentID))
                {
                    return _ComponentsWithID[q];
                }
            }

            return null;
        }

        /// <summary>
        /// Registers the components named by the [RequiredComponentID] string fields of the behaviours on this object,
        /// as the editor did before the scene was saved.
        /// </summary>
        private void RegisterRequiredComponents()
        {
            // Set before scanning so the nested FindStoredComponent calls below do not start the
            // scan again.
            _Initialized = true;
            foreach(var behaviour in GetComponents<MonoBehaviour>())
            {
                // Walks each class up to MonoBehaviour with DeclaredOnly, so every level's own
                // fields, private ones included, are read exactly once.
                for(var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach(var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = (RequiredComponentIDAttribute)Attribute.GetCustomAttribute(field, typeof(RequiredComponentIDAttribute));
                        // The field's string value is the ID. A field that is not a string yields
                        // null through `as` and is skipped.
                        var ID = attribute != null ? field.GetValue(behaviour) as string : null;
                        // Empty IDs and IDs already stored are skipped, so the first behaviour
                        // that names an ID decides its entry.
                        if(string.IsNullOrEmpty(ID) || FindStoredComponent(ID) != null)
                        {
                            continue;
                        }

                        var components = UnityGuiUtils.GetComponentsWithID(gameObject, ID, attribute._RequiredType, attribute.AllowedInChildrenOnly);
                        if(components.Count <= 0)
                        {
                            // Optional IDs are skipped silently when nothing is found.
                            if(!attribute.IsOptional)
                            {
                                Debug.LogError(TAG + "Required " + attribute._RequiredType.Name + " with ID: " + ID + " (" + type.Name + "." + field.Name + ") not found on object: " + gameObject.name + "!");
                            }
                            continue;
                        }

                        // The constructor needs one component; the list is then replaced by the
                        // full search result.
                        var componentWithIDInfo = new ComponentIDInfo(attribute._RequiredType, ID, components[0]);
                        componentWithIDInfo._Components = components;
                        _ComponentsWithID.Add(componentWithIDInfo);
                    }
                }
            }
        }
    }
}
