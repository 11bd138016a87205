using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using DalviVex;
using Newtonsoft.Json.Linq;
using Our;
using Our.UI;
using Quanolix.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The cloud client and the game's cloud layer against the server stand-in on a free loopback port.</summary>
    public class CloudTests : EngineTest
    {
        /// <summary>
        /// The code the tests treat as "no reply yet": every wait ends once the callback stores
        /// anything else.
        /// </summary>
        private const GCRetCode None = (GCRetCode)1;
        private readonly CloudServer.Server _Server = new CloudServer.Server();

        public CloudTests()
        {
            // Start comes first so Address holds the server's address before it goes into the
            // environment setting and the cloud is initialised.
            _Server.Start();
            Environment.SetEnvironmentVariable(QuanolixCloud.ServerSetting, _Server.Address);
            GCRetCode init = GCRetCode.ERROR;
            Create<App>();
            Create<Cloud>().Initalise(code => init = code);
            // Every test begins with an initialised cloud; the constructor fails if that takes
            // longer than the wait allows.
            Assert.True(Wait(() => init == GCRetCode.INITIALISED));
        }

        public override void Dispose()
        {
            base.Dispose();
            _Server.Dispose();
        }

        // Steps frames while the worker thread talks to the server.
        private static bool Wait(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
            {
                EngineLoop.Step();
                Thread.Sleep(1);
            }
            return condition();
        }

        private static GCRetCode SignIn(string device)
        {
            GCRetCode result = None;
            CloudUserRequest.CreateOrAuthenticate(GCLogInType.DEVICEID, device, null, code => result = code);
            Assert.True(Wait(() => result != None));
            return result;
        }

        private static object Send(CloudGameMessage.Type type, object data, out GCRetCode code)
        {
            object reply = null;
            GCRetCode result = None;
            new CloudGameMessage(type, data, (t, c, d) => { result = c; reply = d; }).Send();
            Assert.True(Wait(() => result != None));
            code = result;
            return reply;
        }

        // The cloud save as the boot scene holds it: the message queue beside the cloud front, the busy popup under the UI root,
        // and the save controller set to the cloud.
        private static GameSaveController CloudSave()
        {
            Cloud.Get().gameObject.AddComponent<CloudGameMessageQueue>();
            UIRoot root = new GameObject("ui_root", typeof(RectTransform)).AddComponent<UIRoot>();
            GameObject popup = new GameObject("cloud_busy_popup", typeof(RectTransform));
            popup.transform.SetParent(root.transform, false);
            new GameObject("message_text", typeof(Text)).transform.SetParent(popup.transform, false);
            new GameObject("cancel_button", typeof(Button)).transform.SetParent(popup.transform, false);
            popup.AddComponent<CloudBusyPopupScreen>();
            GameObject go = new GameObject("GameSaveController");
            // The controller is created inactive so _UseOfflineSave can be turned off before it
            // activates.
            go.SetActive(false);
            GameSaveController saves = go.AddComponent<GameSaveController>();
            typeof(GameSaveController).GetField("_UseOfflineSave", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(saves, false);
            go.SetActive(true);
            return saves;
        }

        private static JsonSaveData ReadSave(GameSaveController saves)
        {
            JsonSaveData read = null;
            saves.ReadFromCloudStorage((code, data) => read = data);
            Assert.True(Wait(() => read != null));
            return read;
        }

        // D58: the account client creates and signs in a user, keeps a session and stores the user name.
        [Fact]
        public void UserModuleSignsInAndKeepsUserName()
        {
            UserModule users = QuanolixCloud.GetUserModule();
            string name = null, auth = null;
            GCRetCode last = GCRetCode.ERROR;
            users.CreateOrAuthenticate(GCLogInType.GCLogInType_Email, "ann@example.com", null, json => auth = json, (c, m) => last = c);
            Assert.True(Wait(() => users.IsLoggedIn() && last == GCRetCode.OK));
            Assert.Contains("\"sess\"", auth);

            users.SetUserName("Ann", (c, m) => users.GetUserName((key, value) => name = value));
            Assert.True(Wait(() => name != null));
            Assert.Equal("Ann", name);

            last = GCRetCode.ERROR;
            users.CheckSession((c, m) => last = c);
            Assert.True(Wait(() => last == GCRetCode.OK));
        }

        // C49: create-or-sign-in, log out, then sign in again to the same user.
        [Fact]
        public void CloudUserRequestSignsInLogsOutAndSignsInAgain()
        {
            bool authenticated = false;
            Cloud.Get().OnUserAuthenticated += () => authenticated = true;
            Assert.Equal(GCRetCode.OK, SignIn("device-1"));
            Assert.True(authenticated && Cloud.Get().IsAuthenticated());
            string uid = Cloud.Get().AuthenticatedUser.UserID;

            GCRetCode logout = GCRetCode.ERROR;
            CloudUserRequest.LogOut(code => logout = code);
            Assert.True(Wait(() => logout == GCRetCode.OK));
            Assert.False(Cloud.Get().IsAuthenticated());

            GCRetCode auth = GCRetCode.ERROR;
            CloudUserRequest.Authenticate(GCLogInType.DEVICEID, "device-1", null, code => auth = code);
            Assert.True(Wait(() => auth == GCRetCode.OK));
            Assert.Equal(uid, Cloud.Get().AuthenticatedUser.UserID);
        }

        // Error path: signing in while already signed in is refused.
        [Fact]
        public void SigningInTwiceIsAConflict()
        {
            Assert.Equal(GCRetCode.OK, SignIn("device-2"));
            Assert.Equal(GCRetCode.CONFLICT, SignIn("device-2"));
        }

        // Error path: an expired session found by the session check raises the game's session-expired event.
        [Fact]
        public void ExpiredSessionRaisesSessionExpired()
        {
            bool expired = false;
            Cloud.Get().OnSessionExpired += () => expired = true;
            SignIn("device-3");
            // A zero lifetime and a 20 ms sleep put the session signed in above past its lifetime
            // before it is checked.
            _Server.SessionLifetime = TimeSpan.Zero;
            Thread.Sleep(20);
            // The check's code goes to the game's global handler, which is what raises
            // OnSessionExpired.
            QuanolixCloud.GetUserModule().CheckSession((code, message) => Cloud.Get().GlobalEventHandler(code, false));
            Assert.True(Wait(() => expired));
        }

        // A51: a game message goes to the server and its reply comes back; no network short-circuits.
        [Fact]
        public void GameMessageRoundTripAndNoNetwork()
        {
            SignIn("device-4");
            GCRetCode code;
            object reply = Send(CloudGameMessage.Type.Test, new JObject(new JProperty("hello", 7)), out code);
            Assert.Equal(GCRetCode.OK, code);
            Assert.Equal(7, (int)JObject.Parse((string)reply)["hello"]);

            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                Send(CloudGameMessage.Type.Ping, null, out code);
                Assert.Equal(GCRetCode.NoInternetConnection, code);
            }
            finally
            {
                // Reachability is restored in finally because it is static and would leave later
                // tests offline.
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        // B45: queued messages go in one batch; each gets its own reply, in order.
        [Fact]
        public void QueueSendsBatchWithPerMessageReplies()
        {
            SignIn("device-5");
            Create<CloudGameMessageQueue>();
            JToken saved = null;
            bool written = false, finished = false;
            JObject save = new JObject(new JProperty("_Data", new JObject(new JProperty("CommanderLevel", 4))));
            new CloudGameMessage(CloudGameMessage.Type.WriteGameState, save, (t, c, d) => written = c == GCRetCode.OK).Enqueue();
            new CloudGameMessage(CloudGameMessage.Type.ReadGameState, (t, c, d) => saved = (JToken)d).Enqueue();
            CloudGameMessageQueue.Dispatch(() => finished = true);

            Assert.True(Wait(() => finished && saved != null));
            Assert.True(written);
            Assert.Equal(4, (int)saved["_Data"]["CommanderLevel"]);
        }

        // B46: user data set then read back; a key never set answers no data.
        [Fact]
        public void DataRequestSetsAndGetsUserData()
        {
            SignIn("device-6");
            GCRetCode set = GCRetCode.ERROR;
            CloudDataRequest.SetUserData("rank", "major", (key, code) => set = code);
            Assert.True(Wait(() => set == GCRetCode.OK));

            string value = null;
            GCRetCode missing = GCRetCode.ERROR;
            CloudDataRequest.GetUserData("rank", (code, key, data) => value = data);
            CloudDataRequest.GetUserData("medals", (code, key, data) => missing = code);
            // Both requests are awaited together; missing starts at ERROR, so any other answer
            // ends its part of the wait.
            Assert.True(Wait(() => value != null && missing != GCRetCode.ERROR));
            Assert.Equal("major", value);
            Assert.Equal(GCRetCode.NO_DATA, missing);
        }

        // B47: the server's clock, read through the game's request.
        [Fact]
        public void ServerTimeRequestReturnsServerClock()
        {
            GCRetCode result = GCRetCode.ERROR;
            DateTime time = DateTime.MinValue;
            CloudGetServerTimeRequest.Get((code, utc) => { result = code; time = utc; });
            Assert.True(Wait(() => result == GCRetCode.OK));
            // The server runs on this machine, so its clock must fall within 5 s of the local UTC
            // clock.
            Assert.InRange((time - DateTime.UtcNow).TotalSeconds, -5, 5);
        }

        // B48: an opponent from the matchmaking JSON; one without a defense grid is skipped.
        [Fact]
        public void MatchmakingPlayerFromJson()
        {
            JObject json = JObject.Parse("{\"id\":1001,\"name\":\"\",\"score\":12,\"coins\":300,\"grid\":\"g1\",\"levels\":{\"turret\":3}}");
            CloudMatchmakingPlayer player = CloudMatchmakingPlayer.CreateFromJSON(json);
            // The empty name in the JSON comes out as COMMANDER.
            Assert.Equal("COMMANDER", player.PlayerName);
            Assert.Equal(12, player.VictoryPoints);
            Assert.Equal(300, player.GainedCoins);
            Assert.Equal(3, player.EmplacementLevels["turret"]);
            // JSON with no grid gives null, not a player.
            Assert.Null(CloudMatchmakingPlayer.CreateFromJSON(JObject.Parse("{\"id\":1002}")));
        }

        // B49: the receipt payload the server checks; an unpaid purchase is not valid until the store marks it paid.
        [Fact]
        public void ReceiptPayloadIsCheckedByServer()
        {
            SignIn("device-7");
            CloudIAPReceiptData receipt = CloudIAPReceiptData.FromJson(
                new CloudIAPReceiptData(CloudIAPReceiptData.IAPStore.GooglePlay, "u", "gems", "order-1", "r").ToJson().ToString());
            Assert.True(receipt.IsValid());

            GCRetCode code;
            Assert.Contains("\"_Valid\":false", (string)Send(CloudGameMessage.Type.ProcessPurchaseGoogle, receipt.ToJson(), out code));
            // The same receipt, sent again after the server marks its order paid, is answered
            // valid.
            _Server.MarkPurchasePaid("order-1");
            Assert.Contains("\"_Valid\":true", (string)Send(CloudGameMessage.Type.ProcessPurchaseGoogle, receipt.ToJson(), out code));
        }

        // C50: values set through the save controller go to the cloud when the app goes to the background (a save tried
        // before signing in is refused at once and holds up none after it); read back and resolved, they are the save a
        // fresh start plays with.
        [Fact]
        public void CloudSaveWritesOnBackgroundAndReadsBack()
        {
            GameSaveController saves = CloudSave();
            saves.SetWriteToCloudStorageEnabled(true);
            GCRetCode refused = None;
            saves.SerializeToCloudStorage(code => refused = code);
            // Before sign-in the refusal comes back at once, with no waiting.
            Assert.Equal(GCRetCode.GC_AUTHENTICATION_ERROR, refused);

            SignIn("device-8");
            saves.SetInt("CommanderLevel", 6);
            EngineLoop.Step();
            // Pausing the app starts the cloud write: the busy popup is open straight away, and
            // the wait is for it to close.
            EngineLoop.SetApplicationPaused(true);
            Assert.True(CloudBusyPopupScreen.Get().IsOpenedOrOpening);
            Assert.True(Wait(() => !CloudBusyPopupScreen.Get().IsOpenedOrOpening));

            JsonSaveData read = ReadSave(saves);
            Assert.Equal(JsonSaveData.Location.Cloud, read.StorageLocation);
            // Reset first, so the 6 read back can only come from the cloud save.
            saves.ResetSavedValuesToDefault();
            GCRetCode resolved = None;
            saves.Deserialize(read, code => resolved = code);
            Assert.Equal(GCRetCode.OK, resolved);
            Assert.True(saves.IsGameSaveReady);
            Assert.Equal(6, saves.GetInt("CommanderLevel", 1));
        }

        // D57: progress saved on the device and a save in the cloud: the player picks the device's (by commander level)
        // and confirms; it goes to the cloud and the device's copy is removed.
        [Fact]
        public void ResolverUploadsTheDeviceSaveThePlayerPicks()
        {
            SignIn("device-9");
            GameSaveController saves = CloudSave();
            saves.SetInt("CommanderLevel", 3);
            saves.SetWriteToCloudStorageEnabled(true);
            GCRetCode written = None;
            saves.SerializeToCloudStorage(code => written = code);
            Assert.True(Wait(() => written == GCRetCode.OK));
            // The cloud now holds level 3; the device dump written next holds 9.
            saves.SetInt("CommanderLevel", 9);
            Assert.True(saves.SaveGameSaveDump("sd"));

            GCRetCode resolved = None;
            saves.Deserialize(ReadSave(saves), code => resolved = code);
            DialogManager dialogs = DialogManager.Instance;
            // The first dialog is answered false and the one open next true; together they pick
            // the device save and confirm it.
            dialogs.Press(dialogs.OpenDialogs[0].Id, false);
            dialogs.Press(dialogs.OpenDialogs[0].Id, true);
            Assert.True(Wait(() => resolved == GCRetCode.OK));
            Assert.Empty(dialogs.OpenDialogs);
            Assert.Equal(9, saves.GetInt("CommanderLevel", 1));
            Assert.Equal(9, (int)JObject.Parse(ReadSave(saves).Json)["_Data"]["CommanderLevel"]);
            // After the upload the device's local save file is gone.
            Assert.False(File.Exists(saves.GetComponent<QuanolixCloudGameSaveClient>().GetLocalSavePath(false)));
        }

        // C53: another commander's saved defense is found by matchmaking; a won match destroying all of it brings its
        // coins and the victory points.
        [Fact]
        public void MatchmakingFindsOpponentAndEndsWonMatch()
        {
            SignIn("defender");
            GameSaveController saves = CloudSave();
            saves.SetString("DEFENSE_GRID_EMPLACEMENTS", "grid-1");
            saves.SetInt("PlayerData/SoftCurrency", 500);
            saves.SetWriteToCloudStorageEnabled(true);
            GCRetCode written = None, logout = None, started = None;
            saves.SerializeToCloudStorage(code => written = code);
            Assert.True(Wait(() => written == GCRetCode.OK));
            CloudUserRequest.LogOut(code => logout = code);
            Assert.True(Wait(() => logout == GCRetCode.OK));
            SignIn("attacker");

            List<CloudMatchmakingPlayer> found = null;
            CloudMultiplayer.Get().FindOpponents((code, players) => found = players);
            Assert.True(Wait(() => found != null));
            CloudMatchmakingPlayer opponent = Assert.Single(found);
            Assert.Equal("grid-1", opponent.DefenseGrid);
            CloudMultiplayer.Get().StartGame(opponent, code => started = code);
            Assert.True(Wait(() => started == GCRetCode.OK));
            JObject result = null;
            // The report counts one object with one destroyed, so the whole defense is destroyed.
            JObject report = new JObject { ["objcount"] = 1, ["dstrcount"] = 1, ["gatedmg"] = 100, ["time"] = 60f };
            CloudMultiplayer.Get().EndGame(CloudMultiplayer.Result.Win, report, (code, data) => result = (JObject)data);
            Assert.True(Wait(() => result != null));
            CloudMultiplayer.BattleResult battle = CloudMultiplayer.BattleResult.CreateFromJSON(result);
            // The coins are the 500 the defender saved.
            Assert.Equal(500, battle.coins);
            Assert.Equal(2, battle.vpoints);
        }

        // C52: the session expires while playing on the base: the next save's error brings up the reload dialog,
        // which pauses the game; pressing reload (or a reload the game asks for itself, after a long time in the
        // background) goes back to the splash screen, which signs in again; back on the base, the dialog comes up again.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ExpiredSessionOnBaseReloadsToSplashScreen(bool pressReload)
        {
            SignIn("device-10");
            // Scene 0 is the splash screen and scene 1 the base. The test loads the base by index
            // and waits for the splash screen by name.
            EngineLoop.RegisterScene(0, "splash_screen", () => { });
            EngineLoop.RegisterScene(1, "military_base", () => { });
            Create<AdsManager>();
            Create<CloudGameController>();
            SceneManager.LoadScene(1);
            EngineLoop.Step();
            GameSaveController saves = CloudSave();
            Create<GameController>();

            _Server.SessionLifetime = TimeSpan.Zero;
            Thread.Sleep(20);
            saves.SetInt("CommanderLevel", 2);
            saves.SetWriteToCloudStorageEnabled(true);
            saves.SerializeToCloudStorage(code => { });
            DialogManager dialogs = DialogManager.Instance;
            // The save's session error opens exactly one dialog.
            Assert.True(Wait(() => dialogs.OpenDialogs.Count == 1));
            Assert.True(GameController.GamePaused);

            if (pressReload)
                dialogs.Press(dialogs.OpenDialogs[0].Id, true);
            else
                CloudGameController.Get().RequestAppReload();
            // Both the pressed reload and the reload the game asks for land on the splash screen,
            // unpausing the game.
            Assert.True(Wait(() => App.ActiveSceneName == "splash_screen"));
            Assert.False(GameController.GamePaused);
            Assert.Equal(SplashScreen.Mode.OnlyLogo, SplashScreen._Mode);

            // Back on the base, the next expired session's error brings the dialog up again.
            SceneManager.LoadScene(1);
            EngineLoop.Step();
            // Cloud writes are enabled again before the second save on the base.
            saves.SetWriteToCloudStorageEnabled(true);
            saves.SerializeToCloudStorage(code => { });
            Assert.True(Wait(() => dialogs.OpenDialogs.Count == 1));
        }

        // Error path: a match that was never started cannot be ended.
        [Fact]
        public void EndingAMatchNeverStartedIsRefused()
        {
            GCRetCode result = None;
            CloudMultiplayer.Get().EndGame(CloudMultiplayer.Result.Lost, null, (code, data) => result = code);
            // A match never started is refused at once, with no waiting on the server.
            Assert.Equal(GCRetCode.ERROR, result);
        }
    }
}
