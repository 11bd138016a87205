/*
 * Singleton popup that shows a gratitude reward and lets the player claim it. Awake registers the
 * first instance and resolves the header label and currency display. Start binds the claim button
 * and fills the localized header with the user name. It shows the reward amounts only if game data
 * is already initialized. Claiming calls the ClaimReward delegate, if one is set, and then closes
 * the screen.
 */
using UnityEngine;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class		GrattitudePopupScreen : BaseUnityUIScreen
	{
		private const string	TAG = "GrattitudePopupScreen: ";

		/// <summary>
		/// Set by the first instance to wake; Get returns null before that.
		/// </summary>
		private static GrattitudePopupScreen	_Instance;

		public		delegate	void			ClaimRewardDelegate();

		/// <summary>
		/// Assigned by outside code; if it is left null, claiming only closes the popup.
		/// </summary>
		public ClaimRewardDelegate	ClaimReward;

		[RequiredComponentID(typeof(UnityEngine.UI.Button))]
		[SerializeField] protected string _ClaimButton = "claim_button";
		[RequiredComponentID(typeof(UnityEngine.UI.Text))]
		[SerializeField] protected string _HeaderLabel = "header_label";
		[RequiredComponentID(typeof(CurrencyValuesGUI))]
		[SerializeField] protected string _CurrencyValuesGUI = "currency_values";

		CurrencyValuesGUI						_CurrencyValues;
		UnityEngine.UI.Text						_Header;

		public static GrattitudePopupScreen Get()
		{
			return _Instance;
		}

		NewRequiredComponentsWithID	_NewComponentsWithID;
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

		protected override void	Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				// A duplicate returns before base.Awake and never resolves its components, so its
				// Start would hit null fields.
				Debug.LogError(TAG + "Instance already exists on GameObject: " + this.gameObject.name);
				return;
			}

			base.Awake();

			_CurrencyValues = NewComponentsWithID.GetRegisteredComponent<CurrencyValuesGUI>(_CurrencyValuesGUI);
			_Header = NewComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>(_HeaderLabel);
		}

		void		Start()
		{
			UnityGuiUtils.BindButton(this, _ClaimButton, OnClaimButtonClicked);

			_Header.text = Localisation.Get().GetString("GRATITUDE_LETTER_HEADER", GameData.Get().PlayerDataHandler.GetUserName());

			// The reward's coins and resources make the soft currency, which is paired with its
			// hard currency for display.
			if (GameData.Get().DataInitialized == true)
			{
				var r = GameData.Get().PlayerDataHandler._GrattitudeReward;
				var soft = new SoftCurrency(r._Coins, r._Resources);
				var values = new CurrencyValues(soft, r._HardCurrency);
				_CurrencyValues.SetData(values);
			}
		}

		void		OnClaimButtonClicked()
		{
			if (ClaimReward != null)
			{
				ClaimReward();
			}

			CloseScreen();
		}
	}
}
