using System;
using DalviVex;
using Newtonsoft.Json.Linq;
using Our;
using Our.UI;
using Quanolix.Utility;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.EmplacementTests;

namespace Game.Tests
{
    /// <summary>
    /// Each test gets its own cloud server. xUnit builds a new instance per test, so the server,
    /// the environment setting and the cleared singleton never carry over between tests.
    /// </summary>
    public class PvpTests : EngineTest
    {
        readonly CloudServer.Server _Server = new CloudServer.Server();

        public PvpTests()
        {
            _Server.Start();
            // This runs before anything below talks to the cloud, so every request goes to this
            // test's server rather than one left by an earlier test.
            Environment.SetEnvironmentVariable(QuanolixCloud.ServerSetting, _Server.Address);
            // This clears the non-public static CloudMultiplayer._Instance. An instance kept from
            // an earlier test would otherwise be reused with the state of that test.
            typeof(CloudMultiplayer).GetField("_Instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        }

        public override void Dispose()
        {
            // The scene and its objects are torn down before the server stops.
            base.Dispose();
            _Server.Dispose();
        }

        internal static void Send(CloudGameMessage.Type type, object data)
        {
            // The result starts as ERROR, so the wait only succeeds once the callback reports OK.
            // A failing or missing callback fails the assertion.
            GCRetCode result = GCRetCode.ERROR;
            new CloudGameMessage(type, data, (t, code, d) => result = code).Send();
            Assert.True(ScreenTests.Wait(() => result == GCRetCode.OK));
        }

        internal static void SignIn(string id, GCLogInType type = GCLogInType.DEVICEID)
        {
            GCRetCode result = GCRetCode.ERROR;
            CloudUserRequest.CreateOrAuthenticate(type, id, null, code => result = code);
            Assert.True(ScreenTests.Wait(() => result == GCRetCode.OK));
        }

        // The military base scene on the cloud: a defender whose saved layout (if any) holds a mine, the attacker signed
        // in with its cloud save (starting with the given coins; the next opponent costs 50), the game and rate-me
        // controllers, the base's screens and the fade screen under the UI root, the base and editor controllers
        // over an 8x3 grid.
        internal static TrapMineDataHandler Base(string defenderGrid, int coins)
        {
            Create<App>();
            GCRetCode init = GCRetCode.ERROR;
            Create<Cloud>().Initalise(code => init = code);
            Assert.True(ScreenTests.Wait(() => init == GCRetCode.INITIALISED));
            Cloud.Get().gameObject.AddComponent<CloudGameMessageQueue>();
            // The order matters: the save data is written under the defender's account, then the
            // defender logs out before the attacker signs in. Matchmaking for the attacker can
            // then find it.
            SignIn("defender");
            // The 300 coins saved here are what the preview shows as gained coins and what the won
            // battle brings back.
            Send(CloudGameMessage.Type.SetSaveData, JObject.FromObject(new { _Data = new JObject { ["DEFENSE_GRID_EMPLACEMENTS"] = defenderGrid, ["PlayerData/SoftCurrency"] = 300, ["Emplacement/TrapMine/Level"] = 1, ["Workshop/BuildingLevel"] = 1 } }));
            GCRetCode logout = GCRetCode.ERROR;
            CloudUserRequest.LogOut(code => logout = code);
            Assert.True(ScreenTests.Wait(() => logout == GCRetCode.OK));
            SignIn("attacker");
            TrapMineDataHandler mine = MineData();
            Object.DontDestroyOnLoad(mine.SpawnPrefab.transform.parent.gameObject); // an asset, outliving scenes
            // The attacker's start coins are set before Data() runs.
            GameData.Get().PlayerDataHandler._StartValues._SoftCurrency._Coins = coins;
            Data();
            Set(GameSaveController.Get(), "_UseOfflineSave", false); // the save read, the matches played online
            Create<GameController>();
            Create<RateApplicationController>();
            Create<GamePurchaseManager>();
            Create<GameplayEventLogger>();

            GameObject preview = BootTests.Screen("DefenseEditorPreviewOpponentScreen", "CancelPreviewButton:Button", "StartBattleButton:Button", "NextOpponentButton:Button", "OpponentLevelText:Text",
                "OpponentNameText:Text", "OpponentVictoryPointsText:Text", "NextButtonPriceText:Text", "PreviewTimeRemainingText:Text", "GainedCoinsText:Text", "GainedScrapText:Text", "GainedPointsText:Text");
            preview.AddComponent<NewRequiredComponentsWithID>();
            preview.AddComponent<DefenseEditorPreviewOpponentScreen>();
            GameObject box = BootTests.Screen("MessageBoxScreen", "confirm_button:Button", "cancel_button:Button", "message_text:Text", "message_icon_image:Image");
            box.AddComponent<MessageBoxScreen>();
            GameObject purchase = BootTests.Screen("GamePurchaseMessageBoxScreen", "animator:Animator", "header_label:Text", "message_label:Text", "item_icon:Image", "purchase_button:Button", "purchase_button_label:Text", "close_button:Button");
            purchase.AddComponent<GamePurchaseMessageBoxScreen>();
            GameObject bar = BootTests.Screen("DefenseEditorStatusBarScreen", "command_points:Text", "power_map_checkbox:Toggle", "defense_editor_label:Text");
            bar.AddComponent<NewRequiredComponentsWithID>();
            bar.AddComponent<DefenseEditorStatusBarScreen>();
            GameObject edit = BootTests.Screen("DefenseEditorEditScreen", "SpawnButtonsScrollRect:ScrollRect", "LeftScrollButton:Button", "RightScrollButton:Button");
            edit.AddComponent<NewRequiredComponentsWithID>();
            edit.AddComponent<DefenseEditorEditScreen>();
            GameObject control = BootTests.Screen("MilitaryBaseControllScreen");
            control.AddComponent<MilitaryBaseControllScreen>();
            GameObject actions = BootTests.Screen("MilitaryBaseActionButtonsScreen");
            actions.AddComponent<MilitaryBaseActionButtonsScreen>();
            GameObject status = BootTests.Screen("PlayerStatusBarScreen");
            status.AddComponent<PlayerStatusBarScreen>();
            GameObject settings = BootTests.Screen("SettingsScreen");
            settings.AddComponent<SettingsScreen>();
            BootTests.Gui(preview, box, purchase, bar, edit, control, actions, status, settings).SetActive(true);

            Create<MilitaryBaseController>();
            Create<DefenseEditorController>();
            Scene(8, 3).gameObject.AddComponent<DefenseGrid>();
            // These two frames let the newly created controllers and the grid run before the test
            // drives them.
            EngineLoop.RunFrames(2);
            return mine;
        }

        // A27, D25: switching the base to the opponent preview fades out, finds the defender by matchmaking and
        // previews it: its loot on the preview screen, its mine on the grid, the preview counting down.
        [Fact]
        public void OpponentPreviewFindsTheDefenderAndShowsItsBase()
        {
            // The grid string "TrapMine 2 1 " places the mine on cell [2, 1], which the asserts
            // below check.
            Base("TrapMine 2 1 ", 100);
            var preview = DefenseEditorPreviewOpponentScreen.Get();

            MilitaryBaseController.Get().BaseMode = MilitaryBaseController.MilitaryBaseMode.OpponentDefensePreview;
            Assert.True(ScreenTests.Wait(() => preview.IsOpenedOrOpening));
            Assert.Equal("300", ScreenTests.Child<Text>(preview, "GainedCoinsText").text);
            EngineLoop.RunFrames(2);
            Assert.True(CombatSceneController.Get().ActiveGrid.Cells[2, 1].HasTrap());
            // Below 30 seconds shows that the countdown has started.
            Assert.True(preview.PreviewTimeRemainingSeconds < 30);
        }

        // The multiplayer combat scene: its controller over an 8x3 grid holding the defense, the gate to destroy,
        // the mission controller and the cloud session keeper.
        internal static void CombatScene()
        {
            var scene = new GameObject("combat");
            scene.AddComponent<ActionCentral>();
            scene.AddComponent<MultiplayerCombatSceneController>();
            scene.AddComponent<CombatSceneDelegates>();
            scene.AddComponent<MissionController>();
            scene.AddComponent<CloudGameController>();
            Create<TrapManager>();
            Create<EffectsManager>();
            var gate = new GameObject("gate");
            gate.AddComponent<DestructableObjective>();
            gate.AddComponent<TimedObjective>();
            gate.AddComponent<DestroyGateObjective>();
            GridTests.MakeGrid(8, 3).gameObject.AddComponent<DefenseGrid>();
        }

        // D25, A28: the battle button starts the match with the previewed defender and fades to the multiplayer
        // combat scene, which lays out the defender's mine; the battle won with the gate destroyed is reported and the
        // server's result brings all the defender's coins (it has no lootable object).
        [Fact]
        public void BattleAgainstThePreviewedOpponentIsReportedWon()
        {
            Base("TrapMine 2 1 ", 100);
            // Scene index 2, "combat_multiplayer", is built by CombatScene. The fade after the
            // battle button therefore has a scene to load.
            EngineLoop.RegisterScene(2, "combat_multiplayer", CombatScene);
            var preview = DefenseEditorPreviewOpponentScreen.Get();
            MilitaryBaseController.Get().BaseMode = MilitaryBaseController.MilitaryBaseMode.OpponentDefensePreview;
            Assert.True(ScreenTests.Wait(() => preview.IsOpenedOrOpening));

            ScreenTests.Child<Button>(preview, "StartBattleButton").onClick.Invoke();
            Assert.True(ScreenTests.Wait(() => MultiplayerCombatSceneController.Get() != null));
            EngineLoop.RunFrames(2);
            var combat = MultiplayerCombatSceneController.Get();
            Assert.False(combat.IsEvaluationOnly);
            Assert.True(combat.ActiveGrid.Cells[2, 1].HasTrap());

            // The gate is damaged before the mission end is reported as won.
            DestroyGateObjective.Get().GetComponent<DestructableObjective>().TakeDamage(100);
            // OnMissionEnd is non-public, so it is called by reflection with a PlayerWon result.
            // This stands in for the mission controller ending the match.
            typeof(MultiplayerCombatSceneController).GetMethod("OnMissionEnd", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(combat, new object[] { MissionEndAction.Create(new EndGameResult { EndState = EndGameResult.EndGameState.PlayerWon }) });
            Assert.True(ScreenTests.Wait(() => combat.ServerBattleResult != null));
            // The 300 coins are all of the defender's saved coins from Base. The expected star
            // count is 3.
            Assert.Equal((300, 3), (combat.ServerBattleResult.coins, combat.ServerBattleResult.stars));
        }

        // A27: when matchmaking finds nobody with a defense, a warning says so, the base goes back to the defense
        // editor and the matchmaking price is refunded.
        [Fact]
        public void MatchmakingWithoutOpponentsWarnsAndRefunds()
        {
            Base("", 100);

            MilitaryBaseController.Get().BaseMode = MilitaryBaseController.MilitaryBaseMode.OpponentDefensePreview;
            Assert.True(ScreenTests.Wait(() => MessageBoxScreen.Get().IsOpenedOrOpening));
            Assert.Equal(MilitaryBaseController.MilitaryBaseMode.BaseDefense, MilitaryBaseController.Get().BaseMode);
            Assert.Equal(150, GameData.Get().PlayerDataHandler.Coins);
            Assert.False(DefenseEditorPreviewOpponentScreen.Get().IsOpenedOrOpening);
        }

        // A27: with the offline save, matchmaking picks its opponents from the shipped debug saves, each with a defense.
        [Fact]
        public void OfflineMatchmakingFindsAShippedDebugOpponent()
        {
            // Only Data() is set up here, with no cloud sign-in, so the offline save is in use.
            Data();
            GCRetCode result = GCRetCode.ERROR;
            System.Collections.Generic.List<CloudMatchmakingPlayer> found = null;
            CloudMultiplayer.Get().FindOpponents((code, players) => (result, found) = (code, players));
            // The result is checked right after the call with no wait, so the offline
            // FindOpponents has to call back before it returns. A deferred callback would leave
            // ERROR.
            Assert.Equal(GCRetCode.OK, result);
            Assert.All(found, p => Assert.Contains(p.PlayerName, new[] { "Rook", "Vale" }));
            Assert.All(found, p => Assert.NotEmpty(p.DefenseGrid));
        }

        // D25: the next opponent is bought for coins and found by a new matchmaking; cancelling goes back to the
        // defense editor.
        [Fact]
        public void NextOpponentCostsCoinsAndCancelLeavesThePreview()
        {
            Base("TrapMine 2 1 ", 120);
            var preview = DefenseEditorPreviewOpponentScreen.Get();
            int found = 0;
            // The handler is subscribed before the mode switch, so the first matchmaking is
            // counted as 1.
            MilitaryBaseController.Get().OnMatchmakingFinished += code => found++;
            MilitaryBaseController.Get().BaseMode = MilitaryBaseController.MilitaryBaseMode.OpponentDefensePreview;
            // Waiting for the first matchmaking to finish means the count of 2 below can only come
            // from the next-opponent button.
            Assert.True(ScreenTests.Wait(() => preview.IsOpenedOrOpening && found == 1));
            Assert.Equal("50", ScreenTests.Child<Text>(preview, "NextButtonPriceText").text);

            ScreenTests.Child<Button>(preview, "NextOpponentButton").onClick.Invoke();
            // The start of 120 coins, less the 50 shown as the next-opponent price, leaves 70.
            Assert.Equal(70, GameData.Get().PlayerDataHandler.Coins);
            Assert.True(ScreenTests.Wait(() => found == 2));

            ScreenTests.Child<Button>(preview, "CancelPreviewButton").onClick.Invoke();
            Assert.True(ScreenTests.Wait(() => !preview.IsOpenedOrOpening));
            Assert.Equal(MilitaryBaseController.MilitaryBaseMode.BaseDefense, MilitaryBaseController.Get().BaseMode);
        }
    }
}
