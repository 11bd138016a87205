using System.Collections.Generic;
using System.Linq;
using DalviVex;
using Our;
using Our.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.ScreenTests;

namespace Game.Tests
{
    public class ShopTests : EngineTest
    {
        // The meta scene with the confirm box and the warning popup; the shipped data trades coins for HC at 100 to 1.
        static PlayerDataHandler Shop(int hardCurrency, out MessageBoxScreen box, out SimpleMessagePopup popup)
        {
            var root = BuildMetaScene(hardCurrency, out PlayerDataHandler player);
            box = AddScreen<MessageBoxScreen>(root, new[] { "confirm_button:Button", "cancel_button:Button", "message_text:Text", "message_icon_image:Image" });
            popup = AddScreen<SimpleMessagePopup>(root, new[] { "message_text:Text" });
            EngineLoop.RunFrames(2);
            return player;
        }

        static GameObject Node(Transform parent, string name, params System.Type[] types)
        {
            var go = new GameObject(name, types.Length > 0 ? types : new[] { typeof(RectTransform) });
            go.transform.SetParent(parent, false);
            return go;
        }

        // C65, D41: the coins info button opens the popup over itself, showing the storage and the HC price of a full refill.
        [Fact]
        public void CurrencyInfoPopupOpensAtItsButton()
        {
            // With 20 HC and the 100-to-1 rate, the full refill of 1 000 coins is affordable at 10
            // HC.
            var player = Shop(20, out MessageBoxScreen box, out _);
            var popupObject = new GameObject("info_popup", typeof(RectTransform));
            // Kept inactive while its parts and components are added, so InfoPopup and the data
            // component wake together at SetActive(true), with every named child already in place.
            popupObject.SetActive(false);
            popupObject.transform.SetParent(Object.FindObjectOfType<UIRoot>().transform, false);
            ((RectTransform)popupObject.transform).sizeDelta = new Vector2(800, 600);
            Node(popupObject.transform, "close_button", typeof(Button));
            Node(popupObject.transform, "indicator_target");
            var data = Node(popupObject.transform, "data_component");
            foreach (string id in new[] { "header_label", "description_label", "storage_capacity_label", "protected_by_vault_label", "refill_hc_cost" }) Node(data.transform, id, typeof(Text));
            Node(data.transform, "highlight_image", typeof(Image));
            Node(data.transform, "refill_button", typeof(Button));
            Node(data.transform, "refill_disabled_root");
            data.AddComponent<InfoPopupGuiDataCurrency>();
            var popup = popupObject.AddComponent<InfoPopup>();
            popupObject.SetActive(true);
            var buttonObject = new GameObject("coins_info", typeof(RectTransform));
            // A sibling of the popup under the same UI root, so the target's size and anchored
            // position can be compared as copied onto the popup's indicator.
            buttonObject.transform.SetParent(popupObject.transform.parent, false);
            Node(buttonObject.transform, "info_popup_button", typeof(Button));
            var target = (RectTransform)Node(buttonObject.transform, "info_popup_target_transform").transform;
            target.sizeDelta = new Vector2(40, 20);
            target.anchoredPosition = new Vector2(100, 50);
            // Added after its children exist; on an active object Awake runs inside AddComponent
            // and looks its parts up by name.
            var info = buttonObject.AddComponent<InfoPopupButtonCurrency>();
            // The private popup data is read by reflection and given a header and description, so
            // the popup has text to localise.
            var popupData = (InfoPopupGuiDataCurrency.CurrencyData)Get(info, "_InfoPopupData");
            popupData._Header = new LocalisedString("COINS");
            popupData._Description = new LocalisedString("COINS_INFO");
            EngineLoop.RunFrames(2);

            buttonObject.transform.Find("info_popup_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.True(popup.IsOpenedOrOpening);
            var indicator = (RectTransform)popupObject.transform.Find("indicator_target");
            // The indicator takes the clicked button's target rect as is: the same 40×20 size at
            // (100, 50).
            Assert.Equal(new Vector2(40, 20), indicator.sizeDelta);
            Assert.Equal(new Vector2(100, 50), indicator.anchoredPosition);
            // The storage of 1 000, printed with a space between the thousands.
            Assert.Equal("1 000", data.transform.Find("storage_capacity_label").GetComponent<Text>().text);
            // A refill of 1 000 coins from none, at 100 coins per HC, costs 10 HC.
            Assert.Equal("10", data.transform.Find("refill_hc_cost").GetComponent<Text>().text);

            // D41: the refill button fills the coins to the storage for that price, after the confirm box.
            data.transform.Find("refill_button").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(1);
            Child<Button>(box, "confirm_button").onClick.Invoke();
            // 20 - 10 = 10 HC left, and the coins stand at the full storage.
            Assert.Equal((1000, 10), (player.Coins, player.HardCurrency));
            // The storage is full, so a refill now costs nothing.
            Assert.Equal("0", data.transform.Find("refill_hc_cost").GetComponent<Text>().text);
        }

        // B32: a build short of coins prompts to buy the missing coins for HC; Purchase buys them, pays the build and closes the prompt.
        [Fact]
        public void PurchasePromptBuysMissingCoinsForHardCurrency()
        {
            var player = Shop(20, out _, out _);
            var prompt = GamePurchaseMessageBoxScreen.Get();
            // Null means the callback has not run yet, as distinct from a refused purchase.
            bool? paid = null;

            GamePurchaseManager.Get().PurchaseForSoftCurrency(new SoftCurrency { _Coins = 300 }, result => paid = result);
            EngineLoop.RunFrames(1);
            Assert.True(prompt.IsOpenedOrOpening);
            // The 300 missing coins at 100 to 1 cost 3 HC.
            Assert.Equal("3", Child<Text>(prompt, "purchase_button_label").text);
            Assert.Null(paid);

            Child<Button>(prompt, "purchase_button").onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.True(paid);
            // 20 - 3 = 17 HC; the 300 coins bought are spent straight away on the build, which
            // leaves none.
            Assert.Equal(17, player.HardCurrency);
            Assert.Equal(0, player.Coins);
            Assert.False(prompt.IsOpenedOrOpening);
        }
    
        // A card or indicator as its prefab holds it: named children with their components.
        static GameObject Prefab<T>(Transform parent, params (string, System.Type)[] ids) where T : Component
        {
            // Named after its component type.
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            foreach (var id in ids) Node(go.transform, id.Item1, id.Item2);
            // With no parent the object stays at the scene root and serves as a prefab template.
            if (parent != null) go.transform.SetParent(parent, false);
            // Added last, so its Awake, run inside AddComponent on an active object, finds the
            // named children.
            go.AddComponent<T>();
            return go;
        }

        // The shop screen as its prefab holds it under the UI root: its categories (Resources, Packages), the cost indicators,
        // and a card made in the editor for each item, the Army Surplus pack's and the given packs' (sold for HC).
        static ShopScreen BuildShop(out GameObject card, params ShopItemRelativeSCForHC[] packs)
        {
            Create<Cloud>();
            var skus = ScriptableObject.CreateInstance<SKUData>();
            // The Army Surplus SKU, shown with its default real-money price (4.99€ below).
            Set(skus, "_SKUs", new List<IAPManager.SKUItemData> { new IAPManager.SKUItemData { _SkuGameCode = "daily_rations_for_30_days", _DefaultRealMoneyCost = 4.99f } });
            Set(Create<IAPManager>(), "_SkuData", skus);
            var screenObject = new GameObject("shop", typeof(RectTransform));
            // Inactive until every field is set by reflection, so ShopScreen's Awake and OnEnable
            // see the finished prefab.
            screenObject.SetActive(false);
            screenObject.transform.SetParent(Object.FindObjectOfType<UIRoot>().transform, false);
            foreach (var id in new[] { ("close_screen_button", typeof(Button)), ("category_buttons_parent", typeof(RectTransform)), ("scroll_rect_with_items", typeof(ScrollRect)) }) Node(screenObject.transform, id.Item1, id.Item2);
            var items = Node(screenObject.transform, "item_buttons_parent");
            var parts = new[] { ("item_button", typeof(Button)), ("item_name_text", typeof(Text)), ("cost_indicator_parent", typeof(RectTransform)), ("reward_text", typeof(Text)),
                ("bonus_indicator_root", typeof(RectTransform)), ("bonus_indicator_percentage", typeof(Text)), ("best_value_indicator_root", typeof(RectTransform)) };
            card = Prefab<ShopScreenArmySurplusDataGui>(items.transform, parts.Concat(new[] { ("enable_when_running_parent", typeof(RectTransform)), ("collecting_day_text", typeof(Text)) }).ToArray());
            // Filled with the running day and the pack's length, as in "DAY 1/30".
            Set(card.GetComponent<ShopScreenArmySurplusDataGui>(), "_CollectingDayString", new LocalisedString("DAY {0}/{1}"));
            var cards = new List<GameObject> { card };
            // One generic card per HC pack, following the Army Surplus card.
            foreach (var pack in packs) cards.Add(Prefab<ShopScreenImmediateResourceDataGui>(items.transform, parts));
            var shop = screenObject.AddComponent<ShopScreen>();
            // One button per card, in card order: the Army Surplus card first, then the packs in
            // the order given.
            Set(shop, "_ItemButtons", cards.ConvertAll(c => c.AddComponent<ShopScreenItemButtom>()));
            Set(shop, "_ItemDataRelativeSCForHC", new List<ShopItemRelativeSCForHC>(packs));
            Set(shop, "_MoneyCostIndicatorPrefab", Prefab<ShopScreenMoneyCostIndicator>(null, ("value_text", typeof(Text))).GetComponent<ShopScreenMoneyCostIndicator>());
            Set(shop, "_HardCurrencyCostIndicatorPrefab", Prefab<ShopScreenHardCurrencyCostIndicator>(null, ("value_text", typeof(Text))).GetComponent<ShopScreenHardCurrencyCostIndicator>());
            Set(shop, "_CategoryButtonPrefab", Prefab<ShopScreenCategoryButton>(null, ("animator", typeof(Animator)), ("image", typeof(Image)), ("new_items_count_text", typeof(Text)), ("button", typeof(Button))).GetComponent<ShopScreenCategoryButton>());
            Set(shop, "_ShopScreenCategoryButtonsData", new List<ShopScreenCategoryButton.Data> { new ShopScreenCategoryButton.Data { _Category = ShopItemCategory.Resources }, new ShopScreenCategoryButton.Data { _Category = ShopItemCategory.Packages } });
            screenObject.SetActive(true);
            return shop;
        }

        // C44, B29, B30: the shop shows a coin pack sized to half the storage (amount, HC cost); a click asks first, and the confirm
        // adds the coins and spends the HC; once the HC left is short of its price, a click is refused with the warning, asking nothing.
        [Fact]
        public void ShopSellsCoinPackForHardCurrency()
        {
            var player = Shop(7, out MessageBoxScreen box, out SimpleMessagePopup popup);
            // Half of the 1 000 storage: 500 coins, which at 100 to 1 cost 5 HC.
            var shop = BuildShop(out _, new ShopItemRelativeSCForHC(0.5f, SoftCurrencyType.Coins));
            EngineLoop.RunFrames(2);
            shop.OpenScreen();
            EngineLoop.RunFrames(2);
            var card = shop.GetComponentInChildren<ShopScreenImmediateResourceDataGui>().transform;
            Assert.True(card.gameObject.activeSelf);
            Assert.Equal("500", Child<Text>(card, "reward_text").text);
            Assert.Equal("5", card.GetComponentInChildren<ShopScreenHardCurrencyCostIndicator>().GetComponentInChildren<Text>().text);
            Assert.False(card.Find("bonus_indicator_root").gameObject.activeSelf);

            Child<Button>(card, "item_button").onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.True(box.IsOpenedOrOpening);
            Assert.Equal(7, player.HardCurrency);
            Child<Button>(box, "confirm_button").onClick.Invoke();
            EngineLoop.RunFrames(1);
            // 7 - 5 = 2 HC left.
            Assert.Equal((500, 2), (player.Coins, player.HardCurrency));
            Assert.False(popup.IsOpenedOrOpening);

            // 2 HC is short of the 5 HC price, so the warning opens instead of the confirm box and
            // nothing changes.
            Child<Button>(card, "item_button").onClick.Invoke();
            EngineLoop.RunFrames(1);
            Assert.True(popup.IsOpenedOrOpening);
            Assert.False(box.IsOpenedOrOpening);
            Assert.Equal((500, 2), (player.Coins, player.HardCurrency));
        }

        // C44, C45: the shop opens on the Resources category with the Army Surplus card; with no store it can't be bought;
        // once running, the card shows its day and the HUD indicator offers the day's HC.
        [Fact]
        public void ShopShowsArmySurplusCardAndItsDay()
        {
            var player = Shop(0, out MessageBoxScreen box, out _);
            var root = Object.FindObjectOfType<UIRoot>();
            var shop = BuildShop(out GameObject card);
            var screenObject = shop.gameObject;
            var hud = Prefab<ArmySurplusCollectRewardIndicator>(null, ("collect_army_surplus_reward_indicator", typeof(RectTransform)));
            EngineLoop.RunFrames(2);

            shop.OpenScreen();
            EngineLoop.RunFrames(2);
            Assert.True(card.activeSelf);
            Assert.Equal("4.99€", card.GetComponentInChildren<ShopScreenMoneyCostIndicator>().GetComponentInChildren<Text>().text);
            Assert.False(card.transform.Find("enable_when_running_parent").gameObject.activeSelf);
            Assert.False(hud.transform.Find("collect_army_surplus_reward_indicator").gameObject.activeSelf);
            // The second category button belongs to Packages, the second category data; the Army
            // Surplus card is hidden there. The first button brings back Resources.
            Child<Button>(screenObject.transform.Find("category_buttons_parent").GetChild(1), "button").onClick.Invoke();
            Assert.False(card.activeSelf);
            Child<Button>(screenObject.transform.Find("category_buttons_parent").GetChild(0), "button").onClick.Invoke();

            // Bought for real money with no store client, the purchase is refused after the confirm, with a warning.
            Child<Button>(card.transform, "item_button").onClick.Invoke();
            EngineLoop.RunFrames(1);
            Child<Button>(box, "confirm_button").onClick.Invoke();
            EngineLoop.RunFrames(1);
            // The same box is reused to show the warning in place of the confirm question.
            Assert.Equal(Localisation.Get().GetString("IAP_NOT_INITIALIZED"), Child<Text>(box, "message_text").text);
            Assert.False(GameData.Get().PurchaseDataHandler._ArmySurplusShopItemDataHandler.IsRunning());

            // Bought (the store is stood in by the saved start of the pack), it runs on its first day.
            GameSaveController.Get().SetDouble("ArmySurplusEffect/StartTime", GameDataTimer.GetServerTimestamp() - 3600);
            // Called after the save is written, so the handler picks up that start time.
            GameData.Get().PurchaseDataHandler.InitializeNotRunning();
            EngineLoop.RunFrames(2);
            Assert.True(card.transform.Find("enable_when_running_parent").gameObject.activeSelf);
            Assert.Equal("DAY 1/30", card.transform.Find("collecting_day_text").GetComponent<Text>().text);
            Assert.True(hud.transform.Find("collect_army_surplus_reward_indicator").gameObject.activeSelf);

            // C45: a click on the HUD indicator pays the day's HC, flying to the status bar, and the indicator hides until the next day.
            DataTests.SoundManager();
            Create<GameplayEventLogger>();
            // The root stays inactive while the status bar and the currency animation are built,
            // so their components wake only once every part exists.
            root.gameObject.SetActive(false);
            BuildingScreenTests.StatusBar(root.gameObject);
            var anim = BuildingScreenTests.CurrencyAnim(root.gameObject);
            root.gameObject.SetActive(true);
            root.GetComponentInChildren<PlayerStatusBarScreen>().OpenScreen();
            EngineLoop.RunFrames(2);
            hud.GetComponent<ArmySurplusCollectRewardIndicator>().OnClickedOnIndicator();
            EngineLoop.RunFrames(1);
            // The player started with 0 HC, so 135 is one day's payout.
            Assert.Equal(135, player.HardCurrency);
            Assert.True(anim.IsOpenedOrOpening);
            Assert.False(hud.transform.Find("collect_army_surplus_reward_indicator").gameObject.activeSelf);
        }

        // C45: a pack started more than 30 days ago has ended: the HUD indicator stays hidden and a click pays nothing.
        [Fact]
        public void ExpiredArmySurplusPaysNothing()
        {
            var player = Shop(0, out _, out _);
            Create<Cloud>();
            // 31 days of 86 400 seconds each puts the start past the pack's 30 days.
            GameSaveController.Get().SetDouble("ArmySurplusEffect/StartTime", GameDataTimer.GetServerTimestamp() - 31 * 86400);
            GameData.Get().PurchaseDataHandler.InitializeNotRunning();
            var hud = Prefab<ArmySurplusCollectRewardIndicator>(null, ("collect_army_surplus_reward_indicator", typeof(RectTransform)));
            EngineLoop.RunFrames(2);
            Assert.False(hud.transform.Find("collect_army_surplus_reward_indicator").gameObject.activeSelf);

            hud.GetComponent<ArmySurplusCollectRewardIndicator>().OnClickedOnIndicator();
            // Nothing is paid; the player started with 0 HC.
            Assert.Equal(0, player.HardCurrency);
            Assert.False(GameData.Get().PurchaseDataHandler._ArmySurplusShopItemDataHandler.IsRunning());
        }
}
}
