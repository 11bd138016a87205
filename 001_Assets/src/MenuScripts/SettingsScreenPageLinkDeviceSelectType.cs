/*
 * Settings page for choosing which kind of device to link to. Awake resolves two buttons and a
 * label from their IDs, wires the clicks and fills the native button's label with a localized
 * string. The native-device choice shows an explanatory message whose okay button leads to the
 * account page. The other-device choice calls StartLinkingToDeviceWithCode on the
 * display-link-code page; nothing here opens that page itself. Back returns to the data-source
 * page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
  public class SettingsScreenPageLinkDeviceSelectType: SettingsScreenPageBase
  {
    private const string TAG = "SettingsScreenPageLinkDeviceSelectType: ";
    [SerializeField]
    [RequiredComponentID(typeof(Button))]
    private string _NativeDeviceButtonComponentID = "native_device_button";
    [SerializeField]
    [RequiredComponentID(typeof(Text))]
    private string _NativeDeviceButtonTextComponentID = "native_device_button_text";
    [SerializeField]
    [RequiredComponentID(typeof(Button))]
    private string _AnotherDeviceButtonComponentID = "another_device_button";
    private Button _NativeDeviceButton;
    private Text _NativeDeviceButtonText;
    private Button _AnotherDeviceButton;


    private void UpdateComponentsWithID()
    {
      _NativeDeviceButton = NewComponentsWithID.GetRegisteredComponent<Button>(_NativeDeviceButtonComponentID);
      _NativeDeviceButtonText = NewComponentsWithID.GetRegisteredComponent<Text>(_NativeDeviceButtonTextComponentID);
      _AnotherDeviceButton = NewComponentsWithID.GetRegisteredComponent<Button>(_AnotherDeviceButtonComponentID);
    }


    protected void Awake()
    {
      UpdateComponentsWithID();
      base.Awake();

      _NativeDeviceButton.onClick.AddListener(OnNativeDeviceButtonClicked);
      _AnotherDeviceButton.onClick.AddListener(OnAnotherDeviceButtonClicked);
      // The label is filled once per object, in Awake, and not again on each page open.
      _NativeDeviceButtonText.text = Localisation.Get().GetString("DEVICE_LINK_ANDROID_DEVICE");
    }


    public override void OnBackButtonClicked()
    {
      base.OnBackButtonClicked();
      SettingsScreenPageBase.OpenPage<SettingsScreenPageLinkDeviceSelectDataSource>();
    }


    protected override void OnPageOpened()
    {
      base.OnPageOpened();
      SetBackButtonVisible(true);
    }


    private void OnNativeDeviceButtonClicked()
    {
      string title = Localisation.Get().GetString("DEVICE_LINK_ANDROID_DEVICE_DESCRIPTION_TITLE");
      string message = Localisation.Get().GetString("DEVICE_LINK_ANDROID_DEVICE_DESCRIPTION");
      // Uses the three-string overload: this page's own Title becomes the message title, the
      // localized title goes into the secondary header and the description into the upper message.
      // Okay then opens the account page.
      SettingsScreenPageMessage.ShowMessage<SettingsScreenPageAccount>(Title, title, message);
    }


    private void OnAnotherDeviceButtonClicked()
    {
      SettingsScreenPageDisplayLinkCode displayLinkCodePage = SettingsScreen.GetPage<SettingsScreenPageDisplayLinkCode>();
      displayLinkCodePage.StartLinkingToDeviceWithCode();
    }
  }
}
