using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Shows a code for another device to enter, counts down its expiry and reports the linking
	/// result.
	/// </summary>
	public class SettingsScreenPageDisplayLinkCode : SettingsScreenPageBase
	{
		const string TAG = "SettingsScreenPageDisplayLinkCode: ";
		/// <summary>
		/// Player friendly display of code which is used to link devices. Unique Component ID is assigned by <see cref="NewComponentsWithID"/>.
		/// </summary>
		[RequiredComponentID(typeof(Text), true)]
		[SerializeField] private string _CodeTextComponentID = "code_text";
		/// <summary>
		/// Assigned <see cref="SettingsScreenPageDisplayLinkCode._CodeTextComponentID"/> component.
		/// </summary>
		private Text _CodeText;
		/// <summary>
		/// Displays remaining time until <see cref="_LinkCodeInfo"/> expires. Unique Component ID is assigned by <see cref="NewComponentsWithID"/>.
		/// </summary>
		[RequiredComponentID(typeof(Text), true)]
		[SerializeField] private string _ExpireTimerTextComponentID = "expire_timer_text";
		/// <summary>
		/// Assigned <see cref="SettingsScreenPageDisplayLinkCode._ExpireTimerTextComponentID"/> component.
		/// </summary>
		private Text _ExpireTimerText;
		/// <summary>
		/// Message which is shown after successfull device link operation.
		/// </summary>
		[SerializeField] private LocalisedString _SuccessMessageString = new LocalisedString("DEVICE_LINK_SUCCESS");
		/// <summary>
		/// Message which is shown when link code expiration result is reported.
		/// </summary>
		[SerializeField] private LocalisedString _ExpiredErrorString = new LocalisedString("DEVICE_LINK_FAILED_EXPIRED");
		/// <summary>
		/// Message which is shown when linking is already done (other device has followed the instructions and device has been linked). 
		/// </summary>
		[SerializeField] private LocalisedString _AleardyLinkedErrorString = new LocalisedString("DEVICE_LINK_ALREADY_LINKED");
		/// <summary>
		/// Message which is shown by default when error occurs during linking.
		/// </summary>
		[SerializeField] private LocalisedString _GeneralErrorString = new LocalisedString("DEVICE_LINK_FAILED_GENERAL");
		/// <summary>
		/// Instructions which are suplimentary added to message after error.
		/// </summary>
		[SerializeField] private LocalisedString _WarningHelpString = new LocalisedString("DEVICE_LINK_GET_NEW_CODE_REENTER");
		/// <summary>
		/// Serializes time formatter which is used to display remaining time until link code expiration in user friedly format.
		/// </summary>
		[SerializeField] private TimeFormatter _ExpireTimeFormatter = new TimeFormatter();

		/// <summary>
		/// Contain informaion which is client specific and which can be visible to user and can change every time some other device
		/// receives this code and uses it to proceed with linking. This code has limited life span.
		/// </summary>
		private IAccountLinkCodeOperation _LinkCodeInfo;

		private void UpdateComponentsWithID()
		{
			_CodeText = NewComponentsWithID.GetRegisteredComponent<Text>(_CodeTextComponentID);
			_ExpireTimerText = NewComponentsWithID.GetRegisteredComponent<Text>(_ExpireTimerTextComponentID);
		}

		/// <summary>
		/// Starts linking to other device.
		/// </summary>
		public void StartLinkingToDeviceWithCode()
		{
			// Input stays disabled until one of the two callbacks re-enables it.
			SettingsScreen.Get().SetInputEnabled(false);
			// The first callback fires when a code is available. The second fires when linking
			// ends with a result.
			SettingsDebugAccount.Get().ObtainCodeToLinkDevice(OnObtainedLinkCode, OnLinkingWithCodeFinished);
		}

		protected void Awake()
		{
			UpdateComponentsWithID();

			base.Awake();
		}

		protected void Update()
		{
			// Shows 0 when there is no code and clamps negative remaining time. RoundToInt rounds
			// halves to even, so 12.5 gives 12 and 13.5 gives 14.
			float remainingTime = _LinkCodeInfo != null ? Mathf.Max(0.0f, _LinkCodeInfo.RemainingTimeToExpireSecs) : 0.0f;
			_ExpireTimerText.text = _ExpireTimeFormatter.Format(Mathf.RoundToInt(remainingTime));
		}

		public override void OnBackButtonClicked()
		{
			base.OnBackButtonClicked();

			if(_LinkCodeInfo != null)
			{
				// Input stays disabled until the linking result callback re-enables it.
				SettingsScreen.SetInputEnabled(false);
				_LinkCodeInfo.CancelLinking();
			}
		}

		protected override void OnPageOpened()
		{
			base.OnPageOpened();

			SettingsScreen.SetCloseButtonEnabled(false);
			SetBackButtonVisible(true);
			// RebuildGUI reads _LinkCodeInfo.Code, so the code must be set before the page opens.
			RebuildGUI();
		}

		protected override void OnPageClosed()
		{
			base.OnPageClosed();

			SettingsScreen.SetCloseButtonEnabled(true);
			// With no code, Update shows 0 and the back button does not cancel.
			_LinkCodeInfo = null;
		}

		protected void RebuildGUI()
		{
			_CodeText.text = _LinkCodeInfo.Code;
		}

		/// <summary>
		/// Callback called when <see cref="_LinkCodeInfo"/> is obtained.
		/// </summary>
		private void OnObtainedLinkCode(IAccountLinkCodeOperation linkCodeInfo)
		{
			SettingsScreen.Get().SetInputEnabled(true);
			// The code must be stored before the page opens, because opening builds the GUI from
			// it.
			_LinkCodeInfo = linkCodeInfo;

			OpenPage<SettingsScreenPageDisplayLinkCode>();
		}

		/// <summary>
		/// Called when device linking is finished and result is avaliable.
		/// </summary>
		private void OnLinkingWithCodeFinished(AccountLinkCodeResult result)
		{
			SettingsScreen.SetInputEnabled(true);
			_LinkCodeInfo = null;

			if(result == AccountLinkCodeResult.Success)
			{
				string messagelText = _SuccessMessageString;
				SettingsScreenPageMessage.ShowMessage<SettingsScreenPageAccount>(Title, messagelText);
			}
			else if(result == AccountLinkCodeResult.Cancelled)
			{
				// don't show any indication of cancelled status, just go back to "link device" select screen
				OpenPage<SettingsScreenPageLinkDeviceSelectType>();
			}
			else
			{
				string errorText, instructions;
				switch(result)
				{
				case AccountLinkCodeResult.Expired:
					// Expiry seconds are converted to minutes for the message. For example, 600
					// seconds gives 10.
					errorText = _ExpiredErrorString.Format(SettingsDebugAccount.Get().LinkCodeExpireTimeSecs / 60);
					instructions = _WarningHelpString;
					break;
				case AccountLinkCodeResult.AleardyLinked:
					errorText = _AleardyLinkedErrorString;
					// No retry instructions are shown for an already linked account.
					instructions = string.Empty;
					break;
				default:
					errorText = _GeneralErrorString;
					instructions = _WarningHelpString;
					break;
				}

				SettingsScreenPageMessage.ShowWarning<SettingsScreenPageAccount>(Title, string.Empty, errorText, instructions);
			}
		}
	}
}
