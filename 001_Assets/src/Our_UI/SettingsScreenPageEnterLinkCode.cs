using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Lets the user type a code from another device. OK is enabled only when the code matches the
	/// pattern.
	/// </summary>
	public class SettingsScreenPageEnterLinkCode : SettingsScreenPageBase
	{
		const string TAG = "SettingsScreenPageEnterLinkCode: ";

		/// <summary>
		/// Input field animator status value which corresponds to link code neutral (starting) state.
		/// </summary>
		private int _NeutralStatus = 0;
		/// <summary>
		/// Input field animator status value which corresponds to link code success state.
		/// </summary>
		private int _GoodStatus = 1;
		/// <summary>
		/// User input field for link code. Unique Component ID is assigned by <see cref="NewComponentsWithID"/>.
		/// </summary>
		[RequiredComponentID(typeof(InputField), true)]
		[SerializeField]private string _CodeInputFieldComponentID = "code_input_field";
		/// <summary>
		/// Assigned <see cref="SettingsScreenPageEnterLinkCode._CodeInputFieldComponentID"/> component.
		/// </summary>
		private InputField _CodeInputField;
		/// <summary>
		/// Animator component which is used to control appeareance of UI input field state. Unique Component ID is assigned by <see cref="NewComponentsWithID"/>. 
		/// </summary>
		[RequiredComponentID(typeof(Animator), true)]
		[SerializeField]private string _CodeInputFieldAnimatorComponentID = "code_input_field_animator";
		/// <summary>
		/// Assigned <see cref="SettingsScreenPageEnterLinkCode._CodeInputFieldAnimatorComponentID"/> component.
		/// </summary>
		private Animator _CodeInputFieldAnimator;
		/// <summary>
		/// Controls valid/invalid link code indication in UI input field.
		/// </summary>
		[SerializeField]private InputFieldAnimatorController _InputFieldAnimatorController = new InputFieldAnimatorController();
		/// <summary>
		/// Message string which is shown when link code is successfully entered.
		/// </summary>
		[SerializeField] private LocalisedString _SuccessMessageString = new LocalisedString("DEVICE_LINK_SUCCESS");
		/// <summary>
		/// Message which is shown when linking fails.
		/// </summary>
		[SerializeField] private LocalisedString _FailMessageString = new LocalisedString("DEVICE_LINK_BAD_CODE");
		/// <summary>
		/// Instructions which are shown when link failes due bad code entered.
		/// </summary>
		[SerializeField] private LocalisedString _FailMessageInstructionsString = new LocalisedString("DEVICE_LINK_BAD_CODE_INSTRUCTIONS");
		/// <summary>
		/// Regex pattern which is used to validate link code and enable UI okay button.
		/// </summary>
		[SerializeField]private string _ValidCodeRegexPattern = "^([a-zA-Z0-9]{4}\\ ){2}[a-zA-Z0-9]{4}$";
		/// <summary>
		/// Assigned <see cref="SettingsScreenPageEnterLinkCode._ValidCodeRegexPattern"/> regex.
		/// </summary>
		private Regex _ValidCodeRegex;

		private void UpdateComponentsWithID()
		{
			_CodeInputField = NewComponentsWithID.GetRegisteredComponent<InputField>(_CodeInputFieldComponentID);
			_CodeInputFieldAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_CodeInputFieldAnimatorComponentID);
		}

		protected void Awake()
		{
			UpdateComponentsWithID();

			base.Awake();

			// Registered once in Awake, so each text change updates the status and the OK button.
			_CodeInputField.onValueChanged.AddListener(OnInputFieldValueChanged);

			_InputFieldAnimatorController.Initialize(_CodeInputFieldAnimator);
			// The regex is built once, so changing the pattern after Awake has no effect.
			_ValidCodeRegex = new Regex(_ValidCodeRegexPattern);
		}

		protected override void OnPageOpened()
		{
			base.OnPageOpened();

			SetOkayButtonVisible(true);
			SetBackButtonVisible(true);
			// The field is cleared on every open, and the status is refreshed explicitly so OK
			// starts disabled.
			_CodeInputField.text = string.Empty;
			UpdateStatus();
		}

		public override void OnOkayButtonClicked()
		{
			base.OnOkayButtonClicked();

			// Input stays disabled until OnLinkingWithCodeFinished re-enables it.
			SettingsScreen.SetInputEnabled(false);
			SettingsDebugAccount.Get().LinkToDeviceWithCode(_CodeInputField.text, OnLinkingWithCodeFinished);
		}

		public override void OnBackButtonClicked()
		{
			base.OnBackButtonClicked();

			OpenPage<SettingsScreenPageLinkDeviceSelectDataSource>();
		}

		protected void UpdateStatus()
		{
			bool validData = _ValidCodeRegex.IsMatch(_CodeInputField.text);

			// Only the good and neutral states are used. An invalid partial code shows as neutral.
			_InputFieldAnimatorController._Status.SetValue(validData ? _GoodStatus : _NeutralStatus);
			SetOkayButtonEnabled(validData);
		}

		private void OnInputFieldValueChanged(string value)
		{
			UpdateStatus();
		}

		private void OnLinkingWithCodeFinished(AccountLinkCodeResult result)
		{
			SettingsScreen.SetInputEnabled(true);

			if(result == AccountLinkCodeResult.Success)
			{
				SettingsScreenPageMessage.ShowMessage<SettingsScreenPageAccount>(Title, _SuccessMessageString);
			}
			else
			{
				string warning = _FailMessageString;
				// The instructions are formatted with the code lifetime in minutes.
				string instructions = _FailMessageInstructionsString.Format(SettingsDebugAccount.Get().LinkCodeExpireTimeSecs / 60);

				SettingsScreenPageMessage.ShowWarning<SettingsScreenPageAccount>(Title, warning, instructions, string.Empty);
			}
		}

		/// <summary>
		/// Controls appearance of UI input field state.
		/// </summary>
		private class InputFieldAnimatorController : GUIAnimatorControllerBase
		{
			/// <summary>
			/// "status" must match the integer parameter name in the field's animator.
			/// </summary>
			public GUIAnimatorIntProperty _Status = new GUIAnimatorIntProperty("status");

			protected override void RegisterProperties()
			{
				AddProperty(_Status);
			}
		}
	}
}
