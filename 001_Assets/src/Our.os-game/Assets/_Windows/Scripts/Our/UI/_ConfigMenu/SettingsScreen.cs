/*
 * Hosts the settings menu as one screen that owns a list of pages and shows one at a time. Awake
 * makes the first instance the static singleton reached through Get, caches the registered
 * controls and wires the shared close, okay and back buttons. OpenPage closes the other pages,
 * resets the shared buttons and then opens the chosen page, which may show the buttons again. Okay
 * and back clicks go to the current page.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class SettingsScreen : BaseUnityUIScreen, IRestrictiveScreen
	{
		#region Private static fields

		private const string TAG = "SettingsScreen: ";
		private static SettingsScreen _Instance = null;

		#endregion


		#region Private editor fields

		//Mandatory components
		[SerializeField]
		[RequiredComponentID(typeof(Text), true)]
		private string _TitleTextComponentID = "title_text";

		[SerializeField]
		[RequiredComponentID(typeof(SettingsScreenPageBase), true)]
		private string _PageComponentID = "settings_page";

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField]
		private string _CloseButtonComponentID = "close_button";

		[SerializeField]
		[RequiredComponentID(typeof(Button), true)]
		private string _OkayButtonComponentID = "okay_button";

		[SerializeField]
		[RequiredComponentID(typeof(Button), true)]
		private string _BackButtonComponentID = "back_button";

		[SerializeField]
		[RequiredComponentID(typeof(Transform), true)]
		private string _GeneralButtonsParentComponentID = "general_buttons_parent";

		[SerializeField]
		private SettingsDebugAccount _SettingsDebugAccount = new SettingsDebugAccount();

		#endregion


		#region Private object caches (registered components)

		//Mandatory components
		private Text _TitleText = null;
		private List<SettingsScreenPageBase> _Pages = null;
		private List<Button> _CloseButtons = null;
		private Button _OkayButton = null;
		private Button _BackButton = null;
		private Transform _GeneralButtonsParent = null;

		#endregion


		#region Private fields

		private NewRequiredComponentsWithID _NewComponentsWithID = null;

		private SettingsScreenPageBase _CurrentPage = null;

		#endregion


		#region Public properties

		/// <summary>
		/// Lazily fetches the component registry from this object, adding one if absent, and caches
		/// it.
		/// </summary>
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

		private void UpdateComponentsWithID()
		{
			//Mandatory components

			_TitleText = NewComponentsWithID.GetRegisteredComponent<Text>(_TitleTextComponentID);
			_Pages = NewComponentsWithID.GetRegisteredComponents<SettingsScreenPageBase>(_PageComponentID);

			_CloseButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_CloseButtonComponentID);
			_OkayButton = NewComponentsWithID.GetRegisteredComponent<Button>(_OkayButtonComponentID);
			_BackButton = NewComponentsWithID.GetRegisteredComponent<Button>(_BackButtonComponentID);
			_GeneralButtonsParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_GeneralButtonsParentComponentID);
		}

		public SettingsDebugAccount SettingsDebugAccount { get { return _SettingsDebugAccount; } }

		#endregion


		#region Public static methods

		public static SettingsScreen Get()
		{
			return _Instance;
		}

		#endregion


		#region Public methods

		public void OpenPage<T>() where T : SettingsScreenPageBase
		{
			OpenPage(typeof(T));
		}

		public void OpenPage(Type pageType)
		{
			// The match is on the exact runtime type, so a base page type does not find a derived
			// page. An unknown type logs an error and leaves the current page as it was.
			SettingsScreenPageBase page = _Pages.Find(p => p.GetType() == pageType);
			if(page == null)
			{
				Debug.LogError(TAG + "There is no page of type {0}!".Format_(pageType.Name));
				return;
			}

			_Pages.ForEach(p =>
			{
				if(p != page)
				{ SafeClosePage(p); }
			});

			_TitleText.text = page.Title;

			// Okay and back are reset to enabled but hidden before the page opens, so each page
			// shows only what its OnPageOpened asks for. Resetting them after _OpenPage would undo
			// that choice.
			SetOkayButtonEnabled(true);
			SetOkayButtonVisible(false);

			SetBackButtonEnabled(true);
			SetBackButtonVisible(false);

			_CurrentPage = page;
			page._OpenPage();
		}

		public T GetPage<T>() where T : SettingsScreenPageBase
		{
			// Returns null when no page of exactly type T is registered.
			return GetPage(typeof(T)) as T;
		}

		public SettingsScreenPageBase GetPage(Type pageType)
		{
			return _Pages.Find(p => p.GetType() == pageType);
		}

		public void SetCloseButtonEnabled(bool buttonEnabled)
		{
			_CloseButtons.ForEach(b => b.interactable = buttonEnabled);
		}

		public void SetOkayButtonEnabled(bool buttonEnabled)
		{
			_OkayButton.interactable = buttonEnabled;
		}

		public void SetOkayButtonVisible(bool visible)
		{
			_OkayButton.gameObject.SetActive(visible);
			UpdateGeneralButtons();
		}

		public void SetBackButtonEnabled(bool buttonEnabled)
		{
			_BackButton.interactable = buttonEnabled;
		}

		public void SetBackButtonVisible(bool visible)
		{
			_BackButton.gameObject.SetActive(visible);
			UpdateGeneralButtons();
		}

		#endregion


		#region Unity methods

		protected override void Awake()
		{
			// Only the first instance becomes the singleton; a later one logs an error and skips
			// all setup.
			if(_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			UpdateComponentsWithID();
			base.Awake();
			// Activates every page so each runs its own Awake before the first OpenPage
			// deactivates all but one.
			_Pages.ForEach(p => p.gameObject.SetActive(true));

			_CloseButtons.ForEach(b => b.onClick.AddListener(OnCloseButtonClicked));
			_OkayButton.onClick.AddListener(OnOkayButtonClicked);
			_BackButton.onClick.AddListener(OnBackButtonClicked);
		}

		protected override void OnBecameVisible()
		{
			base.OnBecameVisible();
			OpenPage<SettingsScreenPageMain>();
		}

		protected override void OnBecameInvisible()
		{
			base.OnBecameInvisible();
			_Pages.ForEach(p =>
			{
				if(p.IsOpened)
				{ p._ClosePage(); }
			});
		}

		#endregion


		#region Private methods

		/// <summary>
		/// An opened page goes through _ClosePage so its OnPageClosed runs; a page that was never
		/// opened is only deactivated, which avoids the already-closed warning.
		/// </summary>
		private void SafeClosePage(SettingsScreenPageBase page)
		{
			if(page.IsOpened)
			{
				page._ClosePage();
			}
			else
			{
				page.gameObject.SetActive(false);
			}
		}

		private void UpdateGeneralButtons()
		{
			// The row is shown while either button is active. For example, okay hidden and back
			// shown keeps the row; both hidden hides it.
			_GeneralButtonsParent.gameObject.SetActive(_OkayButton.gameObject.activeSelf || _BackButton.gameObject.activeSelf);
		}

		private void OnCloseButtonClicked()
		{
			CloseScreen();
		}

		private void OnOkayButtonClicked()
		{
			// Relies on OpenPage having run, since _CurrentPage is set only there.
			_CurrentPage.OnOkayButtonClicked();
		}

		private void OnBackButtonClicked()
		{
			_CurrentPage.OnBackButtonClicked();
		}

		#endregion
	}
}
