/*
 * Rebuilds meta-game screens in code as their prefabs hold them, node by node with the child names
 * and component types each screen looks up, on game data booted by DataTests, then drives them
 * through buttons, player data changes and engine frames. Screens are mostly built inactive and
 * activated only once every child and private field is in place, so their start-up code finds
 * them. The builders here (Node, ValueIndicator, CurrencyIndicator, StatusBar, Settings) are also
 * called from other test classes. Assertions read the shown texts, open states and PlayerPrefs,
 * covering currencies and XP, the commander screen, the shop, flying rewards, device linking, news
 * and the rating popup.
 */
using System;
using System.Linq;
using Our;
using Our.UI;
using Quanolix.Utility;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.ScreenTests;

namespace Game.Tests
{
    public class MetaScreenTests : EngineTest
    {
        public override void Dispose()
        {
            // The engine loop is reset first; ClearGameData then runs, since every test here boots
            // game data.
            base.Dispose();
            ClearGameData();
        }

        internal static GameObject Node(Transform parent, string name, params Type[] components)
        {
            // The object gets its components from the start; SetParent keeps local values
            // (worldPositionStays false), and a null parent leaves it at the scene root, as used
            // for prefabs.
            var go = new GameObject(name, components);
            go.transform.SetParent(parent, false);
            return go;
        }

        // The component type an id names ("name:Type").
        static Type UiType(string id)
        {
            // Resolves the part after ':' in UnityEngine.UI first, then in UnityEngine:
            // "item_name_text:Text" gives Text, "cost_indicator_parent:RectTransform" falls
            // through to RectTransform. A type in neither gives null, and an id with no ':' throws
            // when indexed.
            return Type.GetType("UnityEngine.UI." + id.Split(':')[1] + ", UnityEngine") ?? Type.GetType("UnityEngine." + id.Split(':')[1] + ", UnityEngine");
        }

        // The meta scene on the booted game data.
        static UIRoot MetaScene(int hardCurrency, out PlayerDataHandler player, params ScriptableObject[] extra)
        {
            // Boots game data with the given hard currency and any extra data objects; the player
            // handler and the root are then taken from the booted singletons.
            DataTests.Boot(0, hardCurrency, extra);
            player = GameData.Get().PlayerDataHandler;
            return UIRoot.Get();
        }

        // A number on the status bar: the value indicator with its label (no animator: it shows the value at once).
        internal static Text ValueIndicator(Transform parent, string name)
        {
            // The label sits on the indicator's own object, wired into its private GUI objects
            // since no prefab fills them here.
            var go = Node(parent, name, typeof(Text));
            var indicator = go.AddComponent<StatusBarIntegerValueIndicatorUI>();
            Set(Get(indicator, "_GuiObjects"), "_ValueLabel", go.GetComponent<Text>());
            return go.GetComponent<Text>();
        }

        internal static Text CurrencyIndicator<T>(Transform parent, string name, Action<T> fill = null) where T : PlayerStatusBarCurrencyIndicatorBase
        {
            // The value label and icon parent are made before the indicator is added; fill then
            // sets the indicator's fields before it starts.
            var go = Node(parent, name);
            Text label = ValueIndicator(go.transform, "currency_value_indicator");
            Node(go.transform, "currency_icon_parent");
            T indicator = go.AddComponent<T>();
            fill?.Invoke(indicator);
            return label;
        }

        // The status bar as its prefab holds it: HC, coins and experience indicators, the "+" and avatar buttons.
        internal static PlayerStatusBarScreen StatusBar(UIRoot root, out Text hardCurrency, out Text coins)
        {
            var bar = Node(root.transform, "status_bar", typeof(RectTransform));
            hardCurrency = CurrencyIndicator<CurrentHardCurrencyIndicatorUI>(bar.transform, "hard_currency_indicator");
            // Its private currency type is set to coins; without it the indicator would not know
            // which soft currency to show.
            coins = CurrencyIndicator<PlayerStatusBarSoftCurrencyIndicatorBase>(bar.transform, "soft_currency_indicator", i => Set(i, "_SoftCurrencyType", SoftCurrencyType.Coins));
            var experience = Node(bar.transform, "experience_indicator");
            ValueIndicator(experience.transform, "experience_value_indicator");
            ValueIndicator(experience.transform, "level_value_indicator");
            Node(experience.transform, "level_icon_parent");
            experience.AddComponent<CurrentExperienceIndicatorUI>();
            // The buttons, name label and avatar images are named children the status bar screen
            // finds by name; they need no further wiring.
            foreach (string id in new[] { "add_hard_currency_button", "commander_screen_button" }) Node(bar.transform, id, typeof(Button));
            Node(bar.transform, "players_name_indicator", typeof(Text));
            foreach (string id in new[] { "commander_avatar_icon", "commander_avatar_frame" }) Node(bar.transform, id, typeof(Image));
            // Added last, once every child it looks up exists.
            return bar.AddComponent<PlayerStatusBarScreen>();
        }

