using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Base class for controlling active UI in a tutorial.
	/// </summary>
	public abstract class TutorialActionUIControllBase : global::Our.TutorialActionBase
	{
		#region Classes, enums

		public enum Operation
		{
			Enable,
			Disable
		}

		#endregion

		#region Consts

		private const string TAG = "TutorialActionUIControllBase: ";

		#endregion

		#region Editor variables

		//Inspector variables
		public Operation _Operation;
		public GameObject _UIPrefabToSpawn;
		public string _UniqueUIIdentityString = string.Empty;
		
		#endregion


		#region Member variables

		protected class UIComponentInfo
		{
			public string _UniqueUIIdentityString = "NONE";
			public GameObject _UIPrefabInstance = null;
		}

		/// <summary>
		/// Instantiated prefab.
		/// </summary>
		protected GameObject _UIPrefabInstance;

		/// <summary>
		/// Flag set if new UI was created.
		/// </summary>
		protected bool _NewUICreated = true;

		/// <summary>
		/// List of active UI components.
		/// </summary>
		protected static List<UIComponentInfo> _ActiveUIComponents = new List<UIComponentInfo>();

		#endregion

		#region Protected methods

		/// <summary>
		/// Performs UI spawn operations.
		/// </summary>
		protected virtual void HandleUISpawnOperation()
		{
			//Spawn UI

			if (_Operation == Operation.Enable) {

				// The registry is static, so Enable reuses an instance created by any action that
				// used the same identity string.
				UIComponentInfo tempUIInfo = GetUIComponentInfo(_UniqueUIIdentityString);	
				
				//Reuse UI with given ID?
				if (tempUIInfo != null) {
					
					//If found instantiated UI component reuse this component
					_NewUICreated = false;
					
					Debug.Log(TAG + "Reusing tutorial ID: " + _UniqueUIIdentityString);
					
					_UIPrefabInstance = tempUIInfo._UIPrefabInstance;
				}
				//Create new prefab instance
				else {
					
					_NewUICreated = true;
					
					//Create new prefab instance
					_UIPrefabInstance = GameObject.Instantiate(_UIPrefabToSpawn) as GameObject;
					// Passing false keeps the prefab's own local layout under the tutorial screen
					// or UI root.
					_UIPrefabInstance.transform.SetParent(GetUIRoot().transform, false);
					
					//Store info about this new UI component
					UIComponentInfo ins = new UIComponentInfo();
					ins._UniqueUIIdentityString = _UniqueUIIdentityString;
					ins._UIPrefabInstance = _UIPrefabInstance;
					
					// Registered so later actions with the same identity can reuse or destroy this
					// instance.
					_ActiveUIComponents.Add(ins);
				}
			}
			//Disable UI
			else if (_Operation == Operation.Disable) {
				
				UIComponentInfo tempUIInfo = GetUIComponentInfo(_UniqueUIIdentityString);				

				if (tempUIInfo != null) {

					//Destroy currently active UI
					_UIPrefabInstance = tempUIInfo._UIPrefabInstance;
					
					DestroyUIPrefab();
				}
			}
		}

		/// <summary>
		/// Default way of destroying instantiated UI.
		/// </summary>
		protected virtual void DestroyUIPrefab()
		{
			// The lookup goes by _UniqueUIIdentityString, not by _UIPrefabInstance. The entry is
			// removed first, so later lookups no longer find it.
			UIComponentInfo tempUIInfo = GetUIComponentInfo(_UniqueUIIdentityString);

			if (tempUIInfo != null) {

				_ActiveUIComponents.Remove(tempUIInfo);
				
				//Destroy currently active UI
				GameObject.Destroy(tempUIInfo._UIPrefabInstance);
			}
		}

		private GameObject GetUIRoot()
		{
			// The tutorial screen is preferred when one exists; otherwise the general UI root is
			// used.
			if (Our.UI.TutorialScreen.Get () != null) {

				return Our.UI.TutorialScreen.Get ().gameObject;
			}

			return Our.UI.UIRoot.Get ().gameObject;
		}

		/// <summary>
		/// Looks up for matching UI by its identity string.
		/// </summary>
		/// <param name="UICompIdentityString">String to identify single instance of some UI</param>
		protected UIComponentInfo GetUIComponentInfo(string UICompIdentityString)
		{
			// The first entry with an equal identity string wins.
			foreach (UIComponentInfo uici in _ActiveUIComponents) {
				
				if (uici._UniqueUIIdentityString == UICompIdentityString) {
					
					return uici;
				}
			}
			
			return null;
		}

        protected virtual void OnDestroy()
		{
			_UIPrefabInstance = null;

            // The list is static, so destroying any one action empties the registry for every
            // action. The instances themselves are not destroyed here.
            _ActiveUIComponents.Clear();
		}

		#endregion
	}
}
