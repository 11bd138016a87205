using System.Collections.Generic;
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
        public override void Dispose()
        {
            base.Dispose();
            ClearGameData();
        }

        // The meta scene with the confirm box and the warning popup; coins trade for HC at 100 to 1.
        static PlayerDataHandler Shop(int hardCurrency, out MessageBoxScreen box, out SimpleMessagePopup popup)
        {
            var root = BuildMetaScene(hardCurrency, out PlayerDataHandler player);
            var coins = new CurrencyConversionData();
            Set(coins, "_Plateaus", new List<CurrencyConversionData.Plateau> { new CurrencyConversionData.Plateau(100000, 1000) });
            object trade = Get(player, "_SoftCurrencyToHardCurrencyTradeConfig");
            Set(trade, "_Coins", coins);
            Set(trade, "_Resources", coins);
            box = AddScreen<MessageBoxScreen>(root, new[] { "confirm_button:Button", "cancel_button:Button", "message_text:Text", "message_icon_image:Image" });
            popup = AddScreen<SimpleMessagePopup>(root, new[] { "message_text:Text" });
            EngineLoop.RunFrames(2);
            return player;
        }

        // B29, B30: a coin pack sized to half the storage asks first, then adds the coins and spends its HC price.
        [Fact]
        public void CoinPackIsBoughtForHardCurrencyAfterConfirm()
        {
            var player = Shop(20, out MessageBoxScreen box, out SimpleMessagePopup popup);
            var pack = new ShopItemRelativeSCForHC(0.5f, SoftCurrencyType.Coins);
            Assert.Equal(500, (int)pack.Reward);
            Assert.Equal(5, (int)pack.ItemCost);

            GameData.Get().PurchaseDataHandler.MakePurchase(pack);
            EngineLoop.RunFrames(1);
            Assert.True(box.IsOpenedOrOpening);
            Assert.Equal(20, player.HardCurrency);

            Child<Button>(box, "confirm_button").onClick.Invoke();
            Assert.Equal(500, player.Coins);
            Assert.Equal(15, player.HardCurrency);
            Assert.False(popup.IsOpenedOrOpening);
        }

        // B29: without enough HC the purchase is refused with a warning; nothing is asked or spent.
        [Fact]
        public void PurchaseWithoutEnoughHardCurrencyIsRefused()
        {
            var player = Shop(2, out MessageBoxScreen box, out SimpleMessagePopup popup);

            GameData.Get().PurchaseDataHandler.MakePurchase(new ShopItemRelativeSCForHC(0.5f, SoftCurrencyType.Coins));
            EngineLoop.RunFrames(1);
            Assert.True(popup.IsOpenedOrOpening);
            Assert.False(box.IsOpenedOrOpening);
            Assert.Equal(0, player.Coins);
            Assert.Equal(2, player.HardCurrency);
        }
    }
}
