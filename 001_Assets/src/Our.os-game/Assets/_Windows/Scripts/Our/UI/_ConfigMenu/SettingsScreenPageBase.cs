/*
 * Base for settings pages: it tracks whether the page is open, supplies its title and forwards
 * okay and back button requests to the SettingsScreen on or above the page. _OpenPage and
 * _ClosePage toggle the object and call OnPageOpened and OnPageClosed once per state change, and
 * subclasses override these hooks.
 */
using System;
using UnityEngine;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class SettingsScreenPageBase : MonoBehaviour
	{
		#region Private static fields

		private const string TAG = "SettingsScreenPageBase: ";
		#endregion


		#region Private fields

		private NewRequiredComponentsWithID _NewComponentsWithID = null;

		[SerializeField]
		private LocalisedString _TitleString = new LocalisedString(string.Empty);

		#endregion


		#region Public properties

		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if(_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}

				return _NewComponentsWithID;
			}
		}

		public bool IsOpened
		{
			get;
			private set;
		}

		public virtual string Title
		{
			get { return _TitleString; }
		}

		public SettingsScreen SettingsScreen
		{
			get;
			private set;
		}

		#endregion


		#region Public static methods

		/// <summary>
		/// These static shortcuts go through the SettingsScreen singleton, so that screen's Awake
		/// must have run.
		/// </summary>
		public static void OpenPage<T>() where T : SettingsScreenPageBase
		{
			Our.UI.SettingsScreen.Get().OpenPage<T>();
		}

		public static void OpenPage(Type pageType)
		{
			Our.UI.SettingsScreen.Get().OpenPage(pageType);
		}

		#endregion


		#region Unity methods

		protected void Awake()
		{
			// Searches this object and its ancestors; the protected button helpers below depend on
			// the result.
			SettingsScreen = gameObject.GetComponentInParent<SettingsScreen>();
		}

		#endregion


		#region Public methods

		public void _OpenPage()
		{
			// The object is activated even when the page is already open; the flag only stops
			// OnPageOpened from running twice.
			gameObject.SetActive(true);

			if(IsOpened)
			{
				Debug.LogWarning(TAG + "Page {0} is already opened!".Format_(GetType()));
				return;
			}

			IsOpened = true;
			OnPageOpened();
		}

		public void _ClosePage()
		{
			// Deactivation comes first, so a repeated close still hides the page while skipping
			// OnPageClosed.
			gameObject.SetActive(false);

			if(!IsOpened)
			{
				Debug.LogWarning(TAG + "Page {0} is already closed!".Format_(GetType()));
				return;
			}

			IsOpened = false;
			OnPageClosed();
		}

		public virtual void OnOkayButtonClicked()
		{
		}

		public virtual void OnBackButtonClicked()
		{
		}

		#endregion


		#region Protected virtual methods

		protected virtual void OnPageOpened()
		{}

		protected virtual void OnPageClosed()
		{}

		#endregion


		#region Protected methods

		protected void SetOkayButtonEnabled(bool enabled)
		{
			SettingsScreen.SetOkayButtonEnabled(enabled);
		}

		protected void SetOkayButtonVisible(bool visible)
		{
			SettingsScreen.SetOkayButtonVisible(visible);
		}

		protected void SetBackButtonEnabled(bool enabled)
		{
			SettingsScreen.SetBackButtonEnabled(enabled);
		}

		protected void SetBackButtonVisible(bool visible)
		{
			SettingsScreen.SetBackButtonVisible(visible);
		}

		#endregion
	}
}
