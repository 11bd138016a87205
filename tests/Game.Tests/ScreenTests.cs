/*
 * Builds UI screens the way their prefabs hold them: an object under the UI root whose children
 * are named by the ids the screen's components look up, with any components that must come first
 * added before the screen itself. Tests then drive the screens with button clicks, pointer events
 * and engine frames, and check their states, texts and the game data they change. Tests that need
 * the cloud start a local CloudServer, point the environment setting at it, initialise Cloud, and
 * wait with Wait, which steps frames while the replies arrive. The static helpers here are also
 * used by other test classes, as are the reflection helpers that read and write non-public fields.
 */
using System;
using DalviVex;
using Our;
using Our.UI;
using Quanolix.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ScreenTests : EngineTest
    {
        // The scene's GUI: the App object and the UI root the screens sit under.
        internal static UIRoot BuildRoot()
        {
            // The App object is created before the UI root, and tests that call this build their
            // screens under the returned root.
            new GameObject("App").AddComponent<App>();
            return new GameObject("ui_root", typeof(RectTransform)).AddComponent<UIRoot>();
        }

        // A screen as its prefab holds it: children named by its component ids, components added before the screen's.
        internal static T AddScreen<T>(UIRoot root, string[] ids, params Type[] before) where T : ScreenBase
        {
            // The object gets a RectTransform so that it can sit under the root's UI transform;
            // its name is the screen type's name.
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            go.transform.SetParent(root.transform, false);
            foreach (string id in ids)
            {
                // An id is written as name or name:Type, for example message_text:Text or
                // animator:Animator.
                string[] parts = id.Split(':');
                // The type is looked up first in UnityEngine.UI and then in UnityEngine, both in
                // the UnityEngine assembly: Text resolves to UnityEngine.UI.Text, Animator fails
                // the first lookup and resolves to UnityEngine.Animator, and a bare name gets a
                // RectTransform.
                var child = new GameObject(parts[0], parts.Length > 1 ? Type.GetType("UnityEngine.UI." + parts[1] + ", UnityEngine") ?? Type.GetType("UnityEngine." + parts[1] + ", UnityEngine") : typeof(RectTransform));
                child.transform.SetParent(go.transform, false);
            }
            // The before types are added first so that they are already on the object when the
            // screen component is added, as ScaleTransition is for the transition test.
            foreach (Type type in before) go.AddComponent(type);
            return go.AddComponent<T>();
        }

        // Steps frames while the cloud worker thread talks to the server stand-in.
        internal static bool Wait(Func<bool> condition)
        {
            // It checks the condition at most 2000 times, stepping a frame and sleeping 5 ms
            // between checks, so at least ten seconds pass before it gives up.
            for (int i = 0; i < 2000 && !condition(); i++)
            {
                // Each step lets the frame loop handle any reply that has arrived from the cloud.
                EngineLoop.Step();
                System.Threading.Thread.Sleep(5);
            }
            // The condition is checked once more at the end, and the caller asserts on the result,
            // so a timeout shows up as a failed assertion rather than an exception.
            return condition();
        }

        internal static T Child<T>(Component screen, string name) where T : Component
        {
            // Transform.Find matches a direct child by name or follows a slash-separated path; a
            // missing child gives null, and the GetComponent call on it then throws.
            return screen.transform.Find(name).GetComponent<T>();
        }

        // D48: the screen opens through its transition (Opening, then Opened when the animation ends) and closes back to an inactive object.
        [Fact]
        public void ScreenOpensAndClosesThroughItsTransition()
        {
            var root = BuildRoot();
            var screen = AddScreen<TutorialScreen>(root, new string[0], typeof(ScaleTransition));
            var transition = screen.GetComponent<ScaleTransition>();
            // The screen should grow to twice its size when it opens and return to a scale of 1
            // once it is closed.
            transition.EndValue = new Vector3(2, 2, 2);
            EngineLoop.RunFrames(2);
            // After two frames the root is initialised, and its screens start inactive until they
            // are opened.
            Assert.Equal(UIRoot.State.Initialized, root.CurrentState);
            Assert.False(screen.gameObject.activeSelf);

            screen.RequestScreenOpen();
            // Opening is synchronous up to the Opening state; Opened follows only when the
            // transition's animation ends, which the frames below wait for.
            Assert.Equal(ScreenState.Opening, screen.CurrentScreenState);
            Assert.True(screen.gameObject.activeSelf);
            EngineLoop.RunUntil(() => screen.IsFullyOpened, 300);
            // The scale is compared to three decimal places.
            Assert.Equal(2f, screen.transform.localScale.x, 3);

            screen.RequestScreenClose();
            Assert.True(screen.IsClosing);
            EngineLoop.RunUntil(() => screen.CurrentScreenState == ScreenState.Closed, 300);
            Assert.False(screen.gameObject.activeSelf);
            Assert.Equal(1f, screen.transform.localScale.x, 3);
        }

        // C63: messages queue behind the one shown; a question's No calls its callback and the next message follows.
        [Fact]
        public void MessageBoxQueuesMessagesAndAnswersQuestions()
        {
            var root = BuildRoot();
            var box = AddScreen<MessageBoxScreen>(root, new[] { "confirm_button:Button", "cancel_button:Button", "message_text:Text", "message_icon_image:Image" });
            EngineLoop.RunFrames(2);

            bool? answer = null;
            // The question is queued first, so it is shown first; the info message waits behind
            // it.
            MessageBoxScreen.Ask("Leave the mission?", MessageBoxScreen.MessageIconType.Warning, () => answer = true, () => answer = false);
            MessageBoxScreen.ShowMessage("Saved.", MessageBoxScreen.MessageIconType.Info);
            EngineLoop.RunFrames(1);
            Assert.Equal("Leave the mission?", Child<Text>(box, "message_text").text);

            // Cancel is the question's No: it runs the second callback and sets answer to false,
            // and then the queued message takes the box, so the box stays open.
            Child<Button>(box, "cancel_button").onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.False(answer);
            Assert.Equal("Saved.", Child<Text>(box, "message_text").text);
            Assert.True(box.IsOpenedOrOpening);
        }

        // C64: the waiting popup counts its time down and its Cancel calls back.
        [Fact]
        public void WaitingPopupCountsDownAndCancels()
        {
            var root = BuildRoot();
            var popup = AddScreen<WaitingPopupScreen>(root, new[] { "description_text:Text", "timer_text:Text", "cancel_button:Button" });
            EngineLoop.RunFrames(2);

            bool cancelled = false;
            // With a 10-second countdown, ten frames are enough for the remaining time to drop
            // below 10.
            WaitingPopupScreen.Get().OpenScreen("Connecting", 10f, () => cancelled = true);
            EngineLoop.RunFrames(10);
            Assert.Equal("Connecting", Child<Text>(popup, "description_text").text);
            Assert.True(popup._RemainingTimeSecs < 10f);

            Child<Button>(popup, "cancel_button").onClick.Invoke();
            // Cancel calls the callback straight away, without a frame step.
            Assert.True(cancelled);
        }

        // A2: signed out, the intelligence button shows the "not signed in" warning; signed in, it opens the screen.
        [Fact]
        public void IntelligenceOpensOnlyWhenSignedIn()
        {
            using var server = new CloudServer.Server();
            server.Start();
            Environment.SetEnvironmentVariable(QuanolixCloud.ServerSetting, server.Address);
            var root = BuildRoot();
            GCRetCode init = GCRetCode.ERROR;
            Create<Cloud>().Initalise(code => init = code);
            // Both the intelligence screen and the busy popup are added before the button exists.
            var intelligence = AddScreen<IntelligenceScreen>(root, new string[0]);
            var popup = AddScreen<CloudBusyPopupScreen>(root, new[] { "message_text:Text", "cancel_button:Button" });
            var buttonObject = new GameObject("open_intelligence", typeof(RectTransform));
            // The opener looks up a child named open_intelligence_screen_button, so the Button
            // sits on that child and the test reads it back with GetComponentInChildren.
            new GameObject("open_intelligence_screen_button", typeof(Button)).transform.SetParent(buttonObject.transform, false);
            buttonObject.AddComponent<OpenIntelligenceScreenButton>();
            var button = buttonObject.GetComponentInChildren<Button>();
            // The cloud is initialised but no user is signed in yet, which is the case the first
            // click tests.
            Assert.True(Wait(() => init == GCRetCode.INITIALISED));

            // Without a signed-in user, the click opens the busy popup instead of the intelligence
            // screen.
            button.onClick.Invoke();
            Assert.False(intelligence.IsOpenedOrOpening);
            Assert.True(popup.IsOpenedOrOpening);
            Child<Button>(popup, "cancel_button").onClick.Invoke();
            // The popup is checked as Closed directly after the cancel click, with no frames in
            // between.
            Assert.Equal(ScreenState.Closed, popup.CurrentScreenState);

            GCRetCode signIn = GCRetCode.ERROR;
            // Signing in by device ID on the local server is what changes the second click's
            // outcome.
            CloudUserRequest.CreateOrAuthenticate(GCLogInType.DEVICEID, "screens-device", null, code => signIn = code);
            Assert.True(Wait(() => signIn == GCRetCode.OK));
            button.onClick.Invoke();
            Assert.True(intelligence.IsOpenedOrOpening);
            Assert.False(popup.IsOpenedOrOpening);
        }

        internal static void Set(object target, string field, object value)
        {
            // GetField on a derived type does not return private fields declared on its base
            // classes, so the search moves up through each base type until one declares the field.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (f != null) { f.SetValue(target, value); return; }
            }
            // If no type in the chain declares the field, the exception carries the field's name.
            throw new ArgumentException(field);
        }

        internal static object Get(object target, string field)
        {
            // Get follows the same search up the base types as Set.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (f != null) return f.GetValue(target);
            }
            throw new ArgumentException(field);
        }

        static void Click(GameObject target)
        {
            // The click goes through the event system's pointer click handler on the target, not
            // through a Button's onClick, which is how the pause and resume components are
            // reached.
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        // B62: the screen opens on its first tab; pressing another tab's button shows that page only.
        [Fact]
        public void TabsSwitchPages()
        {
            var root = BuildRoot();
            var screen = AddScreen<TutorialScreen>(root, new string[0]);
            var tabs = new GameObject("tabs", typeof(RectTransform));
            tabs.transform.SetParent(screen.transform, false);
            var buttons = new TabButton[2];
            var pages = new TabPage[2];
            string[] tabIDs = { "news", "social" };
            // Each tab gets a button and a page with the same tab ID; index 0 is news and index 1
            // is social.
            for (int i = 0; i < 2; i++)
            {
                var button = new GameObject("tab_button", typeof(Button));
                button.transform.SetParent(tabs.transform, false);
                buttons[i] = button.AddComponent<TabButton>();
                Set(buttons[i], "_TabID", tabIDs[i]);
                var page = new GameObject("tab_page", typeof(RectTransform));
                page.transform.SetParent(tabs.transform, false);
                pages[i] = page.AddComponent<TabPage>();
                Set(pages[i], "_TabID", tabIDs[i]);
            }
            // A separate TabComponent with the social ID should report Opened when the social tab
            // is chosen.
            var social = new GameObject("tab_component").AddComponent<TabComponent>();
            social.transform.SetParent(tabs.transform, false);
            Set(social, "_TabID", "social");
            // The TabParent is added after all its tab children are in place.
            tabs.AddComponent<TabParent>();
            EngineLoop.RunFrames(2);

            screen.RequestScreenOpen();
            EngineLoop.RunFrames(1);
            // Opening the screen shows the first tab's page and hides the other.
            Assert.True(pages[0].gameObject.activeSelf);
            Assert.False(pages[1].gameObject.activeSelf);

            buttons[1].GetComponent<Button>().onClick.Invoke();
            Assert.False(pages[0].gameObject.activeSelf);
            Assert.True(pages[1].gameObject.activeSelf);
            // The pressed tab's button is no longer interactable while its page is shown.
            Assert.False(buttons[1].GetComponent<Button>().interactable);
            Assert.True(social.Opened);
        }

        // D17, C66, A23: the HUD pause button opens the pause screen, which pauses the game; Resume closes it and time runs again.
        [Fact]
        public void PauseButtonPausesAndResumeRuns()
        {
            var root = BuildRoot();
            Create<GameController>();
            // RealTime is created along with the game controller before the pause screen is used.
            Create<RealTime>();
            var pause = AddScreen<PauseScreen>(root, new string[0]);
            var pauseButton = Create<GameplayScreenPauseButtonUIComponent>();
            var resume = new GameObject("resume_button");
            resume.transform.SetParent(pause.transform, false);
            resume.AddComponent<PauseScreenResumeButtonUIComponent>();
            EngineLoop.RunFrames(2);

            Click(pauseButton.gameObject);
            // Sixty frames are enough for the pause screen to open fully.
            EngineLoop.RunFrames(60);
            Assert.True(pause.IsFullyOpened);
            Assert.True(GameController.GamePaused);
            // The time scale is checked against thresholds rather than exact values.
            Assert.True(Time.timeScale < 0.1f);

            Click(resume);
            // Closing is given 120 frames before the screen must be Closed and the time scale back
            // above 0.9.
            EngineLoop.RunFrames(120);
            Assert.Equal(ScreenState.Closed, pause.CurrentScreenState);
            Assert.False(GameController.GamePaused);
            Assert.True(Time.timeScale > 0.9f);
        }

        // A3, C54, B37: the settings button opens the settings screen on its main page; the close button closes it.
        [Fact]
        public void SettingsButtonOpensMainPage()
        {
            var root = BuildRoot();
            // The prefab comes in inactive: the screen and its page wake together when it is activated.
            var settingsObject = new GameObject("settings", typeof(RectTransform));
            // The object is deactivated before its children and components are added, so the page
            // and the screen wake together when it is activated below.
            settingsObject.SetActive(false);
            settingsObject.transform.SetParent(root.transform, false);
            foreach (string id in new[] { "title_text:Text", "close_button:Button", "okay_button:Button", "back_button:Button", "general_buttons_parent" })
            {
                string[] parts = id.Split(':');
                // Only Text and Button are needed here: ids with a type get one of the two, and
                // general_buttons_parent gets a RectTransform.
                var child = parts.Length > 1 ? new GameObject(parts[0], parts[1] == "Text" ? typeof(Text) : typeof(Button)) : new GameObject(parts[0], typeof(RectTransform));
                child.transform.SetParent(settingsObject.transform, false);
            }
            var pageObject = new GameObject("settings_page", typeof(RectTransform));
            foreach (string id in new[] { "term_of_use_button", "accounts_button", "credits_button", "help_button" })
                new GameObject(id, typeof(Button)).transform.SetParent(pageObject.transform, false);
            pageObject.transform.SetParent(settingsObject.transform, false);
            // The main page is added before the settings screen, both on the still inactive
            // prefab.
            var mainPage = pageObject.AddComponent<SettingsScreenPageMain>();
            var settings = settingsObject.AddComponent<SettingsScreen>();
            settingsObject.SetActive(true);
            var buttonObject = new GameObject("open_settings", typeof(RectTransform));
            new GameObject("open_settings_screen_button", typeof(Button)).transform.SetParent(buttonObject.transform, false);
            buttonObject.AddComponent<OpenSettingsScreenButton>();
            EngineLoop.RunFrames(2);

            buttonObject.GetComponentInChildren<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.True(settings.IsOpenedOrOpening);
            Assert.True(mainPage.IsOpened);
            // On the main page the back button is hidden.
            Assert.False(Child<Button>(settings, "back_button").gameObject.activeSelf);

            // B37: Terms of use opens its page in the browser.
            Set(mainPage, "_TermOfUseUrl", "https://example.org/terms");
            Child<Button>(mainPage, "term_of_use_button").onClick.Invoke();
            Assert.Equal("https://example.org/terms", Application.lastOpenedURL);

            Child<Button>(settings, "close_button").onClick.Invoke();
            // The close click leaves the screen Closed straight away and closes its main page too.
            Assert.Equal(ScreenState.Closed, settings.CurrentScreenState);
            Assert.False(mainPage.IsOpened);
        }

        // The shipped game data as the game loads it: the player's handler, starting with the given HC and no coins.
        internal static PlayerDataHandler BuildPlayerData(int hardCurrency)
        {
            PlayerDataHandler player = GameData.Get().PlayerDataHandler;
            // The start values are replaced completely: the given hard currency and an empty
            // SoftCurrency, so there are no coins.
            player._StartValues = new PlayerDataHandler.StartValues { _HardCurrency = hardCurrency, _SoftCurrency = new SoftCurrency() };
            return player;
        }

        // The meta scene's services: the offline save (which initialises the game data) and the purchase manager with its prompt.
        internal static UIRoot BuildMetaScene(int hardCurrency, out PlayerDataHandler player)
        {
            // The player's start values are set before the save controller is created, because
            // creating it initialises the game data from those values.
            player = BuildPlayerData(hardCurrency);
            var root = BuildRoot();
            Create<GameSaveController>();
            Create<GamePurchaseManager>();
            AddScreen<GamePurchaseMessageBoxScreen>(root, new[] { "animator:Animator", "header_label:Text", "message_label:Text", "item_icon:Image", "purchase_button:Button", "purchase_button_label:Text", "close_button:Button" });
            return root;
        }

        internal static void ClearGameData()
        {
            // Nulling the static instance makes the next access to the game data start from
            // scratch.
            typeof(GameDataBase).GetField("_Instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        }

        // C58: renaming costs HC; an empty name is refused with a warning, a real one is saved and the screen closes.
        [Fact]
        public void CommanderRenamesForHardCurrencyAndRefusesEmptyName()
        {
            using var server = new CloudServer.Server();
            server.Start();
            Environment.SetEnvironmentVariable(QuanolixCloud.ServerSetting, server.Address);
            var root = BuildMetaScene(20, out PlayerDataHandler player);
            // The first rename costs 5, so the 20 starting hard currency drops to 15 when the
            // rename button is pressed, before any name is entered.
            player._PlayerRenameCostData[0] = 5;
            GCRetCode init = GCRetCode.ERROR;
            Create<Cloud>().Initalise(code => init = code);
            Assert.True(Wait(() => init == GCRetCode.INITIALISED));
            var commander = AddScreen<CommanderScreen>(root, new[] { "player_avatar_icon:Image", "player_avatar_frame:Image", "close_button:Button", "close_area_button:Button", "rename_button:Button",
                "player_name:Text", "player_level:Text", "rename_cost:Text", "rename_cost_info_root", "player_account_id:Text", "player_level_progress:Text", "avatar_scrollrect:ScrollRect", "avatar_scrollrect_items_root" });
            var rename = AddScreen<WriteYourNameScreen>(root, new[] { "name_input:InputField", "ok_button:Button", "warning_text:Text" });
            EngineLoop.RunFrames(2);

            Child<Button>(commander, "rename_button").onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.Equal(15, player.HardCurrency);
            Assert.True(rename.IsOpenedOrOpening);
            // The input field opens holding the player's current name.
            Assert.Equal("Commander", Child<InputField>(rename, "name_input").text);

            // A name made only of spaces counts as empty: a warning is shown and the screen stays
            // open.
            Child<InputField>(rename, "name_input").text = "   ";
            Child<Button>(rename, "ok_button").onClick.Invoke();
            Assert.NotEqual(string.Empty, Child<Text>(rename, "warning_text").text);
            Assert.True(rename.IsOpenedOrOpening);

            Child<InputField>(rename, "name_input").text = "Rex";
            Child<Button>(rename, "ok_button").onClick.Invoke();
            Assert.Equal("Rex", player.GetUserName());
            // Only the accepted name counts as a change, so the count is 1.
            Assert.Equal(1, player.GetUserNameChangeCount());
            Assert.False(rename.IsOpenedOrOpening);
        }

        // A1, B35, C43: the player's day of quests comes from the server: the button's badge counts the finished quest, the screen
        // counts down to the next day, and the finished quest's reward is paid once, also after the data is loaded again.
        [Fact]
        public void DailyQuestsFromServerShownAndRewardPaidOnce()
        {
            using var server = new CloudServer.Server();
            server.Start();
            Environment.SetEnvironmentVariable(QuanolixCloud.ServerSetting, server.Address);
            var root = BuildMetaScene(0, out PlayerDataHandler player);
            Create<GameplayEventLogger>();
            GCRetCode init = GCRetCode.ERROR, signIn = GCRetCode.ERROR, stored = GCRetCode.ERROR;
            Create<Cloud>().Initalise(code => init = code);
            Assert.True(Wait(() => init == GCRetCode.INITIALISED));
            CloudUserRequest.CreateOrAuthenticate(GCLogInType.DEVICEID, "quests-device", null, code => signIn = code);
            Assert.True(Wait(() => signIn == GCRetCode.OK));
            // The next day begins 86400 + 5400 seconds from now, one day and ninety minutes; the
            // formatter's pattern for a day or more has no minutes, so the screen shows one day
            // and one hour.
            var day = new DailyQuestsData { _NextQuestsTimestamp = GameDataTimer.GetServerTimestamp() + 86400 + 5400, _ClaimedFinalRewardsMask = 0, _FinalRewardHC = 10, _Quests = new[] {
                new DailyQuestsData.QuestData { _ID = 1, _ActionCount = 3, _ActionCountTotal = 3, _RewardType = SoftCurrencyType.Coins, _RewardValue = 50 },
                new DailyQuestsData.QuestData { _ID = 2, _ActionCount = 1, _ActionCountTotal = 5, _RewardType = SoftCurrencyType.Coins, _RewardValue = 80 } } };
            // The day is stored on the server before DailyQuests is created, so that it loads this
            // data.
            CloudDataRequest.SetUserData("DailyQuests", day.ToJson(), (key, code) => stored = code);
            Assert.True(Wait(() => stored == GCRetCode.OK));
            var quests = Create<DailyQuests>();
            var screenObject = new GameObject("daily_quests", typeof(RectTransform));
            screenObject.transform.SetParent(root.transform, false);
            foreach (var id in new[] { ("close_button", typeof(Button)), ("animator", typeof(Animator)), ("double_reward_button", typeof(Button)), ("remaining_time_to_reset", typeof(Text)) })
                new GameObject(id.Item1, id.Item2).transform.SetParent(screenObject.transform, false);
            var box = new GameObject("reward_box", typeof(RectTransform));
            // Each reward box has a text, a claim button and a claimed marker.
            foreach (var id in new[] { ("reward_text", typeof(Text)), ("claim_button", typeof(Button)), ("claimed_marker", typeof(RectTransform)) })
                new GameObject(id.Item1, id.Item2).transform.SetParent(box.transform, false);
            box.AddComponent<DailyQuestsRewardBoxGUI>();
            box.transform.SetParent(screenObject.transform, false);
            var screen = screenObject.AddComponent<DailyQuestsScreen>();
            Set(screen, "_RemainingTimeFormatter", new TimeFormatter("{m}m", "{h}h {m}m", "{d}d {h}h"));
            var buttonObject = new GameObject("open_daily_quests", typeof(RectTransform));
            foreach (var id in new[] { ("open_daily_quests_screen_button", typeof(Button)), ("available_rewards_count_text", typeof(Text)), ("enable_on_available_rewards", typeof(RectTransform)) })
                new GameObject(id.Item1, id.Item2).transform.SetParent(buttonObject.transform, false);
            buttonObject.AddComponent<OpenDailyQuestsScreenButton>();
            Assert.True(Wait(() => quests.IsDailyQuestDataAvailable()));
            var button = buttonObject.transform.Find("open_daily_quests_screen_button");
            Assert.True(button.gameObject.activeSelf);
            // The badge counts the one finished quest.
            Assert.Equal("1", buttonObject.transform.Find("available_rewards_count_text").GetComponent<Text>().text);
            button.GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(2);
            Assert.True(screen.IsOpenedOrOpening);
            Assert.Equal("1d 1h", Child<Text>(screen, "remaining_time_to_reset").text);
            // The screen shows one reward box for each of the two quests.
            Assert.Equal(2, screenObject.GetComponentsInChildren<DailyQuestsRewardBoxGUI>().Length);

            Assert.Equal(50, quests.ClaimQuestReward(1)._Coins);
            // The unfinished quest pays nothing.
            Assert.Equal(0, quests.ClaimQuestReward(2)._Coins);
            Assert.Equal("0", buttonObject.transform.Find("available_rewards_count_text").GetComponent<Text>().text);
            // The new server handler loads the data again; claiming quest 1 a second time pays
            // nothing, so the claim was recorded, and the coins stay at the single 50.
            quests.SetDataHandler(new DailyQuestsServerDataHander());
            Assert.True(Wait(() => quests.IsDailyQuestDataAvailable()));
            Assert.Equal(0, quests.ClaimQuestReward(1)._Coins);
            Assert.Equal(50, player.Coins);
        }

        // B42: the app status shows the client version and "offline"; signed in, it shows the cloud user ID when shown again.
        [Fact]
        public void AppStatusShowsVersionAndUserID()
        {
            using var server = new CloudServer.Server();
            server.Start();
            Environment.SetEnvironmentVariable(QuanolixCloud.ServerSetting, server.Address);
            // English is loaded so that the status text matches the English strings asserted
            // below.
            Localisation.Get().LoadLanguage(SystemLanguage.English);
            GCRetCode init = GCRetCode.ERROR;
            Create<Cloud>().Initalise(code => init = code);
            var widget = new GameObject("app_status", typeof(RectTransform));
            new GameObject("app_stat_text", typeof(Text)).transform.SetParent(widget.transform, false);
            widget.AddComponent<AppStatusWidget>();
            Assert.True(Wait(() => init == GCRetCode.INITIALISED));
            var text = widget.transform.Find("app_stat_text").GetComponent<Text>();
            // Before any sign-in, the ID part reads offline.
            Assert.Equal("Version " + Cloud.ClientVersion + ", ID offline", text.text);

            GCRetCode signIn = GCRetCode.ERROR;
            CloudUserRequest.CreateOrAuthenticate(GCLogInType.DEVICEID, "status-device", null, code => signIn = code);
            Assert.True(Wait(() => signIn == GCRetCode.OK));
            // Deactivating and reactivating the widget makes it show again, which is when the
            // signed-in user's ID is expected to appear.
            widget.SetActive(false);
            widget.SetActive(true);
            Assert.Equal("Version " + Cloud.ClientVersion + ", ID " + Cloud.Get().AuthenticatedUser.UserID, text.text);
        }
    }
}
