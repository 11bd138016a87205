/*
 * Top status-bar screen that collects the hard-currency, soft-currency and experience indicators,
 * the player's name, the commander avatar and the add-hard-currency buttons from its ID registry.
 * One instance is kept in a static field set in Awake and returned by Get. Awake binds the name,
 * the avatar and the commander button; Start hooks the add-currency buttons and screen events;
 * OnDestroy unhooks them. Each time this screen opens it refreshes the currency values and the
 * name. Each time any screen opens or closes it re-checks whether the shop may open and sets the
 * add-currency buttons' interactability to match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class PlayerStatusBarScreen : BaseUnityUIScreen
	{
		private const string TAG = "PlayerStatusBarScreen: ";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(CurrentHardCurrencyIndicatorUI), true)]
		private string _HardCurrencyIndicatorComponentID = "hard_currency_indicator";

		[RequiredComponentIDAttribute(typeof(PlayerStatusBarSoftCurrencyIndicatorBase), true)]
		[SerializeField]
		private string _SoftCurrencyIndicatorComponentID = "soft_currency_indicator";

		[RequiredComponentIDAttribute(typeof(CurrentExperienceIndicatorUI), true)]
		[SerializeField]
		private string _ExperienceIndicatorComponentID = "experience_indicator";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Button), true)]
		private string _AddHardCurrencyButtonComponentID = "add_hard_currency_button";

		[RequiredComponentIDAttribute(typeof(Text))]
		[SerializeField]
		private string _PlayersNameIndicatorID = "players_name_indicator";

		[RequiredComponentIDAttribute(typeof(Button))]
		[SerializeField]
		private string _CommanderScreenButtonID = "commander_screen_button";

		[RequiredComponentIDAttribute(typeof(Image))]
		[SerializeField]
		private string _AvatarIconID = "commander_avatar_icon";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Image))]
		private string _AvatarFrameID = "commander_avatar_frame";

	#pragma warning disable 0109
		/// <summary>
		/// The single instance, set by the first Awake; it hides the base-class member of the same
		/// name.
		/// </summary>
		private static new PlayerStatusBarScreen _Instance;
	#pragma warning restore 0109

		protected Text _PlayersNameIndicator;

		private Image _AvatarIcon;
		private Image _AvatarFrame;

		private CurrentHardCurrencyIndicatorUI _HardCurrencyIndicator;
		private List<PlayerStatusBarSoftCurrencyIndicatorBase> _SoftCurrencyIndicators;
		private CurrentExperienceIndicatorUI _ExperienceIndicator;
		private List<Button> _AddHardCurrencyButtons;
		private NewRequiredComponentsWithID _NewComponentsWithID;

		protected NewRequiredComponentsWithID NewComponentsWithID {
			get {
				if (_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		private void UpdateComponentsWithID()
		{
			_HardCurrencyIndicator = NewComponentsWithID.GetRegisteredComponent<CurrentHardCurrencyIndicatorUI>(_HardCurrencyIndicatorComponentID);
			// The soft-currency and add-currency lookups return lists because several components
			// may share each of those IDs.
			_SoftCurrencyIndicators = NewComponentsWithID.GetRegisteredComponents<PlayerStatusBarSoftCurrencyIndicatorBase>(_SoftCurrencyIndicatorComponentID);
			_ExperienceIndicator = NewComponentsWithID.GetRegisteredComponent<CurrentExperienceIndicatorUI>(_ExperienceIndicatorComponentID);
			_AddHardCurrencyButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_AddHardCurrencyButtonComponentID);
			_PlayersNameIndicator = NewComponentsWithID.GetRegisteredComponent<Text>(_PlayersNameIndicatorID);
			_AvatarIcon = NewComponentsWithID.GetRegisteredComponent<Image>(_AvatarIconID);
			_AvatarFrame = NewComponentsWithID.GetRegisteredComponent<Image>(_AvatarFrameID);
		}

		public CurrentHardCurrencyIndicatorUI GetHardCurrencyIndicator()
		{
			return _HardCurrencyIndicator;
		}
		
		/// <summary>
		/// Returns the first indicator whose SoftCurrencyType matches, or null when none does,
		/// since List.Find returns the default.
		/// </summary>
		public PlayerStatusBarSoftCurrencyIndicatorBase GetSoftCurrencyIndicator(SoftCurrencyType softCurrencyType)
		{
			return _SoftCurrencyIndicators.Find(i => i.SoftCurrencyType == softCurrencyType);
		}

		public CurrentExperienceIndicatorUI GetExperienceIndicator()
		{
			return _ExperienceIndicator;
		}

		public new static PlayerStatusBarScreen Get()
		{
			// During play this only returns the instance assigned in Awake. In the editor, when
			// there is no instance yet, it searches active objects and then the inactive children
			// under UIRoot.
			if (Application.isPlaying == false && _Instance == null)
			{
				// FindObjectOfType() is used to allow getting instance in editor mode.
				_Instance = FindObjectOfType<PlayerStatusBarScreen>();

				// Falls back to searching inactive children of UIRoot.
				if (_Instance == null)
				{
					UIRoot uiRoot = FindObjectOfType<UIRoot>();
					if (uiRoot != null)
					{
						_Instance = uiRoot.GetComponentInChildren<PlayerStatusBarScreen>(true);
					}
				}
			}
			return _Instance;
		}

		protected override void Awake()
		{
			// A second instance logs an error and returns before binding anything or calling
			// base.Awake, so only the first instance is wired up.
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			UpdateComponentsWithID();

			GameData.Get().PlayerDataHandler._OnUserNameChanged += UpdatePlayersNameIndicator;

			UnityGuiUtils.BindButtons(this, _CommanderScreenButtonID, OnCommanderScreenButtonClicked);

			// Applies the current avatar before subscribing, so the images are set even if no
			// change event ever fires.
			CommanderProfilePicture.ProfilePictureData currentAvatar = GameData.Get().PlayerDataHandler.CommanderProfilePictureHandler.GetCurrentProfilePicture();
			OnCommanderAvatarChanged(currentAvatar);
			GameData.Get().PlayerDataHandler.CommanderProfilePictureHandler._OnProfilePictureChanged += OnCommanderAvatarChanged;

			base.Awake();
		}

		protected new void Start()
		{
			// The button listeners are added in Start, after Awake has filled the list.
			_AddHardCurrencyButtons.ForEach(b =>
			                                {
				b.onClick.AddListener(OnAddHardCurrencyButtonClicked);
			});
			_OnScreenOpened += UpdateIndicators;
			ScreenBase._OnAnyScreenOpened += OnAnyScreenOpened;
			ScreenBase._OnAnyScreenClosed += OnAnyScreenClosed;			
		}

		protected override void OnDestroy()
		{
			UnityGuiUtils.UnBindButtons(this, _CommanderScreenButtonID);
			// RemoveAllListeners clears every listener added from script on these buttons, not
			// only the ones this screen added.
			_AddHardCurrencyButtons.ForEach(b => b.onClick.RemoveAllListeners());
			ScreenBase._OnAnyScreenOpened -= OnAnyScreenOpened;
			ScreenBase._OnAnyScreenClosed -= OnAnyScreenClosed;
			GameData.Get().PlayerDataHandler._OnUserNameChanged -= UpdatePlayersNameIndicator;
			GameData.Get().PlayerDataHandler.CommanderProfilePictureHandler._OnProfilePictureChanged -= OnCommanderAvatarChanged;
			base.OnDestroy();
		}

		private void OnCommanderScreenButtonClicked()
		{
			if (CommanderScreen.Get() == null)
			{
				Debug.LogError(TAG + "CommanderScreen is now available in scene.");
				return;
			}

			// Opens the commander screen only when no restrictive screen is open; otherwise the
			// click does nothing.
			if (RestrictiveScreensWatcher.Get().IsRestrictiveScreenOpened == false)
			{
				CommanderScreen.Get().OpenScreen();
			}
		}

		private void OnCommanderAvatarChanged(CommanderProfilePicture.ProfilePictureData picture)
		{
			_AvatarFrame.sprite = picture.Frame;
			_AvatarIcon.sprite = picture.Icon;
		}

		/// <summary>
		/// The shop is blocked while the settings or intelligence screen is open or opening.
		/// </summary>
		private bool CanOpenShopScreen()
		{
			return (SettingsScreen.Get().IsOpenedOrOpening == false) && (IntelligenceScreen.Get().IsOpenedOrOpening == false);
		}

		/// <summary>
		/// Runs on each opening of this screen through _OnScreenOpened, so values that changed
		/// while it was hidden show at once.
		/// </summary>
		private void UpdateIndicators()
		{
			foreach (var indicator in _SoftCurrencyIndicators)
			{
				indicator.ForceUpdateSoftCurrencyUI();
			}

			UpdateHardCurrencyButton(true);
			UpdatePlayersNameIndicator(GameData.Get().PlayerDataHandler.GetUserName());
		}

		private void UpdatePlayersNameIndicator(string name)
		{
			_PlayersNameIndicator.text = name;
		}

		/// <summary>
		/// When force is true it also sets the hard-currency value to the stored amount without
		/// animation; screen open and close events pass false and only update interactability.
		/// </summary>
		private void UpdateHardCurrencyButton(bool force)
		{
			bool canOpenShopScreen = CanOpenShopScreen();
			_AddHardCurrencyButtons.ForEach(b => b.interactable = canOpenShopScreen);
			if (force)
			{
				GetHardCurrencyIndicator().ForceUpdateCurrencyUI();
			}
		}

		private void OnAddHardCurrencyButtonClicked()
		{
			// Re-checks the condition at click time, because interactability is only updated when
			// a screen opens or closes.
			if (CanOpenShopScreen())
			{
				ShopScreen.Get().OpenScreen();
			}
		}

		private void OnAnyScreenOpened(ScreenBase screen)
		{
			UpdateHardCurrencyButton(false);
		}

		private void OnAnyScreenClosed(ScreenBase screen)
		{
			UpdateHardCurrencyButton(false);
		}
	}
}
