/*
 * Generic registry MonoBehaviour that keeps a list of T components and exposes, through a static
 * accessor, the TC instance that ran Awake most recently. Awake creates the list, so Register must
 * not run before it. Start then finds every active GameObject carrying the tag a subclass sets,
 * and initialises and registers each T component on it. Registration rejects duplicates, and the
 * list can be enumerated directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Quanolix.Utility
{
	public abstract class GameObjectManager<T, TC> : MonoBehaviour, IEnumerable where T : MonoBehaviour where TC : GameObjectManager<T, TC>
	{
		/// <summary>
		/// Each closed generic type has its own static field, so every TC subclass keeps a separate
		/// instance slot.
		/// </summary>
		private static TC _Instance;
		
		private List<T> _ObjectList;

		private string _GameObjectTag = string.Empty;
		public string GameObjectTag
		{
			get { return _GameObjectTag; }
			protected set { _GameObjectTag = value; }
		}		
		public List<T> ObjectList
		{
			get { return _ObjectList; }
		}

		
		protected GameObjectManager() {}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _ObjectList.GetEnumerator();
		}

		
		protected virtual string TAG() {
			return "ObjectManager: ";
		}
		public static TC Get() {
			return _Instance;
		}

		
		protected virtual void Awake() {
			_Instance = this as TC;
			
			_ObjectList = new List<T>();
		}
		
		protected virtual void Start() {
			if (string.IsNullOrEmpty(_GameObjectTag)) {
				Debug.LogWarning(TAG() + "GameObjectTag is missing.");
				return;
			}

			RegisterExistingObjects();
		}

		private void RegisterExistingObjects() {
			GameObject[] gameObjects = GameObject.FindGameObjectsWithTag(_GameObjectTag);
			foreach (var gameObject in gameObjects) {
				T[] components = gameObject.GetComponents<T>();
				if (components == null || components.Length == 0) {
					Debug.LogError(TAG() + "Object \"" + gameObject.name + "\" is tagged as " + _GameObjectTag + " but is missing neccesary component(s).");
					continue;
				}

				for (int i = 0; i < components.Length; i++) {
					// Initialisation runs before Register, and it still runs if Register then
					// rejects the component as a duplicate.
					InitialiseObject(components[i]);
					
					Register(components[i]);
				}
			}
		}
		protected virtual void InitialiseObject(T instance) {}
		
		public virtual bool Register(T item)
		{
			if (_ObjectList.Contains(item)) {
				Debug.LogWarning(TAG() + "This GameObject has already been registered!");
				return false;
			}

			_ObjectList.Add(item);

			return true;
		}
		public virtual bool Unregister(T item) {
			return _ObjectList.Remove(item);
		}
		
		public bool IsRegistered(T obj) {
			return ObjectList.Contains(obj);
		}
	}
}