        // D39: the coins indicator shows the coins, capped by the storage, and follows spending; the victory points follow the player's,
        // and fade out (then hide) while a restrictive screen (the settings) is open, back when it closes.
        [Fact]
        public void StatusBarCoinsFollowThePlayersCoins()
        {
            var root = MetaScene(10, out PlayerDataHandler player);
            // The watcher follows restrictive screens such as the settings; the victory points
            // indicator hides while one is open.
            Create<RestrictiveScreensWatcher>();
            var bar = StatusBar(root, out _, out Text coins);
            var victory = Node(bar.transform, "victory_points", typeof(RectTransform));
            Text points = ValueIndicator(victory.transform, "victory_points_indicator");
            // BeginValue 0 is the alpha the fade starts from.
            var fade = Node(victory.transform, "victory_points_indicator_transition", typeof(CanvasGroup)).AddComponent<AlphaScreenTransition>();
            fade.BeginValue = 0f;
            victory.AddComponent<VictoryPointsIndicator>();
            // Settings with just a message page; opening it below is the restrictive screen the
            // victory points react to.
            var settings = Settings(root, (typeof(SettingsScreenPageMessage), MessagePage));
            AddScreen<IntelligenceScreen>(root, new string[0]);
            // Two frames let the screens start before the bar is opened.
            EngineLoop.RunFrames(2);
            bar.OpenScreen();
            EngineLoop.RunFrames(2);
            Assert.Equal("0", coins.text);

            // Storage caps the 1500 added coins at 1000, shown as "1 000"; spending 400 then
            // leaves 600, which proves the stored value is the capped one.
            player.AddCoins(1500);
            Assert.Equal("1 000", coins.text);
            Assert.True(player.SpendCoins(400));
            Assert.Equal("600", coins.text);
            player.UpdateVictoryPoints(12);
            Assert.Equal("12", points.text);

            settings.OpenScreen();
            // Ninety frames let the fade run its course: the fade object ends deactivated, and
            // after closing the settings it is active again at alpha 1.
            EngineLoop.RunFrames(90);
            Assert.False(fade.gameObject.activeSelf);
            settings.CloseScreen();
            EngineLoop.RunFrames(90);
            Assert.True(fade.gameObject.activeSelf);
            Assert.Equal(1f, fade.CanvasGroup.alpha);
            // Unloaded mid-fade, the fade's end reaches the indicator while the fade's canvas group still lives.
            settings.OpenScreen();
            // Five frames leave the fade part-way when the indicator's object is destroyed; no
            // exception may be logged.
            EngineLoop.RunFrames(5);
            var errors = BaseScreenTests.CaptureLog(LogType.Exception);
            UnityEngine.Object.Destroy(victory);
            EngineLoop.RunFrames(1);
            Assert.Empty(errors);
        }
    
