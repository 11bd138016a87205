/*
 * Single-instance screen that lists the device's email accounts as toggles and reports the one
 * chosen when OK is pressed. Each open binds the OK button and rebuilds one toggle per email
 * supplied by AndroidEmailAuthPlugin. The caller's callback is added through OpenScreen(callback)
 * and cleared once OK has handled it. The chosen address is also stored back in the plugin as the
 * last one used.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Our.UI
{
	[RequireComponent (typeof(NewRequiredComponentsWithID))]
	public class AndroidEmailSelectionScreen : BaseUnityUIScreen 
	{
		#region Consts

		private const string TAG = "AndroidEmailSelectionScreen: ";
	
		#endregion
		

		#region Delegates 

		public delegate void OnEmailAccountSelectedDelegate(string email);

		#endregion
		

		#region Inspector variables

		[SerializeField]
		[RequiredComponentID (typeof(Button))]
		protected string	  _OKButtonButtonID = "OKButton";

		[RequiredComponentID (typeof(ToggleGroup))]
		[SerializeField]
		protected string	  _EmailsToggleGroupID = "EmailsToggleGroup";
		
		[SerializeField]
		protected GameObject _EmailTogglePrefab;

		#endregion
	
	
		#region Member variables

		//Static variables
		private static AndroidEmailSelectionScreen _Instance = null;

		protected OnEmailAccountSelectedDelegate _OnEmailAccountSelected;

		protected ToggleGroup	_EmailsToggleGroup;
		protected string		_TogglePrefabToggleID = "EmailToggle";
		protected string		_TogglePrefabTextID = "EmailToggleLabel";
		protected List<Toggle>  _EmailToggles = new List<Toggle>();

		private bool _TogglePrefabsSPawned;

		#endregion

		#region Static methods

		public static AndroidEmailSelectionScreen Get()
		{
			return _Instance;
		}

		#endregion

		#region Protected methods

		protected override void Awake()
		{
			// The first instance wins. A later one logs an error and returns before base.Awake, so
			// its canvas group and other setup never run.
			if (_Instance == null) {
				
				_Instance = this;
			}
			else {
				
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				
				return;
			}
			
			base.Awake();
		}

		protected override void OpenScreenInternal()
		{
			base.OpenScreenInternal();

			_EmailsToggleGroup 	= NewRequiredComponentsWithID.GetRegisteredComponent<ToggleGroup>(this, _EmailsToggleGroupID);

			UnityGuiUtils.BindButton(this, _OKButtonButtonID, OnOKButtonClicked);

			// Toggles are rebuilt on every open from the plugin's current list, so newly added
			// accounts show up.
			SpawnTogglePrefabs(AndroidEmailAuthPlugin.Get().GetAllEmails());
		}
		
		protected override void CloseScreenInternal()
		{
			UnityGuiUtils.UnBindButton(this, _OKButtonButtonID);

			base.CloseScreenInternal();
        }

		private void SpawnTogglePrefabs(List<string> emails)
		{
			// After the first spawn, earlier toggles are destroyed before new ones are made, so
			// repeated opens don't stack duplicates.
			if (_TogglePrefabsSPawned) {

				//Destroy old toggles
				foreach (Toggle toggle in _EmailToggles) {

					GameObject.Destroy(toggle.gameObject);
				}

				_EmailToggles.Clear();
			}

			if (emails == null) {

				return;
			}

			foreach (string email in emails) {

				GameObject newToggle = GameObject.Instantiate(_EmailTogglePrefab) as GameObject;

				// A failed instantiate stops the loop, so the remaining emails get no toggle.
				if (newToggle == null) {

					return;
				}

				newToggle.transform.SetParent(_EmailsToggleGroup.transform, false);

				Toggle toggleOb = UnityGuiUtils.GetComponentWithID<Toggle>(newToggle, _TogglePrefabToggleID);

				if (toggleOb!= null) {

					toggleOb.group = _EmailsToggleGroup;
				}

				Text textOb = UnityGuiUtils.GetComponentWithID<Text>(newToggle, _TogglePrefabTextID);

				if (textOb != null) {

					textOb.text = email;
				}

				// Toggles are added in email order. OnOKButtonClicked relies on toggle index i
				// matching email index i.
				_EmailToggles.Add(toggleOb);
			}

			_TogglePrefabsSPawned = true;
		}
		#endregion


		public void OpenScreen(OnEmailAccountSelectedDelegate callback)
		{
			// Callbacks accumulate until OK is pressed, and all of them receive the same result.
			_OnEmailAccountSelected += callback;
			OpenScreen ();
		}

		#region Button handling

		private void OnOKButtonClicked()
		{
			// With no toggles, callbacks receive null.
			if (_EmailToggles.Count == 0 && _OnEmailAccountSelected != null) {
				
				_OnEmailAccountSelected(null);
			}

			for (int i = 0; i < _EmailToggles.Count; i++) {

				if (_EmailToggles[i].isOn) {

					// The list is fetched again and bounds-checked. For example, with toggle 1 on
					// and three emails, allEmails[1] is reported and saved. Only the first toggle
					// that is on is used.
					List<string> allEmails = AndroidEmailAuthPlugin.Get().GetAllEmails();

					if (allEmails.Count > i && 
					    _OnEmailAccountSelected != null) {

						_OnEmailAccountSelected(allEmails [i]);
						AndroidEmailAuthPlugin.Get ().SetLastUsedAuthEmail (allEmails [i]);
						break;
					}
				}
			}

			// Clearing here stops callbacks registered for this opening from firing on the next
			// one.
			_OnEmailAccountSelected = null;

			CloseScreen();
		}

		#endregion
	}
}
