/*
 * A singleton modal message box that shows one message at a time with an icon, text, a confirm
 * button and an optional cancel button, and queues any message requested while another is shown.
 * The static ShowMessage and Ask methods build a MessageData and hand it to the _Instance set in
 * Awake, so they need that instance to exist first. SetupNewMessage makes a message current, fills
 * the UI and opens the screen; a button press runs the matching callback, clears the current
 * message and closes the screen, and OnClosed then pulls the next queued message. Throughout, a
 * current message is expected to exist exactly when the screen is not closed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Our.UI
{
public class MessageBoxScreen : BaseUnityUIScreen
{
	public enum MessageIconType
	{
		Info = 0,
		Warning = 1
	}

	public delegate void OnButtonPressedDelegate ();


	public class MessageData
	{
		public string _Message = string.Empty;
		public MessageIconType _MessageIconType;

		// Cancel button appearance
		public bool _CanCancel;
		
		// Confirm button callback.
		public OnButtonPressedDelegate _OnConfirmed;
		
		// Cancel button callback. May be null.
		public OnButtonPressedDelegate _OnCancelled;
	}


	private const string TAG = "MessageBoxScreen: ";
	private static MessageBoxScreen		_Instance;

	/// <summary>
	/// Each component ID names a child registered with NewRequiredComponentsWithID;
	/// UpdateComponentsWithID resolves it into the private field below.
	/// </summary>
	[SerializeField]				[RequiredComponentID(typeof(Button), true)] protected string	_ConfirmButtonComponentID = "confirm_button";
	private Button						_ConfirmButton;
	[SerializeField]				[RequiredComponentID(typeof(Button), true)] protected string	_CancelButtonComponentID = "cancel_button";
	private Button						_CancelButton;

	[SerializeField]				[RequiredComponentID(typeof(Text), true)] protected string		_MessageTextComponentID = "message_text";
	private Text						_MessageText;
	[SerializeField]				[RequiredComponentID(typeof(Image), true)] protected string		_MessageIconImageComponentID = "message_icon_image";
	private Image						_MessageIconImage;

	/// <summary>
	/// Indexed by the int value of MessageIconType, so Info uses entry 0 and Warning uses entry 1.
	/// </summary>
	[SerializeField][EnumBasedArray(typeof(MessageIconType))]	private SpriteArrayWrapper		_MessageIcons = new SpriteArrayWrapper();

	/// <summary>
	/// Despite the name this is first-in-first-out: messages are appended and CheckNextMessage
	/// takes index 0.
	/// </summary>
	private readonly List<MessageData>	_MessageStack = new List<MessageData>();
	private NewRequiredComponentsWithID	_NewComponentsWithID;
	private MessageData					_CurrentMessage;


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


	private void UpdateComponentsWithID ()
	{
		_ConfirmButton = NewComponentsWithID.GetRegisteredComponent<Button>(_ConfirmButtonComponentID);
		_CancelButton = NewComponentsWithID.GetRegisteredComponent<Button>(_CancelButtonComponentID);

		_MessageText = NewComponentsWithID.GetRegisteredComponent<Text>(_MessageTextComponentID);
		_MessageIconImage = NewComponentsWithID.GetRegisteredComponent<Image>(_MessageIconImageComponentID);
	}

	
	public static void ShowMessage (string message, MessageIconType iconType)
	{
		ShowMessage(message, iconType, null);
	}


	/// <summary>
	/// Plain messages hide the cancel button; onConfirm may be null, in which case confirming only
	/// closes the box.
	/// </summary>
	public static void ShowMessage (string message, MessageIconType iconType, OnButtonPressedDelegate onConfirm)
	{
		MessageData messageData = new MessageData();
		messageData._MessageIconType = iconType;
		messageData._Message = message;
		messageData._CanCancel = false;
		messageData._OnConfirmed = onConfirm;
		messageData._OnCancelled = null;

		ShowMessage(messageData);
	}

	
	public static void Ask (string question, MessageIconType iconType, OnButtonPressedDelegate onYes, OnButtonPressedDelegate onNo = null)
	{
		MessageData messageData = new MessageData();
		messageData._MessageIconType = iconType;
		messageData._Message = question;
		messageData._CanCancel = true;
		messageData._OnConfirmed = onYes;
		messageData._OnCancelled = onNo;

		ShowMessage(messageData);
	}


	public static void ShowMessage (MessageData messageData)
	{
		if(messageData == null)
		{
			Debug.LogError(TAG + "Cannot display empty message!");
			return;
		}

		// Compares "has a current message" with "screen not closed"; if they disagree, the screen
		// is forced open or closed to match the message state before continuing.
		bool messageDataIsNotNull = _Instance._CurrentMessage != null;
		bool messageBoxIsOpened = _Instance.CurrentScreenState != ScreenState.Closed;
		if(messageDataIsNotNull != messageBoxIsOpened)
		{
			Debug.LogError(TAG + StringExtensions.Format_("Inconsistency error! Message data is currently {0} while message box is {1}!", 
														 (messageDataIsNotNull ? "present" : "empty"),
														 (messageBoxIsOpened ? "opened" : "closed")));
			if(messageDataIsNotNull)
			{
				_Instance.OpenScreen();
			}
			else
			{
				_Instance.CloseScreen();
			}
		}
		
		// While a message is displayed the new one waits in the queue until OnClosed calls
		// CheckNextMessage.
		if(messageDataIsNotNull)
		{
			_Instance._MessageStack.Add(messageData);
			return;
		}

		_Instance.SetupNewMessage(messageData);
	}


	public static MessageBoxScreen Get ()
	{
		return _Instance;
	}

	
	protected override void OnClosed ()
	{
		base.OnClosed();

		CheckNextMessage();
	}


	/// <summary>
	/// A second instance logs an error and returns before base.Awake and button wiring, so it never
	/// reacts to clicks.
	/// </summary>
	protected void Awake ()
	{
		if(_Instance == null)
		{
			_Instance = this;
		}
		else
		{
			Debug.LogError(TAG + "Instance already exists!");
			return;
		}

		// Must run before the listeners are added because the button fields are filled by this
		// lookup.
		UpdateComponentsWithID();

		base.Awake();
		
		if(_ConfirmButton != null)
		{
			_ConfirmButton.onClick.AddListener(OnConfirm);
		}
		
		if(_CancelButton != null)
		{
			_CancelButton.onClick.AddListener(OnCancel);			
		}
	}

		
	private void OnConfirm ()
	{
		// Clicks are ignored unless the screen is fully Opened, for example while it is still
		// opening or already closing.
		if(CurrentScreenState != ScreenState.Opened)
		{
			return;
		}
		
		if(_CurrentMessage != null)
		{
			if(_CurrentMessage._OnConfirmed != null)
			{
				// The callback runs while _CurrentMessage is still set, so a ShowMessage call made
				// from inside it is queued and shown after this box closes.
				_CurrentMessage._OnConfirmed();
			}
		}
		else
		{
			Debug.LogError(TAG + "Confirm button was pressed while no message is displayed!");
		}

		_CurrentMessage = null;

		// Normally the screen closes here and OnClosed shows the next message; the else branch
		// advances the queue directly when the screen is not opening or open.
		if(IsOpenedOrOpening)
		{
			CloseScreen();
		}
		else
		{
			Debug.LogError(TAG + "Confirm button was pressed while message screen is not opened!");
			CheckNextMessage();
		}
	}
	

	/// <summary>
	/// Mirrors OnConfirm, but runs the optional cancel callback.
	/// </summary>
	private void OnCancel ()
	{
		if(CurrentScreenState != ScreenState.Opened)
		{
			return;
		}
		
		if(_CurrentMessage != null)
		{
			if(_CurrentMessage._OnCancelled != null)
			{
				_CurrentMessage._OnCancelled();
			}
		}
		else
		{
			Debug.LogError(TAG + "Cancel button was pressed while no message is displayed!");
		}

		_CurrentMessage = null;

		if(IsOpenedOrOpening)
		{
			CloseScreen();
		}
		else
		{
			Debug.LogError(TAG + "Cancel button was pressed while message screen is not opened!");
			CheckNextMessage();
		}
	}

	
	private void CheckNextMessage ()
	{
		if(CurrentScreenState != ScreenState.Closed)
		{
			Debug.LogError(TAG + "Checking next messsge while previous message is displayed!");
		}

		// Clears a leftover current message so SetupNewMessage below does not treat the next
		// message as a conflict.
		if(_Instance._CurrentMessage != null)
		{
			Debug.LogError(TAG + "Consistency error: message box is disabled while message is being displayed!");
			_Instance._CurrentMessage = null;
		}

		if(_MessageStack.Count > 0)
		{
			MessageData messageData = _MessageStack[0];
			_MessageStack.RemoveAt(0);
			SetupNewMessage(messageData);
		}
	}


	/// <summary>
	/// Shows a message immediately if none is current; if one is, the new message is queued instead
	/// and the screen is reopened if it had closed.
	/// </summary>
	private void SetupNewMessage (MessageData messageData)
	{
		if(_CurrentMessage != null)
		{
			Debug.LogError(TAG + "Consistency error: trying to show message data while another are already displayed!");
			_MessageStack.Add(messageData);

			if(IsOpenedOrOpening == false)
			{
				Debug.LogError(TAG + "... but screen is not opened!");
				OpenScreen();
			}

			return;
		}
		
		_CurrentMessage = messageData;

		// Setup information.
		_MessageIconImage.sprite = _MessageIcons[(int)_CurrentMessage._MessageIconType];

		if(_CancelButton != null)
		{
			_CancelButton.gameObject.SetActive(_CurrentMessage._CanCancel);
		}

		if(_MessageText != null)
		{
			// A null or empty message leaves the text blank.
			_MessageText.text = StringExtensions.IsEmptyOrNull(messageData._Message) ? string.Empty : messageData._Message;
		}

		OpenScreen();
	}
}

} // namespace Our.UI