        // The shop as its prefab holds it (inactive until built), with its Army Surplus card (sold for real money as the store lists it).
        static ShopScreen Shop(UIRoot root)
        {
            // The IAP manager reads its SKU list through _SkuData; the single SKU has a default
            // real-money cost that the card shows.
            var skus = ScriptableObject.CreateInstance<SKUData>();
            Set(skus, "_SKUs", new System.Collections.Generic.List<IAPManager.SKUItemData> { new IAPManager.SKUItemData { _SkuGameCode = "daily_rations_for_30_days", _DefaultRealMoneyCost = 4.99f } });
            Set(Create<IAPManager>(), "_SkuData", skus);
            var shop = Node(root.transform, "shop", typeof(RectTransform));
            // Inactive while its children and fields are set; activated at the end.
            shop.SetActive(false);
            foreach (string id in new[] { "close_screen_button:Button", "category_buttons_parent:RectTransform", "scroll_rect_with_items:ScrollRect", "item_buttons_parent:RectTransform" })
                Node(shop.transform, id.Split(':')[0], UiType(id));
            var card = Node(shop.transform, "army_surplus_card", typeof(RectTransform));
            foreach (string id in new[] { "item_button:Button", "item_name_text:Text", "cost_indicator_parent:RectTransform", "reward_text:Text", "enable_when_running_parent:RectTransform",
                "collecting_day_text:Text", "bonus_indicator_root:RectTransform", "bonus_indicator_percentage:Text", "best_value_indicator_root:RectTransform" })
                Node(card.transform, id.Split(':')[0], UiType(id));
            card.AddComponent<ShopScreenArmySurplusDataGui>();
            var shopScreen = shop.AddComponent<ShopScreen>();
            // The Army Surplus card is the shop's only item button.
            Set(shopScreen, "_ItemButtons", new System.Collections.Generic.List<ShopScreenItemButtom> { card.AddComponent<ShopScreenItemButtom>() });
            // A rootless cost indicator prefab with the value text it fills in.
            var cost = Node(null, "cost", typeof(RectTransform));
            Node(cost.transform, "value_text", typeof(Text));
            Set(shopScreen, "_MoneyCostIndicatorPrefab", cost.AddComponent<ShopScreenMoneyCostIndicator>());
            shop.SetActive(true);
            return shopScreen;
        }

        // B33, C58: the status bar shows the player's HC and follows the commander's name; its avatar opens the commander screen, listing the avatars
        // (each soldier's, in every frame), but not over a restrictive screen (the settings); a picked avatar is saved and shown; its "+" opens the shop.
        [Fact]
        public void StatusBarShowsHardCurrencyAndName()
        {
            // Capturing from the very start lets the final check find any error the commander
            // screen logged at any point.
            var errors = BaseScreenTests.CaptureLog(LogType.Error);
            var shipped = Resources.Load<GameData>("GameData/game_data");
            // Hospital, rifleman, purchase and server data handlers come from the shipped game
            // data asset and join the booted data.
            var root = MetaScene(10, out PlayerDataHandler player, shipped.HospitalDataHandler, shipped.RiflemanBuildingDataHandler, shipped.RiflemanDataHandler, shipped.PurchaseDataHandler, shipped.DynamicServerDataHandler);
            Create<RestrictiveScreensWatcher>();
            var buttons = AddScreen<MilitaryBaseActionButtonsScreen>(root, new string[0]);
            var bar = StatusBar(root, out Text hardCurrency, out _);
            var settings = Settings(root, (typeof(SettingsScreenPageMessage), MessagePage));
            AddScreen<IntelligenceScreen>(root, new string[0]);
            var commander = AddScreen<CommanderScreen>(root, new[] { "player_avatar_icon:Image", "player_avatar_frame:Image", "close_button:Button", "close_area_button:Button", "rename_button:Button",
                "player_name:Text", "player_level:Text", "rename_cost:Text", "rename_cost_info_root", "player_account_id:Text", "player_level_progress:Text", "avatar_scrollrect:ScrollRect", "avatar_scrollrect_items_root" });
            // A rootless prefab that the commander screen copies once per avatar under
            // avatar_scrollrect_items_root.
            var avatar = Node(null, "avatar", typeof(RectTransform));
            foreach (string id in new[] { "avatar_button:Button", "avatar_icon:Image", "avatar_frame:Image", "selected_marker:RectTransform" })
                Node(avatar.transform, id.Split(':')[0], UiType(id));
            avatar.AddComponent<CommanderScreenAvatarButtonComponent>();
            Set(commander, "_AvatarScrollItemPrefab", avatar);
            var shopScreen = Shop(root);
            EngineLoop.RunFrames(2);
            bar.OpenScreen();
            buttons.OpenScreen();
            EngineLoop.RunFrames(2);
            Assert.Equal("10", hardCurrency.text);
            // Setting the name updates the status bar label at once, without a frame step.
            player.SetUserName("Rex");
            Assert.Equal("Rex", Child<Text>(bar, "players_name_indicator").text);

            // With the settings open, a restrictive screen, the commander button does nothing;
            // once closed, the same press opens the commander screen.
            settings.OpenScreen();
            Child<Button>(bar, "commander_screen_button").onClick.Invoke();
            EngineLoop.RunFrames(2);
            Assert.False(commander.IsOpenedOrOpening);
            settings.CloseScreen();
            Child<Button>(bar, "commander_screen_button").onClick.Invoke();
            EngineLoop.RunFrames(2);
            Assert.True(commander.IsOpenedOrOpening);
            // Eighteen avatar entries are made, one copy of the prefab for each.
            Assert.Equal(18, commander.transform.Find("avatar_scrollrect_items_root").childCount);
            // Picked by its hash; pressing it saves the hash under the profile picture key and
            // shows the medic's standard sprite as the player's avatar.
            var medic = commander.GetComponentsInChildren<CommanderScreenAvatarButtonComponent>().First(a => a.AvatarHash == "SH.Medic.0");
            Child<Button>(medic, "avatar_button").onClick.Invoke();
            Assert.Equal("SH.Medic.0", PlayerPrefs.GetString(CommanderProfilePicture._ProfilePictureSaveKey));
            Assert.Same(GameData.Get().MedicDataHandler.SoldierStandardSprite, Child<Image>(commander, "player_avatar_icon").sprite);
            Assert.DoesNotContain(errors, e => e.StartsWith("Commander"));
            commander.CloseScreen();
            // With the commander screen closed, the "+" button opens the shop.
            Child<Button>(bar, "add_hard_currency_button").onClick.Invoke();
            EngineLoop.RunFrames(2);
            Assert.True(shopScreen.IsOpenedOrOpening);
        }

