using System;
using System.Collections.Generic;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.DataTests;

namespace Game.Tests
{
    /// <summary>
    /// Tests of currency gains: scrapyard collection against storage, the daily rations reward and
    /// the one-time gratitude reward, each checked on the screens that show the gain.
    /// </summary>
    public class EconomyTests : EngineTest
    {
        /// <summary>
        /// Parents without keeping world position, so the child keeps its own local placement under
        /// the parent.
        /// </summary>
        static GameObject Node(Transform parent, string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent, false);
            return go;
        }

        // The screens a currency gain shows on, as the base scene holds them, with the sound manager and event logger: the status bar (HC, coins, scrap, XP),
        // the settings and intelligence screens it checks, the flying-icons screen with its icon prefab, the floating-numbers screen with its number prefab and the warning popup.
        internal static void CurrencyScreens()
        {
            SoundManager();
            Create<GameplayEventLogger>();
            UIRoot root = UIRoot.Get();
            // The root stays inactive while screens are added and wired by reflection, so their
            // Awake and OnEnable run only after all fields are set.
            root.gameObject.SetActive(false);
            MetaScreenTests.Settings(root);
            ScreenTests.AddScreen<IntelligenceScreen>(root, new string[0]);
            PlayerStatusBarScreen bar = MetaScreenTests.StatusBar(root, out _, out _);
            MetaScreenTests.CurrencyIndicator<PlayerStatusBarSoftCurrencyIndicatorBase>(bar.transform, "soft_currency_indicator", i => Set(i, "_SoftCurrencyType", SoftCurrencyType.Resources));

            var icon = EmplacementTests.Prefab("currency_icon", typeof(RectTransform));
            Node(icon.transform, "animator", typeof(Animator));
            Node(icon.transform, "scale_transition", typeof(RectTransform), typeof(ScaleTransition));
            Node(icon.transform, "position_transition", typeof(RectTransform), typeof(CombinedRectScreenTransition));
            icon.AddComponent<GainedCurrencyAnimIndicator>();
            var gained = Screen<GainedCurrencyAnimScreen>("indicators_parent:RectTransform");
            var handlers = new List<object>();
            // The hard-currency and XP handlers exist on the screen already, so they are read from
            // their private fields.
            foreach (string field in new[] { "_HardCurrencyIndicatorsHandler", "_ExperienceIndicatorsHandler" })
            {
                handlers.Add(typeof(GainedCurrencyAnimScreen).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(gained));
            }
            // The soft-currency handlers are built with the runtime type of an existing handler,
            // since that type is not named here.
            Type handlerType = handlers[0].GetType();
            // One handler per soft currency, stored as the soft handler's _Data array.
            Array soft = Array.CreateInstance(handlerType, SoftCurrency.Count);
            for (int i = 0; i < soft.Length; i++) { soft.SetValue(Activator.CreateInstance(handlerType), i); handlers.Add(soft.GetValue(i)); }
            Set(typeof(GainedCurrencyAnimScreen).GetField("_SoftCurrencyIndicatorsHandler", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(gained), "_Data", soft);
            // Every handler, hard, XP and soft alike, gets the same icon prefab and a cap of 3
            // indicators.
            foreach (object handler in handlers)
            {
                Set(handler, "_IndicatorPrefab", icon.GetComponent<GainedCurrencyAnimIndicator>());
                Set(handler, "_MaxIndicators", 3);
            }

            var numbers = Screen<ShortTermNumberIndicatorScreen>("number_indicators_parent:RectTransform");
            var number = new GameObject("number_prefab", typeof(RectTransform));
            // The number prefab is kept inactive so it does not run as a scene object before being
            // instantiated.
            number.SetActive(false);
            Node(number.transform, "text", typeof(Text));
            Set(numbers, "_NumberIndicatorPrefab", number.AddComponent<ShortTermNumberIndicator>());
            Screen<SimpleMessagePopup>("message_text:Text");
            root.gameObject.SetActive(true);
            // One frame lets the screens wake before they are opened.
            EngineLoop.Step();
            bar.OpenScreen();
            numbers.OpenScreen();
            // Frames run so the opened screens settle before the test acts.
            EngineLoop.RunFrames(30);
        }

        // The scrapyard's tap indicator as the building holds it, with its coins and scrap icons.
        static ScrapyardCollectGeneratedResourcesIndicator ScrapyardIndicator()
        {
            var go = new GameObject("scrapyard_collect", typeof(RectTransform));
            go.transform.SetParent(UIRoot.Get().transform, false);
            foreach (string id in new[] { "collect_resources_indicator_parent", "coins_indicator_parent", "resources_indicator_parent" }) Node(go.transform, id, typeof(RectTransform));
            return go.AddComponent<ScrapyardCollectGeneratedResourcesIndicator>();
        }

        static GameData ScrapyardScene(int currency)
        {
            GameData data = Boot(currency, 0, Scrapyard());
            CurrencyScreens();
            return data;
        }

        // C7, D34: tapping the scrapyard collects what it generated over half an hour, up to the storage; the rest stays stored; the gain flies and floats.
        [Fact]
        public void ScrapyardTapCollectsGeneratedCurrencyUpToStorage()
        {
            GameData data = ScrapyardScene(900);
            ScrapyardCollectGeneratedResourcesIndicator indicator = ScrapyardIndicator();
            // Before any time passes nothing is generated, so the collect prompt stays hidden.
            Assert.False(indicator.transform.Find("collect_resources_indicator_parent").gameObject.activeSelf);
            // Advances 1800 seconds, half an hour, of generation; the following frame lets the
            // indicator update its prompt.
            EngineLoop.Step(1800f);
            EngineLoop.Step();
            Assert.True(indicator.transform.Find("collect_resources_indicator_parent").gameObject.activeSelf);

            indicator.OnScrapyardBuildingClicked();
            // Both currencies start at 900 with a cap of 1000, so only 100 of each is taken: 900 +
            // 100 = 1000.
            Assert.Equal((1000, 1000), (data.PlayerDataHandler.Coins, data.PlayerDataHandler.Resources));
            SoftCurrency stored = data.ScrapyardDataHandler.CalcCurrentlyGeneratedResources();
            // Of the 300 coins and 150 scrap generated, 300 - 100 = 200 and 150 - 100 = 50 stay in
            // the building.
            Assert.Equal((200, 50), (stored._Coins, stored._Resources));
            Assert.True(GainedCurrencyAnimScreen.Get().IsOpenedOrOpening);
            Transform shown = ShortTermNumberIndicatorScreen.Get().transform.Find("number_indicators_parent");
            // One floating number per currency collected; the first is the 100 coins.
            Assert.Equal(2, shown.childCount);
            Assert.Equal("+100", shown.GetChild(0).GetComponentInChildren<Text>(true).text);
        }

        // C7: with the storage already full a tap adds nothing, keeps the generated currency and warns that the maximum is reached.
        [Fact]
        public void ScrapyardCollectWithFullStorageWarns()
        {
            // At 1000 both currencies already sit at the cap.
            GameData data = ScrapyardScene(1000);
            EngineLoop.Step(1800f);
            data.ScrapyardDataHandler.CollectGeneratedResources(new List<Transform> { UIRoot.Get().transform, UIRoot.Get().transform });
            SoftCurrency stored = data.ScrapyardDataHandler.CalcCurrentlyGeneratedResources();
            // Nothing is taken, so all of the half hour's output, 300 coins and 150 scrap, stays
            // stored.
            Assert.Equal((300, 150), (stored._Coins, stored._Resources));
            Assert.True(SimpleMessagePopup.Get().IsOpenedOrOpening);
            Assert.Equal(Localisation.Get().GetString("CURRENCY_MAXIMUM_CAPACITY_REACHED"), SimpleMessagePopup.Get().transform.Find("message_text").GetComponent<Text>().text);
        }

        // B31: the bought rations pay their HC once per server day, shown flying to the status bar; a second collect the same day pays nothing.
        [Fact]
        public void ArmySurplusPaysOncePerDay()
        {
            GameData data = Boot(0, 0);
            CurrencyScreens();
            ArmySurplusShopItemDataHandler rations = data.PurchaseDataHandler._ArmySurplusShopItemDataHandler;
            // The reward can only be collected once the rations are bought.
            rations.ExecutePurchase();
            Assert.Equal(135, rations.CollectReward(UIRoot.Get().transform));
            Assert.Equal(135, data.PlayerDataHandler.HardCurrency);
            Assert.True(GainedCurrencyAnimScreen.Get().IsOpenedOrOpening);
            // The second collect on the same day returns 0 and pays nothing, and a wait until the
            // next collect is reported.
            Assert.Equal(0, rations.CollectReward(UIRoot.Get().transform));
            Assert.True(rations.TimeToNextCollect() > 0);
        }

        // A48: after mission 1.4 has a star the base offers the gratitude reward once; claiming pays it and saves the claimed flag.
        [Fact]
        public void GratitudeRewardIsClaimedOnce()
        {
            GameData data = Boot(0, 0);
            // The star is set before the base scene loads, so the base sees the condition when it
            // checks for the reward.
            data.MissionDatabaseHandler.FindMissionData("1.4").SetPlayerStarResult(1);
            BaseScene();
            SoundManager();
            Create<GameplayEventLogger>();
            var popup = Screen<GrattitudePopupScreen>("claim_button:Button", "header_label:Text", "currency_values:CurrencyValuesGUI");
            // One frame lets the base controller run its check and open the popup.
            EngineLoop.Step();
            Assert.True(popup.IsOpenedOrOpening);

            popup.transform.Find("claim_button").GetComponent<Button>().onClick.Invoke();
            Assert.False(popup.IsOpenedOrOpening);
            // The claim pays 500 coins, 500 scrap and 10 HC.
            Assert.Equal((500, 500, 10), (data.PlayerDataHandler.Coins, data.PlayerDataHandler.Resources, data.PlayerDataHandler.HardCurrency));
            Assert.Equal("1", PlayerPrefs.GetString("GrattitudeRewardClaimed"));
            // Object.Destroy takes effect only after the frame, so a step runs before the
            // controller is created again; the new controller repeats the check, and the saved
            // flag keeps the popup closed.
            UnityEngine.Object.Destroy(MilitaryBaseController.Get().gameObject);
            EngineLoop.Step();
            Create<MilitaryBaseController>();
            EngineLoop.Step();
            Assert.False(popup.IsOpenedOrOpening);
        }
    }
}
