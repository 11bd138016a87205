/*
 * Settings page that asks, during device linking, whether this is a new or an old device. Awake
 * resolves the two buttons from their serialized IDs and wires their clicks. The new-device button
 * opens the link-code entry page, and the old-device button opens the device-type page. Back
 * returns to the account page, and the back button is made visible each time the page opens.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
  public class SettingsScreenPageLinkDeviceSelectDataSource: SettingsScreenPageBase
  {
    private const string TAG = "SettingsScreenPageLinkDeviceSelectDataSource: ";
    [SerializeField]
    [RequiredComponentID(typeof(Button))]
    private string _NewDeviceButtonComponentID = "new_device_button";
    [SerializeField]
    [RequiredComponentID(typeof(Button))]
    private string _OldDeviceButtonComponentID = "old_device_button";
    private Button _NewDeviceButton;
    private Button _OldDeviceButton;

    
    private void UpdateComponentsWithID()
    {
      _NewDeviceButton = NewComponentsWithID.GetRegisteredComponent<Button>(_NewDeviceButtonComponentID);
      _OldDeviceButton = NewComponentsWithID.GetRegisteredComponent<Button>(_OldDeviceButtonComponentID);
    }


    protected void Awake()
    {
      // Buttons are resolved before base.Awake runs, so both fields are already filled when the
      // base class initializes and before the listeners below are attached.
      UpdateComponentsWithID();
      base.Awake();

      _NewDeviceButton.onClick.AddListener(OnNewDeviceButtonClicked);
      _OldDeviceButton.onClick.AddListener(OnOldDeviceButtonClicked);
    }


    public override void OnBackButtonClicked()
    {
      base.OnBackButtonClicked();
      SettingsScreenPageBase.OpenPage<SettingsScreenPageAccount>();
    }


    protected override void OnPageOpened()
    {
      base.OnPageOpened();
      SetBackButtonVisible(true);
    }


    private void OnNewDeviceButtonClicked()
    {
      SettingsScreenPageBase.OpenPage<SettingsScreenPageEnterLinkCode>();
    }


    private void OnOldDeviceButtonClicked()
    {
      SettingsScreenPageBase.OpenPage<SettingsScreenPageLinkDeviceSelectType>();
    }
  }
}