        // The base scene with the workshop (its upgrade instant), the status bar, the flying-currency screen and the given more screens. The screens whose Start does their work (the flying screen makes
        // its icons and hides any flying then; the level-up reward subscribes) have been opened once, so it has run before the first gain: the root
        // closes its screens in its own Start, before theirs here.
        static GameObject UpgradeScene(out WorkshopBuildingDataHandler workshopData, out GainedCurrencyAnimScreen anim, Func<GameObject, BaseUnityUIScreen> screens = null)
        {
            BaseScreenTests.UnbuiltVault(150);
            workshopData = GameData.Get().WorkshopBuildingDataHandler;
            // A build time of 0 makes the workshop's first upgrade finish at once.
            workshopData._BuildingLevelData[0]._BuildTime = 0;
            DataTests.SoundManager();
            Create<GameplayEventLogger>();
            Create<GameController>();
            Create<RateApplicationController>();
            Create<MilitaryBaseController>();
            Create<PlayerDataController>();
            var root = BaseScreenTests.BaseUi();
            BaseScreenTests.UpgradeUi(root);
            BaseScreenTests.Screen<FadeScreen>(root);
            BuildingScreenTests.StatusBar(root);
            anim = BuildingScreenTests.CurrencyAnim(root);
            BaseScreenTests.Screen<BuildingScreenWorkshop>(root, "building_name:Text", "building_info_button:Button", "close_screen_button:Button", "building_level_label:Text", "building_image_gui:BuildingImageGui", "building_level_up_button:Button");
            // The caller's extra screen, if any, is built between the workshop screen and the
            // action buttons; null means none.
            BaseUnityUIScreen more = screens?.Invoke(root);
            BaseScreenTests.Screen<MilitaryBaseActionButtonsScreen>(root);
            BaseScreenTests.Building<MilitaryBaseBuildingWorkshop>().gameObject.SetActive(true);
            // The currency animation, plus the extra screen if given, are opened with the status
            // bar, then closed again; 30 frames let the closings finish.
            var started = more != null ? new BaseUnityUIScreen[] { anim, more } : new BaseUnityUIScreen[] { anim };
            BuildingScreenTests.Open(root, started.Append(root.GetComponentInChildren<PlayerStatusBarScreen>(true)).ToArray());
            foreach (BaseUnityUIScreen screen in started) screen.CloseScreen();
            EngineLoop.RunFrames(30);
            return root;
        }

