/*
 * Shows the player's commander profile (name, level, experience toward the level cap, account ID,
 * current avatar and rename price) and lets the player pick an avatar or pay to rename. Awake
 * registers a single instance and resolves UI parts by string ID. Each open refreshes all text,
 * builds the avatar list on the first open only, and then pushes an update to every avatar button
 * through one shared callback. Picking an avatar writes it to the profile picture handler and
 * redraws the header. Renaming runs a hard-currency purchase and, when it succeeds, hands over to
 * the name-entry screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Our.UI
{
    using Action = System.Action;
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class CommanderScreen : BaseUnityUIScreen, IRestrictiveScreen
    {
        private const string TAG = "CommanderScreen: ";
        /// <summary>
        /// Set by the first instance to run Awake and returned by Get; it stays null until then.
        /// </summary>
        private static CommanderScreen _Instance = null;

        #region INSPECTOR_VARIABLES

        /// <summary>
        /// Each ID string is a key that NewRequiredComponentsWithID resolves to a child component
        /// of the type named in the attribute. The button and text IDs are passed straight to
        /// BindButton and SetText instead of being cached in fields.
        /// </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Image))]
        private string _AvatarIconID = "player_avatar_icon";
        protected Image _AvatarIcon = null;

        [SerializeField]
        [RequiredComponentID(typeof(Image))]
        private string _AvatarFrameID = "player_avatar_frame";
        protected Image _AvatarFrame = null;

        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        private string _CloseButtonID = "close_button";

        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        private string _CloseAreaButtonID = "close_area_button";

        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        private string _RenameButtonID = "rename_button";

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        private string _PlayerNameTextID = "player_name";

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        private string _PlayerLevelTextID = "player_level";

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        private string _RenameCostTextID = "rename_cost";

        [SerializeField]
        [RequiredComponentID(typeof(RectTransform))]
        private string _RenameCostInfoRootID = "rename_cost_info_root";
        private RectTransform _RenameCostInfoRoot = null;

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        private string _PlayerAccountTextID = "player_account_id";

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        private string _PlayerLevelProgressTextID = "player_level_progress";

        [SerializeField]
        [RequiredComponentID(typeof(ScrollRect))]
        private string _AvatarScrollRectID = "avatar_scrollrect";
        private ScrollRect _AvatarScrollRect = null;

        [SerializeField]
        [RequiredComponentID(typeof(RectTransform))]
        private string _AvatarScrollrectItemsRootID = "avatar_scrollrect_items_root";
        private RectTransform _AvatarScrollrectItemsRoot = null;

        [SerializeField]
        protected GameObject _AvatarScrollItemPrefab;
        /// <summary>
        /// Multicast delegate that collects each avatar button's OnAvatarItemUpdate as the list is
        /// built; one invocation refreshes every button.
        /// </summary>
        protected Action _AvatarItemsUpdateCallback;
        /// <summary>
        /// Makes ReBuildAvatarList do nothing after its first run, so reopening the screen reuses
        /// the existing buttons instead of adding a second set.
        /// </summary>
        private bool _AvatarListBuilt = false;

        #endregion //INSPECTOR_VARIABLES

        public static CommanderScreen Get()
        {
            return _Instance;
        }

        protected override void Awake()
        {
            // A second instance logs an error and returns before base.Awake and the button
            // bindings, so only the first instance is wired up and returned by Get.
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }
            base.Awake();

            this.BindButton(_CloseButtonID, OnCloseButtonClicked);
            this.BindButton(_CloseAreaButtonID, OnCloseButtonClicked);
            this.BindButton(_RenameButtonID, OnRenameButtonClicked);

            // These references are read later by UpdateScreenUI, UpdateCommanderScreenAvatar and
            // ReBuildAvatarList, so they are resolved here before the screen can be opened.
            _AvatarScrollRect = NewRequiredComponentsWithID.GetRegisteredComponent<ScrollRect>(this, _AvatarScrollRectID);
            _AvatarScrollrectItemsRoot = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _AvatarScrollrectItemsRootID);
            _RenameCostInfoRoot = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _RenameCostInfoRootID);
            _AvatarIcon = NewRequiredComponentsWithID.GetRegisteredComponent<Image>(this, _AvatarIconID);
            _AvatarFrame = NewRequiredComponentsWithID.GetRegisteredComponent<Image>(this, _AvatarFrameID);
        }

        protected override void OnDestroy()
        {
            this.UnBindButton(_CloseButtonID);
            this.UnBindButton(_CloseAreaButtonID);
            this.UnBindButton(_RenameButtonID);
        }

        protected override void OpenScreenInternal()
        {
            // UpdateScreenUI also builds the avatar list, which is what adds subscribers to
            // _AvatarItemsUpdateCallback, so it has to run before the callback is invoked below.
            UpdateScreenUI();

            base.OpenScreenInternal();

            _AvatarItemsUpdateCallback();

            // Added on each open and removed in CloseScreenInternal, so repeated open and close
            // cycles do not stack the handler.
            ScreenBase._OnAnyScreenOpened += OnAnyScreenOpened;

        }

        protected override void CloseScreenInternal()
        {
            ScreenBase._OnAnyScreenOpened -= OnAnyScreenOpened;

            base.CloseScreenInternal();
        }

        private void UpdateScreenUI()
        {
            // The account text is "OFFLINE" when there is no Cloud object or it is not
            // authenticated. It is the user ID when authenticated, and "INVALID" when
            // authenticated with an empty or null ID.
            string accountString = "OFFLINE";
            if (Cloud.Get() != null
                && Cloud.Get().IsAuthenticated()
                )
            {
				accountString = Cloud.Get().AuthenticatedUser.UserID;

                if (accountString.IsEmptyOrNull())
                    accountString = "INVALID";
            }

            this.SetText(_PlayerNameTextID, GameData.Get().PlayerDataHandler.GetUserName());
            this.SetText(_PlayerLevelTextID, GameData.Get().PlayerDataHandler.Level.ToString());
            this.SetText(_PlayerAccountTextID, accountString);

            int min, max;
            GameData.Get().PlayerDataHandler.GetCurrentLevelExperienceRange(out min, out max);

            int currentExp = GameData.Get().PlayerDataHandler.Experience;
            // Shows current experience against the top of the level's range; for example, 350
            // experience with a range max of 500 gives "350 / 500".
            this.SetText(_PlayerLevelProgressTextID, string.Empty + currentExp + " / " + max);

            int cost = GameData.Get().PlayerDataHandler.GetUserNameChangeCost();

            // The cost is drawn white when the player can afford it and red when they cannot; the
            // number itself is the same in both cases.
            if (GameData.Get().PlayerDataHandler.CanSpendHardCurrency(cost))
                this.SetText(_RenameCostTextID, cost.ToString(), Color.white);
            else
                this.SetText(_RenameCostTextID, cost.ToString(), Color.red);

            UpdateCommanderScreenAvatar();

            // The cost block is shown only for a positive cost, so a cost of 0 hides it while the
            // rename button stays bound.
            _RenameCostInfoRoot.gameObject.SetActive(cost > 0 ? true : false);

            ReBuildAvatarList();
        }

        private void OnAnyScreenOpened(ScreenBase screen)
        {
            // Don't allow having the purchase from Weapon screen to be open, it will cause conflict
            if (screen is ShopScreen)
            {
                CloseScreen();
            }
        }

        private void ReBuildAvatarList()
        {
            if (_AvatarListBuilt)
                return;

            // One button is instantiated per profile picture the handler returns and parented
            // under the scroll rect's item root. worldPositionStays is false, so the button takes
            // the layout's local position. Each button is filled with its picture's icon, frame,
            // hash and availability, sends selections to OnAvatarSelected, and adds its update
            // method to the shared callback.
            var profileInventory = GameData.Get().PlayerDataHandler.CommanderProfilePictureHandler.GetAllProfilePictures();
            foreach (var item in profileInventory)
            {
                GameObject avatarButton = GameObject.Instantiate(_AvatarScrollItemPrefab) as GameObject;
                CommanderScreenAvatarButtonComponent avatarComponent = avatarButton.GetComponent<CommanderScreenAvatarButtonComponent>();

                if (avatarComponent == null)
                {
                    Debug.LogError(TAG + "CommanderScreenAvatarButtonComponent is missing on prefab: " + _AvatarScrollItemPrefab.name);
                }
                avatarComponent.transform.SetParent(_AvatarScrollrectItemsRoot, false);

                avatarComponent.SetAvatarData(item.Icon, item.Frame, item.Hash);
                avatarComponent.SetAvatarAvailable(item.PrerequisitesMet);

                avatarComponent._OnAvatarSelected += OnAvatarSelected;

                _AvatarItemsUpdateCallback += avatarComponent.OnAvatarItemUpdate;
            }

            _AvatarListBuilt = true;
        }

        private void UpdateCommanderScreenAvatar()
        {
            // Copies the current profile picture's frame and icon sprites into the header images;
            // this runs both on open and after a new avatar is picked.
            CommanderProfilePicture.ProfilePictureData data = GameData.Get().PlayerDataHandler.CommanderProfilePictureHandler.GetCurrentProfilePicture();

            _AvatarFrame.sprite = data.Frame;
            _AvatarIcon.sprite = data.Icon;
        }

        private void OnAvatarSelected(CommanderScreenAvatarButtonComponent avatar)
        {
            // The picture is chosen by the button's hash. The header is redrawn only when the
            // handler accepts it; a rejected hash is just logged.
            if (GameData.Get().PlayerDataHandler.CommanderProfilePictureHandler.SetProfilePicture(avatar.AvatarHash))
            {
                UpdateCommanderScreenAvatar();
            }
            else
            {
                Debug.LogError(TAG + "Commander profile picture hash is broken!");
            }
        }

        private void OnRenameButtonClicked()
        {
            // The check comes before the purchase, so no hard currency is charged when there is no
            // name-entry screen to open afterwards.
            if (WriteYourNameScreen.Get() == null)
            {
                Debug.LogError(TAG + "WriteYourName screen is not existant in current scene, can't set name!");
                return;
            }

            int cost = GameData.Get().PlayerDataHandler.GetUserNameChangeCost();

            GamePurchaseManager.Get().PurchaseForHardCurrency(cost, OnPurchaseForHCFinished);
        }

        private void OnPurchaseForHCFinished(bool result)
        {
            // Called by the purchase manager with the outcome. On failure nothing changes and this
            // screen stays open; on success this screen closes before the name-entry screen opens.
            if (result)
            {
                OnCloseButtonClicked();
                WriteYourNameScreen.Get().OpenScreen();
            }
        }

        private void OnCloseButtonClicked()
        {
            CloseScreen();
        }
    }
}
