/*
 * Component helpers for walking the transform hierarchy, both upward through parents and downward
 * into children. It also sets text on UI Text components looked up by ID through
 * NewRequiredComponentsWithID. SetPersistent keeps the first instance of a component type across
 * scene loads and destroys later duplicates. GetNameList turns component arrays into name lists.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Our
{
	public static class ComponentExtensions
	{
		private const string TAG = "ComponentExtensions: ";


		//******************************************
		public static List<T> GetRegisteredComponents<T>(this Component component, string ID) where T : Component
		{
			return NewRequiredComponentsWithID.GetRegisteredComponents<T>(component, ID);
		}
		//------------------------------------------
		public static void SetText(this Component component, string ID, string text)
		{
			UnityEngine.UI.Text textField = NewRequiredComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>(component, ID);
			// If no Text is found under that ID, nothing changes.
			if (textField != null)
				textField.text = text;
		}
		//------------------------------------------
		public static void SetText(this Component component, string ID, string text, Color color)
		{
			UnityEngine.UI.Text textField = NewRequiredComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>(component, ID);
			if (textField != null)
			{
				textField.text = text;
				textField.color = color;
			}
		}
		//------------------------------------------
		public static T GetComponentInParents<T>(this Component component) where T : Component
        {
			// Starts at the parent, so a T on the component's own object is never returned. The
			// nearest ancestor with a T wins, and null is returned once the root is passed.
			Transform parent = component.transform.parent;

			while(parent != null)
            {
				T parentComponent = parent.GetComponent<T>();

				if (parentComponent != null)
					return parentComponent;

				parent = parent.parent;
			}

			return null;
		}
		//------------------------------------------
		public static T[] GetComponentsOrInParents<T>(this Component component) where T : Component
		{
			// Starts at the component's own transform and adds at most one T per level, because
			// GetComponent returns only the first. Results run from nearest to root, and the array
			// is empty if none are found.
			Transform parent = component.transform;

			List<T> components = new List<T>();

			while (parent != null)
			{
				T parentComponent = parent.GetComponent<T>();

				if (parentComponent != null)
					components.Add(parentComponent);

				parent = parent.parent;
			}

			return components.ToArray();
		}
		//------------------------------------------
		public static T GetComponentOrInParents<T>(this Component component) where T : Component
		{
			// Same upward walk but it stops at the first hit, and the own object is checked before
			// any parent.
			Transform parent = component.transform;

			while(parent != null)
            {
				T findComponent = parent.GetComponent<T>();
				if (findComponent != null)
					return findComponent;

				parent = parent.parent;
			}

			return null;
		}
		//------------------------------------------
		public static T GetComponentInChildren<T>(this Component component, bool includeInactive) where T : Component
        {
			// Unity's GetComponentsInChildren also searches the object itself, so a T there is
			// returned before any child's. includeInactive also lets it find components on
			// inactive objects.
			T[] childCtrls = component.transform.GetComponentsInChildren<T>(includeInactive);
			if (childCtrls.Length > 0)
				return childCtrls[0];

			return null;
		}
		//------------------------------------------
		public static T[] GetComponentsInChildrenOfTag<T>(this Component component, string tag) where T : Component
        {
			// Finds the nearest object with the tag, starting at itself and going upward. It
			// returns every active T under that object, itself included. Null, not an empty array,
			// comes back when no object in the chain has the tag.
			Transform parent = component.transform;

			while(parent != null)
            {
				if (parent.tag == tag)
					return parent.GetComponentsInChildren<T>();

				parent = parent.parent;
			}

			return null;
        }
		//------------------------------------------
		public static bool IsChildOf(this Component component, Transform transform)
        {
			// True when transform is the component's own transform or any of its ancestors.
			Transform parent = component.transform;

			while(parent != null)
            {
				if (parent == transform)
					return true;

				parent = parent.parent;
			}

			return false;
        }
		//------------------------------------------
		public static bool SetPersistent(this Component component)
        {
			return SetPersistent(component, true);
        }
		//------------------------------------------
		public static bool SetPersistent(this Component component, bool logIfAnotherInstanceExists)
        {
			// FindObjectsOfType counts this component too, so two or more means another active
			// instance exists. In that case this component's own game object is destroyed
			// immediately and true is returned, so the caller must stop using it. Otherwise the
			// object is kept across scene loads.
			bool alreadyExisting = GameObject.FindObjectsOfType(component.GetType()).Length >= 2;
			if (alreadyExisting)
			{
				if(logIfAnotherInstanceExists)
					Debug.LogError("Another component of GameController type " + component.GetType() + " is found in the scene. Please remove the redundant component from the scene!");

				GameObject.DestroyImmediate(component.gameObject);
			}
			else
			{
				GameObject.DontDestroyOnLoad(component.gameObject);
			}

			return alreadyExisting;
		}
		//------------------------------------------
		public static string[] GetNameList<T>(this T[] componentList) where T : Component
        {
			string[] stringArray = null;

			// A null or empty array gives null, not an empty array.
			if(componentList != null && componentList.Length > 0)
            {
				stringArray = new string[componentList.Length];

				for (int ii = 0; ii < componentList.Length; ++ii)
					stringArray[ii] = componentList[ii].name;
            }

			return stringArray;
		}
	}
}
