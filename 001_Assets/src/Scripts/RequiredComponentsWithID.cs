/*
 * Base for components that keep a list of (type, ID, component) entries, filled by a subclass's
 * RegisterComponents through calls to RegisterComponent<T>. RecheckComponents rebuilds the list
 * and looks up each ID again. It keeps a found component only when its type is the required type
 * or derives from it. GetRegisteredComponent runs the registration on first use if it has not
 * happened yet.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Our;

namespace Our {
	public abstract class RequiredComponentsWithID : MonoBehaviour {

		const string TAG = "RequiredComponentsWithID: ";

		[System.Serializable]
		public class ComponentIDInfo {
			public string _RequiredTypeName;
			public Type _RequiredType;
			public string _ID;
			public Component _Component;

			public ComponentIDInfo(Type T, string ID, Component c) {
				_RequiredType = T; 
				_RequiredTypeName = T.Name; 
				_ID = ID; 
				_Component = c; 
			}
		}

		[HideInInspector]
		[SerializeField] private bool _Initialized = false;

		public bool Initialized { get { return _Initialized; }}


		[SerializeField]
		[HideInInspector]
		protected List<ComponentIDInfo> _ComponentsWithID = new List<ComponentIDInfo>();
		public List<ComponentIDInfo> ComponentsWithID { get { return _ComponentsWithID; }}

		protected abstract void RegisterComponents(RequiredComponentsWithID instigator);


		public void RegisterComponent<ComponentType>(string ID) where ComponentType : Component {
			// Entries are added only outside play mode or before the first registration, so an
			// initialized list is not extended at runtime.
			if(!Application.isPlaying || !_Initialized) {
				ComponentType c = UnityGuiUtils.GetComponentWithID<ComponentType>(gameObject, ID);
				ComponentIDInfo obj = new ComponentIDInfo(typeof(ComponentType), ID, c);
				_ComponentsWithID.Add(obj);
			}
		}

		public void RecheckComponents() {
			_Initialized = false;

			_ComponentsWithID.Clear();
			RegisterComponents(this);
			_Initialized = true;

			// This runs after RegisterComponents, so the type check replaces whatever each
			// RegisterComponent call stored. A missing or wrongly typed component leaves its entry
			// with a null component.
			foreach (ComponentIDInfo info in _ComponentsWithID) {
				Component c = UnityGuiUtils.GetComponentWithID<Component>(gameObject, info._ID);

				if (c != null) { 
					if (c.GetType() == info._RequiredType || c.GetType().IsSubclassOf(info._RequiredType)) {
						info._Component = c;
						continue;
					}
				}

				info._Component = null;
			}
		}


		public T GetRegisteredComponent<T>(string ID) where T : Component {

			ComponentIDInfo s = FindStoredComponent(ID);

			if (s == null) { 
				Debug.LogError(TAG + "Component with ID: " + ID + " not found!"); 
				return null;
			}

			// An entry whose component is null yields null here.
			return (T)s._Component;
		}



		private ComponentIDInfo FindStoredComponent(string componentID) {	
			if (!_Initialized) { RegisterComponents(this); _Initialized = true; } // what the editor stored in the prefab
			for (int i = 0; i < _ComponentsWithID.Count; i++) {
				// Comparing lengths first skips the string comparison for most mismatches; the
				// first entry with a matching ID wins.
				if (_ComponentsWithID[i]._ID.Length == componentID.Length) {
					if (_ComponentsWithID[i]._ID == componentID) {
						return _ComponentsWithID[i];
					}
				}
			} 

			return null;
		}

	}

}
