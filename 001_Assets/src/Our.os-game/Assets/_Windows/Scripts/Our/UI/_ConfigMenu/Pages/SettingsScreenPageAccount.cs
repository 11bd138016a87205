/*
 * Drives the account page of the settings screen, which shows whether the account is connected and
 * offers connect, disconnect and link-device buttons. A connect or disconnect click locks screen
 * input and asks the social controller to log in or out. The resulting event tells
 * SettingsDebugAccount to change its state, and when that finishes, input is unlocked and
 * RebuildGUI refreshes the page. While the page is open it also rebuilds on state changes reported
 * by SettingsDebugAccount.
 */
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;

namespace Our.UI
{
	public class SettingsScreenPageAccount : SettingsScreenPageBase
	{
		#region Private static fields

		private const string TAG = "SettingsScreenPageAccount: ";
		#endregion


		#region Private editor fields

		//Mandatory components

		[RequiredComponentID(typeof (Text), true)]
		[SerializeField]
		private string _ConnectedStatusTextComponentID = "connected_status_text";

		[RequiredComponentID(typeof (Button), true)]
		[SerializeField]
		private string _ConnectButtonComponentID = "connect_button";

		[RequiredComponentID(typeof (Button), true)]
		[SerializeField]
		private string _DisconnectButtonComponentID = "disconnect_button";

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField]
		private string _LinkDeviceButtonComponentID = "link_device_button";

		[SerializeField]
		private LocalisedString _ConnectedStatusString = new LocalisedString("CONNECTED_STATUS");

		[SerializeField]
		private LocalisedString _DisconnectedStatusString = new LocalisedString("DISCONNECTED_STATUS");

		#endregion


		#region Private object caches (registered components)

		//Mandatory components
		private Text _ConnectedStatusText = null;
		private Button _ConnectButton = null;
		private Button _DisconnectButton = null;
		private Button _LinkDeviceButton = null;

		#endregion


		#region Private methods

		/// <summary>
		/// Looks up each control by its editor-set ID; Awake runs this before adding listeners, so
		/// the caches are filled first.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			_ConnectedStatusText = NewComponentsWithID.GetRegisteredComponent<Text>(_ConnectedStatusTextComponentID);
			_ConnectButton = NewComponentsWithID.GetRegisteredComponent<Button>(_ConnectButtonComponentID);
			_DisconnectButton = NewComponentsWithID.GetRegisteredComponent<Button>(_DisconnectButtonComponentID);
			_LinkDeviceButton = NewComponentsWithID.GetRegisteredComponent<Button>(_LinkDeviceButtonComponentID);
		}

		#endregion


		#region Unity methods

		/// <summary>
		/// This hides the base Awake instead of overriding it, so it must call base.Awake itself;
		/// without that call the page's SettingsScreen stays unset and RebuildGUI's back-button
		/// call has nothing to forward to.
		/// </summary>
		protected new void Awake()
		{
			UpdateComponentsWithID();
			base.Awake();

			_ConnectButton.onClick.AddListener(OnConnectButtonClicked);
			_DisconnectButton.onClick.AddListener(OnDisconnectButtonClicked);
			_LinkDeviceButton.onClick.AddListener(OnLinkDeviceButtonClicked);
		}

		private void Start()
		{
			// Connect stays disabled until the service reports initialization through
			// OnFBInitialized.
			if(SocialController.Get().GetFacebook().IsInitialized() == false)
			{
				_ConnectButton.interactable = false;
				SocialController.Get().OnServiceInitialized += this.OnFBInitialized;
				SocialController.Get().GetFacebook().Initialize();
			}
		}

		private void OnFBInitialized(ISocialPlatform controller)
		{
			_ConnectButton.interactable = true;
		}

		#endregion


		#region Override methods

		protected override void OnPageOpened()
		{
			base.OnPageOpened();

			// The handler is added here and removed in OnPageClosed, and the base class runs both
			// hooks once per open and close, so it is never added twice.
			SettingsDebugAccount.Get()._OnConnectionStateChanged += OnConnectionStateChanged;
			RebuildGUI();
		}

		protected override void OnPageClosed()
		{
			base.OnPageClosed();

			SettingsDebugAccount.Get()._OnConnectionStateChanged -= OnConnectionStateChanged;
		}

		#endregion


		#region Public methods

		public override void OnBackButtonClicked()
		{
			base.OnBackButtonClicked();

			SettingsScreenPageBase.OpenPage<SettingsScreenPageMain>();
		}

		/// <summary>
		/// Exactly one of connect and disconnect is shown. When connected is true, the text gets
		/// the connected string, connect is hidden and disconnect is shown; when it is false, the
		/// reverse.
		/// </summary>
		protected void RebuildGUI()
		{
			SetBackButtonVisible(true);

			bool connected = SettingsDebugAccount.Get().IsConnectedToFacebook;
			_ConnectedStatusText.text = connected ? _ConnectedStatusString : _DisconnectedStatusString;
			_ConnectButton.gameObject.SetActive(!connected);
			_DisconnectButton.gameObject.SetActive(connected);
		}

		#endregion


		#region UI button handling methods

		private void OnConnectButtonClicked()
		{
			// Input stays locked until OnConnectActionFinished, or is re-enabled below if the
			// service is unavailable.
			SettingsScreen.SetInputEnabled(false);

			SocialController soc = SocialController.Get();
			FacebookController facebook = soc.GetFacebook();
			// Removing before adding keeps a single subscription across repeated clicks, so one
			// login event leads to one connect call.
			soc.OnServiceLoggedIn -= OnAccountLoggedIn;
			soc.OnServiceLoggedIn += OnAccountLoggedIn;

			if(soc.IsFacebookAvailable())
			{
				facebook.Login();
			}
			else
			{
				Debug.LogError("SettingsScreenPageAccount: Facebook is not available yet");
				SettingsScreen.SetInputEnabled(true);
			}
		}

		private void OnAccountLoggedIn(ISocialPlatform controller)
		{
			if(controller.GetSocialServiceType() == SocialServiceType.Facebook || controller.GetSocialServiceType() == SocialServiceType.Debug)
			{
				SettingsDebugAccount.Get().ConnectToFacebook(OnConnectActionFinished);
			}
		}

		private void OnDisconnectButtonClicked()
		{
			SettingsScreen.SetInputEnabled(false);

			SocialController soc = SocialController.Get();
			FacebookController facebook = soc.GetFacebook();
			soc.OnServiceLoggedOut -= OnServiceLoggedOut;
			soc.OnServiceLoggedOut += OnServiceLoggedOut;

			if(soc.IsFacebookAvailable())
			{
				facebook.Logout();
			}
			else
			{
				SettingsScreen.SetInputEnabled(true);
			}
		}

		private void OnServiceLoggedOut(ISocialPlatform controller)
		{
			SettingsDebugAccount.Get().DisconnectFromFacebook(OnConnectActionFinished);
		}

		/// <summary>
		/// This is the shared callback for connect and disconnect; success is ignored and the page
		/// is rebuilt from the current state either way.
		/// </summary>
		private void OnConnectActionFinished(bool success)
		{
			SettingsScreen.SetInputEnabled(true);
			RebuildGUI();
		}

		private void OnLinkDeviceButtonClicked()
		{
			SettingsScreenPageBase.OpenPage<SettingsScreenPageLinkDeviceSelectDataSource>();
		}

		#endregion


		#region Callback methods

		private void OnConnectionStateChanged()
		{
			RebuildGUI();
		}

		#endregion
	}
}
