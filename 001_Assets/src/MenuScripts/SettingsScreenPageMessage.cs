/*
 * Reusable settings page that shows a message described by a Message object: optional title,
 * secondary header, upper message, warning and lower message, plus what the okay and back buttons
 * do. The static ShowMessage and ShowWarning helpers fill a Message, pass it to the page from
 * GetPage through SetMessage, and then open that page. RebuildGUI hides each text block whose
 * string is empty or null, and shows a button only when its delegate is set. Closing the page
 * drops the Message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
  public class SettingsScreenPageMessage: SettingsScreenPageBase
  {
    private const string TAG = "SettingsScreenPageMessage: ";
    [SerializeField]
    [RequiredComponentID(typeof(Text))]
    private string _SecondaryHeaderTextComponentID = "secondary_header_text";
    [SerializeField]
    [RequiredComponentID(typeof(Text))]
    private string _UpperMessageTextComponentID = "upper_message_text";
    [SerializeField]
    [RequiredComponentID(typeof(Text))]
    private string _WarningTextComponentID = "warning_text";
    [SerializeField]
    [RequiredComponentID(typeof(Text))]
    private string _LowerMessageTextComponentID = "lower_message";
    [SerializeField]
    [RequiredComponentID(typeof(Transform))]
    private string _SecondaryHeaderContainerComponentID = "secondary_header_container";
    [SerializeField]
    [RequiredComponentID(typeof(Transform))]
    private string _UpperMessageContainerComponentID = "upper_message_container";
    [SerializeField]
    [RequiredComponentID(typeof(Transform))]
    private string _WarningContainerComponentID = "warning_container";
    [SerializeField]
    [RequiredComponentID(typeof(Transform))]
    private string _LowerMessageContainerComponentID = "lower_message_container";
    private Text _SecondaryHeaderText;
    private Text _UpperMessageText;
    private Text _WarningText;
    private Text _LowerMessageText;
    private Transform _SecondaryHeaderContainer;
    private Transform _UpperMessageContainer;
    private Transform _WarningContainer;
    private Transform _LowerMessageContainer;
    /// <summary>
    /// Set by SetMessage and cleared in OnPageClosed. Title falls back when it is null, while
    /// RebuildGUI and the button handlers need it to be set.
    /// </summary>
    private Message _Message;


    private void UpdateComponentsWithID()
    {
      _SecondaryHeaderText = NewComponentsWithID.GetRegisteredComponent<Text>(_SecondaryHeaderTextComponentID);
      _UpperMessageText = NewComponentsWithID.GetRegisteredComponent<Text>(_UpperMessageTextComponentID);
      _WarningText = NewComponentsWithID.GetRegisteredComponent<Text>(_WarningTextComponentID);
      _LowerMessageText = NewComponentsWithID.GetRegisteredComponent<Text>(_LowerMessageTextComponentID);
      _SecondaryHeaderContainer = NewComponentsWithID.GetRegisteredComponent<Transform>(_SecondaryHeaderContainerComponentID);
      _UpperMessageContainer = NewComponentsWithID.GetRegisteredComponent<Transform>(_UpperMessageContainerComponentID);
      _WarningContainer = NewComponentsWithID.GetRegisteredComponent<Transform>(_WarningContainerComponentID);
      _LowerMessageContainer = NewComponentsWithID.GetRegisteredComponent<Transform>(_LowerMessageContainerComponentID);
    }


    /// <summary>
    /// Uses the message's title when a message is set and that title is neither empty nor null;
    /// otherwise it uses the base class's default title.
    /// </summary>
    public override string Title
    {
      get
      {
        return _Message != null && !_Message._Title.IsEmptyOrNull() ? _Message._Title : base.Title;
      }
    }


    /// <summary>
    /// SetMessage runs before OpenPage so the message is stored before the page opens; if the page
    /// is already open, SetMessage rebuilds it at once.
    /// </summary>
    public static void ShowMessage(Message message)
    {
      SettingsScreen settingsScreen = Our.UI.SettingsScreen.Get();
      SettingsScreenPageMessage settingsScreenPageMessage = settingsScreen.GetPage<SettingsScreenPageMessage>();
      settingsScreenPageMessage.SetMessage(message);
      settingsScreen.OpenPage<SettingsScreenPageMessage>();
    }


    /// <summary>
    /// Only the title and upper text are set, and okay opens NextPage. There is no back delegate or
    /// back page, so the back button stays hidden.
    /// </summary>
    public static void ShowMessage<NextPage>(string title, string message) where NextPage : SettingsScreenPageBase
    {
      Message messageObject = new Message();
      messageObject._Title = title;
      messageObject._UpperMessage = message;
      messageObject._PageOpenOnOkayButtonClicked = typeof(NextPage);
      ShowMessage(messageObject);
    }


    public static void ShowMessage<NextPage>(string title, string secondaryTitle, string message) where NextPage : SettingsScreenPageBase
    {
      Message messageObject = new Message();
      messageObject._Title = title;
      messageObject._SecondaryHeader = secondaryTitle;
      messageObject._UpperMessage = message;
      messageObject._PageOpenOnOkayButtonClicked = typeof(NextPage);
      ShowMessage(messageObject);
    }


    /// <summary>
    /// The text goes into the warning block. The upper and lower strings stay null, so RebuildGUI
    /// hides their containers.
    /// </summary>
    public static void ShowWarning<NextPage>(string title, string message) where NextPage : SettingsScreenPageBase
    {
      Message messageObject = new Message();
      messageObject._Title = title;
      messageObject._WarningMessage = message;
      messageObject._PageOpenOnOkayButtonClicked = typeof(NextPage);
      ShowMessage(messageObject);
    }


    public static void ShowWarning<NextPage>(string title, string upperMessage, string warningMessage, string lowerMessage) where NextPage : SettingsScreenPageBase
    {
      Message messageObject = new Message();
      messageObject._Title = title;
      messageObject._UpperMessage = upperMessage;
      messageObject._WarningMessage = warningMessage;
      messageObject._LowerMessage = lowerMessage;
      messageObject._PageOpenOnOkayButtonClicked = typeof(NextPage);
      ShowMessage(messageObject);
    }


    /// <summary>
    /// Page types become delegates here through +=. A handler already set on the Message therefore
    /// runs first, and the page switch runs after it. A button with neither a delegate nor a page
    /// type stays hidden in RebuildGUI.
    /// </summary>
    public void SetMessage(Message message)
    {
      _Message = message;

      if(_Message._PageOpenOnBackButtonClicked != null)
      {
        _Message._OnBackButtonClicked += delegate()
        {
          SettingsScreenPageBase.OpenPage(_Message._PageOpenOnBackButtonClicked);
        };
      }

      if(_Message._PageOpenOnOkayButtonClicked != null)
      {
        _Message._OnOkayButtonClicked += delegate()
        {
          SettingsScreenPageBase.OpenPage(_Message._PageOpenOnOkayButtonClicked);
        };
      }

      if(IsOpened)
        RebuildGUI();
    }


    /// <summary>
    /// RebuildGUI shows the okay button only when this delegate is non-null, and this direct call
    /// relies on that.
    /// </summary>
    public override void OnOkayButtonClicked()
    {
      base.OnOkayButtonClicked();
      _Message._OnOkayButtonClicked();
    }


    public override void OnBackButtonClicked()
    {
      base.OnBackButtonClicked();
      _Message._OnBackButtonClicked();
    }


    protected void Awake()
    {
      UpdateComponentsWithID();
      base.Awake();
    }


    protected override void OnPageOpened()
    {
      base.OnPageOpened();
      RebuildGUI();
    }


    /// <summary>
    /// Clearing the message returns Title to base.Title. The next display needs SetMessage to be
    /// called again.
    /// </summary>
    protected override void OnPageClosed()
    {
      base.OnPageClosed();
      _Message = null;
    }


    private void RebuildGUI()
    {
      UpdateTextGUI(_SecondaryHeaderText, _SecondaryHeaderContainer, _Message._SecondaryHeader);
      UpdateTextGUI(_UpperMessageText, _UpperMessageContainer, _Message._UpperMessage);
      UpdateTextGUI(_WarningText, _WarningContainer, _Message._WarningMessage);
      UpdateTextGUI(_LowerMessageText, _LowerMessageContainer, _Message._LowerMessage);
      
      // Visibility follows the delegates, not the page types, because SetMessage has already
      // turned any page types into delegates.
      SetOkayButtonVisible(_Message._OnOkayButtonClicked != null);
      SetOkayButtonEnabled(true);
      SetBackButtonVisible(_Message._OnBackButtonClicked != null);
      SetBackButtonEnabled(true);
    }


    /// <summary>
    /// Empty or null text deactivates the whole container and also clears the label, so text from a
    /// previous message is not kept.
    /// </summary>
    private void UpdateTextGUI(Text text, Transform textContainer, string message)
    {
      if(message.IsEmptyOrNull())
      {
        textContainer.gameObject.SetActive(false);
        text.text = string.Empty;
      }
      else
      {
        textContainer.gameObject.SetActive(true);
        text.text = message;
      }
    }

    /// <summary>
    /// Plain data for one message. The page types are optional shortcuts that SetMessage turns into
    /// the matching button delegates.
    /// </summary>
    public class Message
    {
      public delegate void OnButtonClickedDelegate();
      public string _Title;
      public string _SecondaryHeader;
      public string _UpperMessage;
      public string _WarningMessage;
      public string _LowerMessage;

      public OnButtonClickedDelegate              _OnBackButtonClicked;
      public OnButtonClickedDelegate              _OnOkayButtonClicked;

      public System.Type _PageOpenOnBackButtonClicked;
      public System.Type _PageOpenOnOkayButtonClicked;
    }
  }
}