        // C61: a finished workshop upgrade's experience flies from the workshop to the status bar, whose XP holds the upgrade's 10 back until it lands.
        [Fact]
        public void UpgradeExperienceFliesToTheStatusBar()
        {
            var root = UpgradeScene(out WorkshopBuildingDataHandler workshopData, out GainedCurrencyAnimScreen anim);
            Text experience = root.transform.Find("status_bar/experience_indicator/experience_value_indicator").GetComponent<Text>();
            Assert.Equal("0", experience.text);

            // Three frames let the finished upgrade raise its level and open the flying-currency
            // screen.
            workshopData.UpgradeBuilingLevel();
            EngineLoop.RunFrames(3);
            Assert.Equal(1, workshopData.BuildingLevel);
            Assert.True(anim.IsOpenedOrOpening);
            // The shown XP stays at 100 while the currency flies and rises by the upgrade's 10 to
            // 110 once Land completes it; the animation screen then closes.
            Assert.Equal("100", experience.text);
            BuildingScreenTests.Land(anim);
            Assert.Equal("110", experience.text);
            Assert.False(anim.IsOpenedOrOpening);
        }

        // C60: reaching level 2 opens its reward (a restrictive screen: the experience does not fly then); "Next" plays the reward animation, whose events pay the level's HC,
        // flying to the status bar, and open the tech tree.
        [Fact]
        public void LevelUpRewardPaysHardCurrencyThenOpensTechTree()
        {
            LevelUpRewardScreen reward = null;
            TechTreeScreen tree = null;
            var root = UpgradeScene(out WorkshopBuildingDataHandler workshopData, out GainedCurrencyAnimScreen anim, r =>
            {
                reward = BaseScreenTests.Screen<LevelUpRewardScreen>(r, "next_button:Button", "hc_icon_explode_center_point:RectTransform", "previous_level_label:Text", "level_label:Text",
                    "hc_reward_label:Text", "unlocked_building_label:Text", "unlocked_building_indicator:RectTransform", "animator:Animator");
                // A controller built in code: trigger StartAnimation moves idle to reward, whose 1
                // s clip fires both events at 0.5 s; the events are called on the animator
                // object's components, where the proxy is added.
                var controller = new RuntimeAnimatorController();
                controller.AddParameter("StartAnimation", AnimatorControllerParameterType.Trigger);
                controller.AddState("idle");
                var clip = new AnimationClip { length = 1f };
                clip.AddEvent(new AnimationEvent { functionName = "Animator_BeginExplodeAnimation", time = 0.5f });
                clip.AddEvent(new AnimationEvent { functionName = "Animator_OpenTechTree", time = 0.5f });
                controller.AddState("reward", clip);
                controller.AddTransition("idle", "reward", "StartAnimation");
                var animator = reward.transform.Find("animator");
                animator.GetComponent<Animator>().runtimeAnimatorController = controller;
                animator.gameObject.AddComponent<LevelUpRewardScreenAnimatorProxy>();
                tree = BuildingScreenTests.TechTree(r);
                return reward;
            });
            Text hardCurrency = root.transform.Find("status_bar/hard_currency_indicator/currency_value_indicator").GetComponent<Text>();

            // This upgrade reaches level 2: the reward screen opens and the flying-currency screen
            // stays closed because the reward is restrictive.
            workshopData.UpgradeBuilingLevel();
            EngineLoop.RunFrames(3);
            Assert.True(reward.IsOpenedOrOpening);
            Assert.False(anim.IsOpenedOrOpening);
            Assert.Equal("2", BaseScreenTests.Find(reward.gameObject, "level_label").GetComponent<Text>().text);
            Assert.Equal("5", BaseScreenTests.Find(reward.gameObject, "hc_reward_label").GetComponent<Text>().text);

            // Next fires the trigger; 60 frames pass the clip's 0.5 s events, which pay the HC,
            // open the tech tree and close the reward.
            BaseScreenTests.Find(reward.gameObject, "next_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(60);
            // The data holds 50 + 5 = 55 at once, while the status bar keeps showing 50 until the
            // flying currency lands.
            Assert.Equal(55, GameData.Get().PlayerDataHandler.HardCurrency);
            Assert.True(tree.IsOpenedOrOpening);
            Assert.False(reward.IsOpenedOrOpening);
            Assert.True(anim.IsOpenedOrOpening);
            Assert.Equal("50", hardCurrency.text);
            BuildingScreenTests.Land(anim);
            Assert.Equal("55", hardCurrency.text);
        }

        // The settings screen as its prefab holds it (inactive until built), with the given pages: (page type, child ids).
        internal static SettingsScreen Settings(UIRoot root, params (Type, string[])[] pages)
        {
            var settings = Node(root.transform, "settings", typeof(RectTransform));
            // Inactive until built; activated once the screen component is on.
            settings.SetActive(false);
            foreach (string id in new[] { "title_text:Text", "close_button:Button", "okay_button:Button", "back_button:Button", "general_buttons_parent:RectTransform" })
                Node(settings.transform, id.Split(':')[0], Type.GetType("UnityEngine.UI." + id.Split(':')[1] + ", UnityEngine") ?? typeof(RectTransform));
            // Each page gets its own "settings_page" object; the page component is added after its
            // children so it finds them.
            foreach ((Type page, string[] ids) in pages)
            {
                var pageObject = Node(settings.transform, "settings_page", typeof(RectTransform));
                foreach (string id in ids)
                    Node(pageObject.transform, id.Split(':')[0], Type.GetType("UnityEngine.UI." + id.Split(':')[1] + ", UnityEngine") ?? Type.GetType("UnityEngine." + id.Split(':')[1] + ", UnityEngine"));
                pageObject.AddComponent(page);
            }
            var screen = settings.AddComponent<SettingsScreen>();
            settings.SetActive(true);
            return screen;
        }

        /// <summary>
        /// The message page's texts and their container transforms.
        /// </summary>
        static readonly string[] MessagePage = { "secondary_header_text:Text", "upper_message_text:Text", "warning_text:Text", "lower_message:Text",
            "secondary_header_container:Transform", "upper_message_container:Transform", "warning_container:Transform", "lower_message_container:Transform" };

        // B38, C56: "new device" asks for the other device's code; Okay waits for a well-formed code, then a code nobody issued is refused with a warning.
        [Fact]
        public void EnteredLinkCodeMustBeWellFormedAndIssued()
        {
            Create<ActionScheduler>();
            var settings = Settings(BuildRoot(), (typeof(SettingsScreenPageLinkDeviceSelectDataSource), new[] { "new_device_button:Button", "old_device_button:Button" }),
                (typeof(SettingsScreenPageEnterLinkCode), new[] { "code_input_field:InputField", "code_input_field_animator:Animator" }), (typeof(SettingsScreenPageMessage), MessagePage));
            EngineLoop.RunFrames(2);
            settings.OpenScreen();
            settings.OpenPage<SettingsScreenPageLinkDeviceSelectDataSource>();
            var okay = Child<Button>(settings, "okay_button");

            Child<Button>(settings.GetPage<SettingsScreenPageLinkDeviceSelectDataSource>(), "new_device_button").onClick.Invoke();
            var enter = settings.GetPage<SettingsScreenPageEnterLinkCode>();
            Assert.True(enter.IsOpened);
            var input = Child<InputField>(enter, "code_input_field");
            // Two groups are not a full code, so Okay stays disabled; a third group makes it
            // interactable.
            input.text = "1234 5678";
            Assert.False(okay.interactable);
            input.text = "1234 5678 ABCD";
            Assert.True(okay.interactable);

            okay.onClick.Invoke();
            // Three hundred frames let the check on the code finish; the message page then opens
            // with its warning visible.
            EngineLoop.RunFrames(300);
            var message = settings.GetPage<SettingsScreenPageMessage>();
            Assert.True(message.IsOpened);
            Assert.True(Child<Text>(message, "warning_text").gameObject.activeInHierarchy);
        }

        // C56: "old device" gets a code to show with its expiry countdown; when it runs out the page reports it expired.
        [Fact]
        public void DisplayedLinkCodeCountsDownAndExpires()
        {
            Create<ActionScheduler>();
            var settings = Settings(BuildRoot(), (typeof(SettingsScreenPageDisplayLinkCode), new[] { "code_text:Text", "expire_timer_text:Text" }), (typeof(SettingsScreenPageMessage), MessagePage));
            // A 10 s expiry so the countdown runs out within the frames given below.
            Set(settings.SettingsDebugAccount, "_LinkCodeExpireTimeSecs", 10);
            var display = settings.GetPage<SettingsScreenPageDisplayLinkCode>();
            // Seconds are shown as "{S}s", e.g. "9s".
            Set(display, "_ExpireTimeFormatter", new TimeFormatter("{S}s", "{H}h"));
            EngineLoop.RunFrames(2);
            settings.OpenScreen();

            display.StartLinkingToDeviceWithCode();
            EngineLoop.RunUntil(() => display.IsOpened, 300);
            Assert.Equal("1234 5678 9ABC", Child<Text>(display, "code_text").text);
            EngineLoop.RunFrames(1);
            // One frame after the page opens the timer shows 8 to 10 s, depending on time already
            // passed.
            Assert.Contains(Child<Text>(display, "expire_timer_text").text, new[] { "8s", "9s", "10s" });

            // Up to 1200 frames for the code to expire; the message page replaces the display
            // page. Ten seconds are under a minute, so the message reads 0 minutes.
            EngineLoop.RunUntil(() => settings.GetPage<SettingsScreenPageMessage>().IsOpened, 1200);
            Assert.False(display.IsOpened);
            Assert.Equal("The code has expired. A code is valid for 0 minutes.", Child<Text>(settings.GetPage<SettingsScreenPageMessage>(), "warning_text").text);
        }
    
        // The news list the studio serves, in a folder the web messages setting points at; "old" was read in an earlier run.
        static StandardWebMessagesController News()
        {
            // A per-process folder holding the list file under the name WebMessages expects.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-news-" + Environment.ProcessId);
            System.IO.Directory.CreateDirectory(dir);
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, WebMessages.ListOfGeneralMessagesID),
                "<WebMessages><StringMessages><Message><_ID>old</_ID><_Message>Season one</_Message><_Time>2026-01-01T00:00:00</_Time></Message>" +
                "<Message><_ID>new</_ID><_Message>Season two</_Message><_Time>2026-06-01T00:00:00</_Time></Message></StringMessages></WebMessages>");
            // The URL setting points at the folder as a file URI with a trailing slash, so the
            // list is fetched from disk.
            Environment.SetEnvironmentVariable(WebMessages.QuanolixURLSetting, new Uri(dir + "/").AbsoluteUri);
            // 0 under "WebMessages: old" marks that message read; "new" has no entry, so it counts
            // as new.
            PlayerPrefs.SetInt("WebMessages: old", 0);
            var save = new GameObject("App");
            // Inactive while the components are added and offline saving is turned off; activation
            // then starts them together.
            save.SetActive(false);
            save.AddComponent<App>();
            Set(save.AddComponent<GameSaveController>(), "_UseOfflineSave", false);
            save.AddComponent<WebMessages>();
            var controller = save.AddComponent<StandardWebMessagesController>();
            save.SetActive(true);
            return controller;
        }

