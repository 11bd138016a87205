/*
 * Singleton message box that shows one MessageConfig at a time: header, text, an optional icon, an
 * optional purchase button, currency amounts and an animator flag for the message type.
 * DisplayMessage stores the config as pending and opens it at once only if the screen is fully
 * closed; otherwise OnClosed opens it. Each close path clears _CurrentMessage before closing and
 * before calling its callback. Because of that, the nested closing callbacks find nothing to
 * report and each message fires at most one of its two delegates. A close started elsewhere,
 * through OnBeginClosing or OnClosed, is reported as a close.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Our.UI
{
	[RequireComponent(typeof(CurrencyValuesGUI))]
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class GamePurchaseMessageBoxScreen : BaseUnityUIScreen, IRestrictiveScreen
	{
		private const string				TAG = "GamePurchaseMessageBoxScreen: ";

		private Animator					_Animator;
		private Text						_HeaderLabel;
		private Text						_MessageLabel;
		private Image						_ItemIcon;
		private Button						_PurchaseButton;
		private Text						_PurchaseButtonLabel;
		/// <summary>
		/// Several buttons may share the close ID; each one gets the same handler.
		/// </summary>
		private List<Button>				_CloseButtons;

		private NewRequiredComponentsWithID	_NewComponentsWithID;

		private static GamePurchaseMessageBoxScreen	_Instance;

		private CurrencyValuesGUI			_CurrencyGUI;

		/// <summary>
		/// The message on screen; every close path sets it back to null.
		/// </summary>
		private MessageConfig				_CurrentMessage;
		/// <summary>
		/// At most one pending message; DisplayMessage refuses a second one.
		/// </summary>
		private MessageConfig				_NextMessage;

		[RequiredComponentID(typeof(Animator), true)]
		[SerializeField] private string		_AnimatorComponentID			= "animator";
		[RequiredComponentID(typeof(Text), true)]
		[SerializeField] private string		_HeaderLabelComponentID			= "header_label";
		[RequiredComponentID(typeof(Text), true)]
		[SerializeField] private string		_MessageLabelComponentID		= "message_label";
		[RequiredComponentID(typeof(Image), true)]
		[SerializeField] private string		_ItemIconComponentID			= "item_icon";
		[RequiredComponentID(typeof(Button), true)]
		[SerializeField] private string		_PurchaseButtonComponentID		= "purchase_button";
		[RequiredComponentID(typeof(Text), true)]
		[SerializeField] private string		_PurchaseButtonLabelComponentID = "purchase_button_label";
		[RequiredComponentID(typeof(Button), true)]
		[SerializeField] private string		_CloseButtonComponentID			= "close_button";

		[SerializeField] private AnimatorController _AnimatorController	= new AnimatorController();

		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if (_NewComponentsWithID == null)
				{
					_NewComponentsWithID = this.gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		protected void UpdateComponentsWithID()
		{
			_Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
			_HeaderLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HeaderLabelComponentID);
			_MessageLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_MessageLabelComponentID);
			_ItemIcon = NewComponentsWithID.GetRegisteredComponent<Image>(_ItemIconComponentID);
			_PurchaseButton = NewComponentsWithID.GetRegisteredComponent<Button>(_PurchaseButtonComponentID);
			_PurchaseButtonLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_PurchaseButtonLabelComponentID);

			_CloseButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_CloseButtonComponentID);
		}

		public static GamePurchaseMessageBoxScreen Get()
		{
			return _Instance;
		}


		public void DisplayMessage(MessageConfig messageConfig)
		{
			// This check comes before the null check, so a null config passed while a message is
			// open still logs the error.
			if (this.IsOpenedOrOpening == true || _NextMessage != null)
			{
				Debug.LogError(TAG + "Cannot open game message; one is already opened!");
				return;
			}
			if (messageConfig == null)
			{
				return;
			}

			_NextMessage = messageConfig;

			// If the screen is still closing, the pending message waits for OnClosed.
			if (this.CurrentScreenState == ScreenState.Closed)
			{
				this.OpenNextMessage();
			}
		}

		protected override void OnBeginClosing()
		{
			base.OnBeginClosing();

			// When a button started the close, _CurrentMessage is already null and this does
			// nothing, so no callback fires twice.
			this.CloseAndSendCloseDelegate();
		}

		protected override void OnClosed()
		{
			base.OnClosed();

			this.CloseAndSendCloseDelegate();

			// A message queued during closing, including one queued from a close callback, opens
			// here.
			if (_NextMessage != null)
			{
				this.OpenNextMessage();
			}
		}

		protected override void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + this.gameObject.name);
				// A duplicate returns before resolving components or wiring buttons, so it stays
				// inert.
				return;
			}

			// Components must be resolved first, because the animator controller and the button
			// listeners below use them.
			UpdateComponentsWithID();

			_CurrencyGUI = this.gameObject.GetOrAddComponent<CurrencyValuesGUI>();

			base.Awake();

			_AnimatorController.Initialize(_Animator);

			_PurchaseButton.onClick.AddListener(this.OnPurchaseButtonClicked);
			_CloseButtons.ForEach(delegate(Button b) { b.onClick.AddListener(this.OnCloseButtonClicked); });
		}


		private void		RebuildGUI()
		{
			// Each flag compares the same type value, so exactly one of the five is true for any
			// listed type; all five are set before FinishUpdate.
			_AnimatorController._IsMissingSoftCurrency.SetValue(_CurrentMessage._Type == MessageType.MissingSoftCurrency);
			_AnimatorController._IsPurchaseForHardCurrency.SetValue(_CurrentMessage._Type == MessageType.PurchaseForHardCurrency);
			_AnimatorController._IsShopOffer.SetValue(_CurrentMessage._Type == MessageType.OfferShop);
			_AnimatorController._IsGeneralMessage.SetValue(_CurrentMessage._Type == MessageType.GeneralMessage);
			_AnimatorController._IsGeneralMessageWithCurrency.SetValue(_CurrentMessage._Type == MessageType.GeneralMessageWithCurrency);
			_AnimatorController.FinishUpdate();

			_CurrencyGUI.SetData(_CurrentMessage._MissingCurrency);

			_HeaderLabel.text = _CurrentMessage._Header;
			_MessageLabel.text = _CurrentMessage._Message;
			if (_CurrentMessage._Icon != null)
			{
				_ItemIcon.enabled = true;
				_ItemIcon.sprite = _CurrentMessage._Icon;
			}
			else
			{
				_ItemIcon.enabled = false;
			}
			// Only a null label hides the button; an empty string still shows it with blank text.
			var isPurchaseButtonVisible = _CurrentMessage._PurchaseButtonLabel != null;
			_PurchaseButton.gameObject.SetActive(isPurchaseButtonVisible);
			if (isPurchaseButtonVisible == true)
			{
				_PurchaseButtonLabel.text = _CurrentMessage._PurchaseButtonLabel;
			}
		}


		private void		OpenNextMessage()
		{
			// _CurrentMessage has to be assigned before OpenScreen and RebuildGUI, because
			// RebuildGUI reads every field from it.
			_CurrentMessage = _NextMessage;
			_NextMessage = null;

			this.OpenScreen();
			this.RebuildGUI();				
		}


		private void		OnPurchaseButtonClicked()
		{
			this.CloseAndSendPurchaseDelegate();
		}

		private void		OnCloseButtonClicked()
		{
			this.CloseAndSendCloseDelegate();
		}


		private void		CloseAndSendCloseDelegate()
		{
			if (_CurrentMessage != null)
			{
				// The delegate is captured and the message cleared first, so the OnBeginClosing
				// call that CloseScreen may trigger finds nothing and returns.
				OnClosedDelegate closedDelegate = _CurrentMessage._OnClosedDelegate;
				_CurrentMessage = null;

				if (IsOpenedOrOpening == true)
				{
					this.CloseScreen();
				}

				if (closedDelegate != null)
				{
					// Runs after the close request, so the callback can queue another message,
					// which OnClosed then opens.
					closedDelegate();
				}
			}
		}

		private void		CloseAndSendPurchaseDelegate()
		{
			if (_CurrentMessage != null)
			{
				OnPurchaseButtonClickedDelegate purchaseButtonDelegate = _CurrentMessage._OnPurchaseButtonClicked;
				_CurrentMessage = null;

				if (IsOpenedOrOpening == true)
				{
					this.CloseScreen();
				}

				if (purchaseButtonDelegate != null)
				{
					purchaseButtonDelegate();
				}
			}
		}


		/// <summary>
		/// Each value drives one animator bool in RebuildGUI.
		/// </summary>
		public		enum		MessageType
		{
			MissingSoftCurrency,
			PurchaseForHardCurrency,
			OfferShop,
			GeneralMessage,
			GeneralMessageWithCurrency,
		}

		public		delegate	void	OnClosedDelegate();
		public		delegate	void	OnPurchaseButtonClickedDelegate();


		/// <summary>
		/// A null _Icon hides the icon, a null _PurchaseButtonLabel hides the purchase button, and
		/// either delegate may be null.
		/// </summary>
		public		class		MessageConfig
		{
			public string							_Header;
			public string							_Message;
			public Sprite							_Icon;
			public string							_PurchaseButtonLabel;
			public MessageType						_Type;
			public CurrencyValues					_MissingCurrency;
			public OnPurchaseButtonClickedDelegate	_OnPurchaseButtonClicked;
			public OnClosedDelegate					_OnClosedDelegate;
		}


		[Serializable]
		private class	AnimatorController	: GUIAnimatorControllerBase
		{
			public GUIAnimatorBoolProperty	_IsMissingSoftCurrency			= new GUIAnimatorBoolProperty("is_missing_soft_currency");
			public GUIAnimatorBoolProperty	_IsPurchaseForHardCurrency		= new GUIAnimatorBoolProperty("is_purchase_for_hard_currency");
			public GUIAnimatorBoolProperty	_IsShopOffer					= new GUIAnimatorBoolProperty("is_shop_offer");
			public GUIAnimatorBoolProperty	_IsGeneralMessage				= new GUIAnimatorBoolProperty("is_general_message");
			public GUIAnimatorBoolProperty	_IsGeneralMessageWithCurrency	= new GUIAnimatorBoolProperty("is_general_message_with_currency");

			protected override void	RegisterProperties()
			{
				this.AddProperty(_IsMissingSoftCurrency);
				this.AddProperty(_IsPurchaseForHardCurrency);
				this.AddProperty(_IsShopOffer);
				this.AddProperty(_IsGeneralMessage);
				this.AddProperty(_IsGeneralMessageWithCurrency);
			}
		}
	}
}
