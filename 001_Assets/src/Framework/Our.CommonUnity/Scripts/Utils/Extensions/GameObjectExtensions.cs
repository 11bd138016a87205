/*
 * GameObject helpers for getting or adding components, searching descendants by name, predicate or
 * component type, and applying layers, hide flags or active state down a hierarchy. The name
 * searches test all direct children of an object before recursing into each child in turn. The
 * component and predicate searches are depth-first and test an object before its children. Many
 * overloads ignore a null game object, returning null, an empty list or doing nothing.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Our
{
	public static class GameObjectExtensions
	{
		public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
			// An existing T is reused, so repeated calls never add a second copy.
			T component = gameObject.GetComponent<T>();
			
			if (component == null)
				component = gameObject.AddComponent<T>();

			return component;
		}
		//------------------------------------------
		public static T GetOrAddComponent<T>(this GameObject gameObject, out T component) where T : Component
		{
			// The out overload lets a caller fill a field and use the result in the same
			// expression.
			component = GetOrAddComponent<T>(gameObject);
			return component;
		}


		//******************************************
		public static T GetOrAddComponentInChildren<T>(this GameObject gameObject) where T : Component
        {
			// Searches the object and all its descendants, inactive ones included. If none has a
			// T, the new component is added to this object, not to a child.
			T[] components = gameObject.GetComponentsInChildren<T>(true);
			T component = (components != null && components.Length > 0) ? components[0] : null;

			if (component == null)
				component = gameObject.AddComponent<T>();

			return component;
		}
		//------------------------------------------
		public static T GetOrAddComponentInChildren<T>(this GameObject gameObject, out T component) where T : Component
		{
			component = GetOrAddComponentInChildren<T>(gameObject);
			return component;
		}


		//******************************************
		public static GameObject FindGameObject(this GameObject gameObject, string name)
        {
			//
			// Loops through all children of the parent game object. calls this method if child name is not matched.
			//
			int iCount = gameObject.transform.childCount;

			// The object itself is never matched. A direct child with the name wins over any
			// deeper match, but a grandchild under the first child wins over one under the second
			// child.
			for (int ii = 0; ii < iCount; ++ii)
            {
				GameObject _gameObject = gameObject.transform.GetChild(ii).gameObject;

                if (_gameObject.name == name)
				{
					return _gameObject;
				}
			}

			for (int ii = 0; ii < gameObject.transform.childCount; ++ii)
            {
				GameObject _gameObject = GameObjectExtensions.FindGameObject(gameObject.transform.GetChild(ii).gameObject, name);
                if (_gameObject != null)
				{
					return _gameObject;
				}
			}

			return null;
		}
		//------------------------------------------
		public static GameObject FindGameObject(this GameObject gameObject, string name, bool includeParent)
        {
			GameObject retGameObject = null;

			if (gameObject != null)
            {
				// With includeParent the object itself may match. A null object gives null.
				if (includeParent &&
					gameObject.name == name)
				{
					retGameObject = gameObject;
				}
				else
				{
					retGameObject = GameObjectExtensions.FindGameObject(gameObject, name);
				}
			}

			return retGameObject;
		}
		//------------------------------------------
		public static List<GameObject> FindAllGameObjects(this GameObject gameObject, string name)
		{
			return FindAllGameObjects(gameObject, name, false);
		}
		//------------------------------------------
		public static List<GameObject> FindAllGameObjects(this GameObject gameObject, string name, bool includeParent)
		{
			// Order: the object itself if includeParent is set, then its matching direct children,
			// then the matches from each child's subtree. The recursive call uses includeParent
			// false, since each child was already tested by name one level up, so no object is
			// added twice.
			List<GameObject> gameObjects = new List<GameObject>();

			if (gameObject != null)
			{
				if (includeParent && gameObject.name == name)
				{
					gameObjects.Add(gameObject);
				}


				{
					int iCount = gameObject.transform.childCount;

					for (int ii = 0; ii < iCount; ++ii)
					{
						GameObject _gameObject = gameObject.transform.GetChild(ii).gameObject;

						if (_gameObject.name == name)
						{
							gameObjects.Add(_gameObject);
						}
					}
				}

				for (int ii = 0; ii < gameObject.transform.childCount; ++ii)
				{
					gameObjects.AddRange(GameObjectExtensions.FindAllGameObjects(gameObject.transform.GetChild(ii).gameObject, name));
				}
			}

			return gameObjects;
		}
		//------------------------------------------
		public static List<GameObject> FindAllGameObjects(this GameObject gameObject, System.Predicate<GameObject> match)
		{
			List<GameObject> gameObjects = new List<GameObject>();

			gameObject.FindAllGameObjects(match, gameObjects);

			return gameObjects;
		}
		//------------------------------------------
		public static void FindAllGameObjects(this GameObject gameObject, System.Predicate<GameObject> match, List<GameObject> gameObjects)
		{
			// Parent before children, depth-first, so the list follows hierarchy order. The
			// caller's list is appended to and is never cleared.
			if (match(gameObject))
			{
				gameObjects.Add(gameObject);
			}

			Transform transform = gameObject.transform;
			for (int ii = 0; ii < transform.childCount; ++ii)
			{
				GameObjectExtensions.FindAllGameObjects(transform.GetChild(ii).gameObject, match, gameObjects);
			}
		}


		//******************************************
		public static T FindComponent<T>(this GameObject gameObject) where T : Component
		{
			// GetComponent works on inactive objects too, so the first T found anywhere in the
			// subtree is returned. The object itself is checked first, then each child subtree
			// fully before the next child.
			T component = gameObject.GetComponent<T>();
			if (component != null)
			{
				return component;
			}

			for (int ii = 0; ii < gameObject.transform.childCount; ++ii)
			{
				GameObject _gameObject = gameObject.transform.GetChild(ii).gameObject;
				component = GameObjectExtensions.FindComponent<T>(_gameObject);
				if (component != null)
				{
					return component;
				}
			}

			return null;
		}


		//******************************************
		public static T GetComponentInChildren<T>(this GameObject gameObject, bool includeInactive) where T : Component
		{
			T retCtrl = null;

			if (gameObject != null)
			{
				// The object itself is checked before its children. A null object or no match
				// gives null.
				T[] childCtrls = gameObject.GetComponentsInChildren<T>(includeInactive);
				if (childCtrls != null && childCtrls.Length > 0)
				{
					retCtrl = childCtrls[0];
				}
			}

			return retCtrl;
		}
		//------------------------------------------
		public static T FindGameObjectGetComponent<T>(this GameObject parent, string gameObjectName)
			where T : Component
		{
			T retCtrl = null;

			if (parent != null && gameObjectName != null)
			{
				// Uses the name search above, which never matches parent itself. A null argument,
				// a missing child or a child without T gives null.
				GameObject child = parent.FindGameObject(gameObjectName);
				if (child != null)
				{
					retCtrl = child.GetComponent<T>();
				}
			}

			return retCtrl;
		}
		//------------------------------------------
		public static T FindComponentInChildrenIfNull<T>(this GameObject parent,
														ref T field,
														string gameObjectName)
			where T : Component
		{
			// Lazily fills a cached field, searching only while it is null, so later calls reuse
			// the result. A failed search leaves it null, and the search is repeated on the next
			// call.
			if (field == null && parent != null)
			{
				field = parent.FindGameObjectGetComponent<T>(gameObjectName);
			}

			return field;
		}


		//******************************************
		[System.Obsolete("Use Transform SetHideFlagsRecursively() extension method instead!")]
		public static void SetHideFlagsRecursively(this GameObject gameObject, HideFlags hideFlags)
		{
			// A null game object is ignored, and the work is forwarded to the Transform extension.
			if (gameObject != null)
			{
				gameObject.transform.SetHideFlagsRecursively(hideFlags, true, null);
			}
		}
		//------------------------------------------
		[System.Obsolete("Use Transform AddHideFlagsRecursively() extension method instead!")]
		public static void AddHideFlagsRecursively(this GameObject gameObject, HideFlags hideFlagsToAdd)
		{
			if (gameObject != null)
			{
				gameObject.transform.AddHideFlagsRecursively(hideFlagsToAdd, true, null);
			}
		}
		//------------------------------------------
		[System.Obsolete("Use Transform RemoveHideFlagsRecursively() extension method instead!")]
		public static void RemoveHideFlagsRecursively(this GameObject gameObject, HideFlags hideFlagsToRemove)
		{
			if (gameObject != null)
			{
				gameObject.transform.RemoveHideFlagsRecursively(hideFlagsToRemove, true, null);
			}
		}
		//------------------------------------------
		public static void SetLayer(this GameObject gameObject, int layer, bool recursively)
		{
			if (gameObject != null)
			{
				// The layer is set on the object before its children. With recursively, true is
				// passed down so the whole subtree gets the layer.
				gameObject.layer = layer;

				if (recursively)
				{
					Transform transform = gameObject.transform;
					for (int ii = 0; ii < transform.childCount; ++ii)
					{
						GameObjectExtensions.SetLayer(transform.GetChild(ii).gameObject, layer, true);
					}
				}
			}
		}
		//------------------------------------------
		public static bool HasHideFlags(this GameObject gameObject, HideFlags hideFlagsMask)
		{
			// True only when every bit of the mask is set. For example,
			// HideInHierarchy|HideInInspector fails if only one of them is set. An empty mask is
			// true for any non-null object, and a null object gives false.
			return gameObject != null && (gameObject.hideFlags & hideFlagsMask) == hideFlagsMask;
		}
		//------------------------------------------
		public static void SetActive(this GameObject[] gameObjects, bool active)
        {
			// A null array and null entries are skipped.
			if (gameObjects != null)
            {
				for (int ii = 0; ii < gameObjects.Length; ++ii)
				{
					GameObject gameObject = gameObjects[ii];
					if (gameObject != null)
					{
						gameObject.SetActive(active);
					}
				}
			}
        }
	}
}