        // A29: the inbox fetches the news list over the web and keeps which messages were already read.
        [Fact]
        public void NewsAreFetchedWithTheirReadFlags()
        {
            var controller = News();
            // Wait polls until the condition holds and returns whether it did; the fetch is
            // asynchronous.
            Assert.True(Wait(() => controller.AllMessages.Count == 2));
            // Sorted newest first: "Season two" leads, new, and the read "old" follows.
            var messages = controller.SortMessagesByDate(controller.AllMessages);
            Assert.Equal("Season two", messages[0].MainText);
            Assert.True(messages[0].IsNew);
            Assert.False(messages[1].IsNew);
        }
    
        // B43: the inbox tab lists the news newest first (social filtered out); leaving it marks them viewed.
        [Fact]
        public void InboxListsNewsAndMarksThemViewed()
        {
            var controller = News();
            var widget = Node(null, "inbox", typeof(RectTransform));
            // News shown and social filtered out before the widget starts.
            Node(widget.transform, "news_filter_toggle", typeof(Toggle)).GetComponent<Toggle>().isOn = true;
            Node(widget.transform, "social_filter_toggle", typeof(Toggle)).GetComponent<Toggle>().isOn = false;
            var list = Node(widget.transform, "net_messages_scroll_rect", typeof(ScrollRect));
            Node(list.transform, "net_messages_parent", typeof(RectTransform));
            Node(widget.transform, "no_messages_notice_parent", typeof(RectTransform));
            var prefab = Node(null, "message", typeof(RectTransform));
            Node(prefab.transform, "main_text", typeof(Text));
            Node(prefab.transform, "date_text", typeof(Text));
            Node(prefab.transform, "new_marker", typeof(RectTransform));
            var inbox = widget.AddComponent<WebMessagesWidget>();
            // The style entries' type is taken from the list's generic argument and built with its
            // non-public constructor; each pairs an indicator prefab with the style name
            // "general_message".
            var styles = (System.Collections.IList)Get(inbox, "_MessageStyles");
            object style = Activator.CreateInstance(styles.GetType().GetGenericArguments()[0], true);
            Set(style, "_Prefab", prefab.AddComponent<WebMessageIndicatorBase>());
            Set(style, "_Style", "general_message");
            styles.Add(style);
            Assert.True(Wait(() => controller.AllMessages.Count == 2));

            // Selecting the tab fills the list: two indicators, newest first, the unread one's
            // marker on and the empty notice hidden.
            inbox.SetSelected(true);
            var shown = list.GetComponentsInChildren<WebMessageIndicatorBase>();
            Assert.Equal(2, shown.Length);
            Assert.Equal("Season two", Child<Text>(shown[0], "main_text").text);
            Assert.True(shown[0].transform.Find("new_marker").gameObject.activeSelf);
            Assert.False(widget.transform.Find("no_messages_notice_parent").gameObject.activeSelf);

            inbox.SetSelected(false);
            // The default of 1 shows that the 0 was written when the tab was deselected.
            Assert.Equal(0, PlayerPrefs.GetInt("WebMessages: new", 1));
        }
    
