/*
 * Top-level settings page with four buttons. Awake resolves each button from its serialized
 * component ID and attaches a click handler. Two handlers open external web pages through
 * Application.OpenURL, using URLs set in the inspector. The other two switch the settings screen
 * to the account or credits page via OpenPage. No state is kept beyond the resolved buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
  public class SettingsScreenPageMain: SettingsScreenPageBase
  {
    private const string TAG = "SettingsScreenPageMain: ";
    [SerializeField]
    [RequiredComponentID(typeof(Button))]
    private string _TermOfUseButtonComponentID = "term_of_use_button";
    /// <summary>
    /// Assigned in the inspector and passed unchanged to Application.OpenURL when the terms button
    /// is clicked; _HelpUrl below is used the same way for the help button.
    /// </summary>
    [SerializeField]
    private string _TermOfUseUrl = string.Empty;
    [SerializeField]
    [RequiredComponentID(typeof(Button))]
    private string _AccountsButtonComponentID = "accounts_button";
    [SerializeField]
    [RequiredComponentID(typeof(Button))]
    private string _CreditsButtonComponentID = "credits_button";
    [SerializeField]
    [RequiredComponentID(typeof(Button))]
    private string _HelpButtonComponentID = "help_button";
    [SerializeField]
    private string _HelpUrl = string.Empty;
    private Button _TermOfUseButton;
    private Button _AccountsButton;
    private Button _CreditsButton;
    private Button _HelpButton;


    private void UpdateComponentsWithID()
    {
      _TermOfUseButton = NewComponentsWithID.GetRegisteredComponent<Button>(_TermOfUseButtonComponentID);
      _AccountsButton = NewComponentsWithID.GetRegisteredComponent<Button>(_AccountsButtonComponentID);
      _CreditsButton = NewComponentsWithID.GetRegisteredComponent<Button>(_CreditsButtonComponentID);
      _HelpButton = NewComponentsWithID.GetRegisteredComponent<Button>(_HelpButtonComponentID);
    }


    protected void Awake()
    {
      UpdateComponentsWithID();
      // Buttons are looked up before base.Awake, the same order the other settings pages here use.
      base.Awake();

      _TermOfUseButton.onClick.AddListener(OnTermOfUseButtonClicked);
      _AccountsButton.onClick.AddListener(OnAccountsButtonClicked);
      _CreditsButton.onClick.AddListener(OnCreditsButtonClicked);
      _HelpButton.onClick.AddListener(OnHelpButtonClicked);
    }


    private void OnTermOfUseButtonClicked()
    {
      Application.OpenURL(_TermOfUseUrl);
    }


    private void OnAccountsButtonClicked()
    {
      // OpenPage is called as a static on the base page class, so this page keeps no reference to
      // the settings screen.
      SettingsScreenPageBase.OpenPage<SettingsScreenPageAccount>();
    }


    private void OnCreditsButtonClicked()
    {
      SettingsScreenPageBase.OpenPage<SettingsScreenPageCredits>();
    }


    private void OnHelpButtonClicked()
    {
      Application.OpenURL(_HelpUrl);
    }
  }
}
