using Our;
using Our.UI;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.EmplacementTests;

namespace Game.Tests
{
    public class ControlBarTests : EngineTest
    {
        readonly CloudServer.Server _Server = new CloudServer.Server();

        public ControlBarTests()
        {
            _Server.Start();
            System.Environment.SetEnvironmentVariable(DalviVex.QuanolixCloud.ServerSetting, _Server.Address);
            // The cached instance is cleared so the next use is built against the local server's
            // address.
            typeof(CloudMultiplayer).GetField("_Instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        }

        public override void Dispose()
        {
            base.Dispose();
            _Server.Dispose();
        }

        // The base's control bar as its prefab holds it, in place of the childless one of PvpTests.Base: its buttons,
        // their price labels, the defense editor controls' parent and the faded base controls, with the scene's
        // restrictive screens watcher. The childless bar's Start stopped after listening for the workshop: that goes too.
        static MilitaryBaseControllScreen Bar()
        {
            GameData.Get().WorkshopBuildingDataHandler._OnBuildingLevelChanged = null;
            Create<RestrictiveScreensWatcher>();
            GameObject old = MilitaryBaseControllScreen.Get().gameObject;
            Transform root = old.transform.parent;
            // Destroyed at once and its instance cleared, so the new bar becomes the screen's
            // instance.
            Object.DestroyImmediate(old);
            typeof(MilitaryBaseControllScreen).GetField("_Instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            // Each entry is a child's name and the component type it carries.
            GameObject bar = BootTests.Screen("MilitaryBaseControllScreen", "DefenseMapButton:Button", "ShopButton:Button", "BaseMapButton:Button", "SaveButton:Button", "ClearButton:Button",
                "EvaluateButton:Button", "StartBattleButton:Button", "StartBattleButtonPrice:Text", "EvaluateBattleButtonPrice:Text", "DefenseEditorUIParent:RectTransform");
            new GameObject("BaseControlsAlphaTransition", typeof(AlphaScreenTransition)).transform.SetParent(bar.transform, false);
            bar.transform.SetParent(root, false);
            var screen = bar.AddComponent<MilitaryBaseControllScreen>();
            bar.SetActive(true);
            EngineLoop.RunFrames(2);
            return screen;
        }

        // The workshop built, the defense editor button shows and a press on it enters the editor once the fade is over.
        static void EnterEditor(MilitaryBaseControllScreen bar)
        {
            // Level 1 marks the workshop as built.
            typeof(BuildingDataHandlerBase).GetProperty("BuildingLevel").SetValue(GameData.Get().WorkshopBuildingDataHandler, 1);
            Press(bar, "DefenseMapButton");
            Assert.True(ScreenTests.Wait(() => ScreenTests.Child<RectTransform>(bar, "DefenseEditorUIParent").gameObject.activeSelf));
        }

        static void Press(Component screen, string button)
        {
            ScreenTests.Child<Button>(screen, button).onClick.Invoke();
            EngineLoop.RunFrames(2);
        }

        // B12: the defense editor button shows once the workshop is built and enters the editor; a mine placed is
        // saved, clearing empties the grid, and going back asks whether to save the change before leaving the editor.
        [Fact]
        public void EditorSavesClearsAndAsksToSaveOnTheWayBack()
        {
            TrapMineDataHandler mine = PvpTests.Base("", 100);
            var bar = Bar();
            Assert.False(ScreenTests.Child<Button>(bar, "DefenseMapButton").gameObject.activeSelf);
            EnterEditor(bar);
            Assert.Equal(MilitaryBaseController.MilitaryBaseMode.BaseDefense, MilitaryBaseController.Get().BaseMode);
            Assert.False(ScreenTests.Child<Button>(bar, "ShopButton").gameObject.activeSelf);

            TrapManager.SpawnTrap(mine, CombatSceneController.Get().ActiveGrid.Cells[2, 1].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(1);
            Press(bar, "SaveButton");
            // One entry per trap: its name, then x and y, each followed by a space.
            Assert.Equal("TrapMine 2 1 ", GameSaveController.Get().GetString(DefenseGrid._DefenseGridEmplacementsSaveKey, ""));
            Press(bar, "ClearButton");
            Assert.True(CombatSceneController.Get().ActiveGrid.Cells[2, 1].IsEmpty());

            Press(bar, "BaseMapButton");
            Assert.True(MessageBoxScreen.Get().IsOpenedOrOpening);
            Assert.Equal(MilitaryBaseController.MilitaryBaseMode.BaseDefense, MilitaryBaseController.Get().BaseMode);
            Press(MessageBoxScreen.Get(), "confirm_button");
            // The "-" default tells a missing key apart from the empty save written for the
            // cleared grid.
            Assert.Equal("", GameSaveController.Get().GetString(DefenseGrid._DefenseGridEmplacementsSaveKey, "-"));
            Assert.True(ScreenTests.Wait(() => ScreenTests.Child<Button>(bar, "ShopButton").gameObject.activeSelf));
            Assert.Equal(MilitaryBaseController.MilitaryBaseMode.MilitaryBase, MilitaryBaseController.Get().BaseMode);
            Assert.False(ScreenTests.Child<Button>(bar, "SaveButton").gameObject.activeSelf);
        }

        // B12: Start PvP, priced in coins, takes them and (signed in to the cloud) goes on to the opponent preview.
        [Fact]
        public void StartPvpPaysItsCoinsAndPreviewsTheOpponent()
        {
            PvpTests.Base("TrapMine 2 1 ", 100);
            var bar = Bar();
            EnterEditor(bar);
            Assert.Equal("50", ScreenTests.Child<Text>(bar, "StartBattleButtonPrice").text);

            Press(bar, "StartBattleButton");
            // 100 coins less the price of 50.
            Assert.Equal(50, GameData.Get().PlayerDataHandler.Coins);
            Assert.True(ScreenTests.Wait(() => DefenseEditorPreviewOpponentScreen.Get().IsOpenedOrOpening));
            Assert.Equal(MilitaryBaseController.MilitaryBaseMode.OpponentDefensePreview, MilitaryBaseController.Get().BaseMode);
        }

        // B12: with fewer coins than Start PvP costs, its price shows red and a press offers the missing coins for hard
        // currency instead; closing that leaves the player in the editor with the coins untouched.
        [Fact]
        public void StartPvpWithTooFewCoinsOffersThemAndStaysInTheEditor()
        {
            PvpTests.Base("TrapMine 2 1 ", 20);
            var bar = Bar();
            EnterEditor(bar);
            // 20 coins are fewer than the price of 50.
            Assert.Equal(Color.red, ScreenTests.Child<Text>(bar, "StartBattleButtonPrice").color);

            Press(bar, "StartBattleButton");
            Assert.True(GamePurchaseMessageBoxScreen.Get().IsOpenedOrOpening);
            Assert.Equal("1", ScreenTests.Child<Text>(GamePurchaseMessageBoxScreen.Get(), "purchase_button_label").text);
            Press(GamePurchaseMessageBoxScreen.Get(), "close_button");
            Assert.Equal(20, GameData.Get().PlayerDataHandler.Coins);
            Assert.Equal(MilitaryBaseController.MilitaryBaseMode.BaseDefense, MilitaryBaseController.Get().BaseMode);
            Assert.False(DefenseEditorPreviewOpponentScreen.Get().IsOpenedOrOpening);
        }

        // B12: Evaluate defense costs hard currency and loads the multiplayer combat scene against the player's own
        // saved defense, as an evaluation only.
        [Fact]
        public void EvaluateDefensePaysHardCurrencyAndLoadsTheOwnDefense()
        {
            TrapMineDataHandler mine = PvpTests.Base("", 100);
            // The evaluation loads scene 2, so it has to be registered first.
            EngineLoop.RegisterScene(2, "combat_multiplayer", PvpTests.CombatScene);
            var bar = Bar();
            EnterEditor(bar);
            Assert.Equal("1", ScreenTests.Child<Text>(bar, "EvaluateBattleButtonPrice").text);
            TrapManager.SpawnTrap(mine, CombatSceneController.Get().ActiveGrid.Cells[2, 1].GetWorldPos(), Quaternion.identity, 1);
            EngineLoop.RunFrames(1);
            // The evaluation plays the saved defense, so the mine is saved first.
            Press(bar, "SaveButton");

            Press(bar, "EvaluateButton");
            // The price of 1 taken from 50.
            Assert.Equal(49, GameData.Get().PlayerDataHandler.HardCurrency);
            Assert.True(ScreenTests.Wait(() => MultiplayerCombatSceneController.Get() != null));
            EngineLoop.RunFrames(2);
            Assert.True(MultiplayerCombatSceneController.Get().IsEvaluationOnly);
            Assert.True(MultiplayerCombatSceneController.Get().ActiveGrid.Cells[2, 1].HasTrap());
        }
    }
}