        // The base scene's rating pieces: the shipped campaign (its mission 1.5 given), the rate controller and its popup (both layouts' buttons).
        static RateUsPopupScreen RateScene(out MissionConfiguration mission)
        {
            var database = Resources.Load<GameData>("GameData/game_data").MissionDatabaseHandler;
            // Mission "1.5" from the first mission set in the shipped database.
            mission = database._MissionSets[0]._MissionConfigurationList.First(m => m.MissionID == "1.5");
            DataTests.Boot(0, 0, database);
            Create<GameController>();
            Create<RateApplicationController>();
            // The popup holds both the Android and iOS button sets.
            var popup = AddScreen<RateUsPopupScreen>(UIRoot.Get(), new[] { "RateNowAndroid:Button", "RateLaterAndroid:Button", "NoThanksAndroid:Button", "RateNowIOS:Button", "RateLaterIOS:Button", "NoThanksIOS:Button" });
            EngineLoop.RunFrames(2);
            return popup;
        }

        // C62: finishing mission 1.5 with a star asks for a rating on the next base load; "Rate now" opens the store page and it is never asked again.
        [Fact]
        public void RateNowOpensStoreAndIsNotAskedAgain()
        {
            var popup = RateScene(out MissionConfiguration mission);
            // One star on this mission sets the rating flag; a base controller created afterwards
            // opens the popup within two frames.
            mission.SetPlayerStarResult(1);
            RateApplicationController.Get().OnMissionCompleted(mission);
            Assert.True(RateApplicationController.Get().ShouldDisplayRateMeScreen);
            Create<MilitaryBaseController>();
            EngineLoop.RunFrames(2);
            Assert.True(popup.IsOpenedOrOpening);

            // Rate now opens the store page and closes the popup; a later 3-star completion no
            // longer sets the flag.
            Child<Button>(popup, "RateNowAndroid").onClick.Invoke();
            Assert.Equal("http://studio.example/", Application.lastOpenedURL);
            Assert.False(popup.IsOpenedOrOpening);
            mission.SetPlayerStarResult(3);
            RateApplicationController.Get().OnMissionCompleted(mission);
            Assert.False(RateApplicationController.Get().ShouldDisplayRateMeScreen);
        }
    
        // A49: the popup's "Later" closes it and a 3-star mission right after does not ask again.
        [Fact]
        public void RateLaterPostponesTheQuestion()
        {
            var popup = RateScene(out MissionConfiguration mission);
            // The completion sets the flag, and after the popup opens it reads false.
            mission.SetPlayerStarResult(3);
            RateApplicationController.Get().OnMissionCompleted(mission);
            popup.OpenScreen();
            EngineLoop.RunFrames(1);
            Assert.False(RateApplicationController.Get().ShouldDisplayRateMeScreen);

            // Later closes the popup, and a completion right after leaves the flag unset.
            Child<Button>(popup, "RateLaterAndroid").onClick.Invoke();
            Assert.False(popup.IsOpenedOrOpening);
            RateApplicationController.Get().OnMissionCompleted(mission);
            Assert.False(RateApplicationController.Get().ShouldDisplayRateMeScreen);
        }
    }
}
