using System.Collections.Generic;
using Our;
using Our.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DebugToolsTests : EngineTest
    {
        // The developer menu object of the first scene: the debug manager with its config, and the menu.
        internal static DebugMenu CreateDebugMenu(LogOptions log = null)
        {
            var go = new GameObject("DebugMenu");
            // Inactive while the components go on, so no Awake runs before the config and log
            // options are set.
            go.SetActive(false);
            PlatformTests.Set(go.AddComponent<Our.DebugManager>(), "_DebugConfig", ScriptableObject.CreateInstance<Our.DebugConfig>());
            var menu = go.AddComponent<DebugMenu>();
            if (log != null)
            {
                go.AddComponent<RealTime>();
                PlatformTests.Set(go.AddComponent<Log>(), "_LogOptions", log);
            }
            // Activation runs every Awake at once, with the fields already in place.
            go.SetActive(true);
            return menu;
        }

        // The debug object with its log over a booted game, switched on as a developer does: the manager turns itself off in Awake.
        private static DebugMenu SwitchOnDevMenu(out GameData data)
        {
            DebugMenu menu = CreateDebugMenu(ScriptableObject.CreateInstance<LogOptions>());
            data = DataTests.Boot(100, 5);
            Create<GameController>();
            DataTests.SoundManager();
            Create<GameplayEventLogger>();
            // Without this the menu builds no groups.
            Our.DebugManager.Get().enabled = true;
            // One step lets the re-enabled manager and the new controllers run before the menu is
            // read.
            EngineLoop.Step();
            return menu;
        }

        // A59 + B34: the Dev menu builds its groups; its pause checkbox pauses the game, the player's cheats add currency,
        // and the player controller ticks the game timers each frame.
        [Fact]
        public void DevMenuPausesGameAndCheatsAddCurrency()
        {
            DebugMenu menu = SwitchOnDevMenu(out GameData data);
            Assert.NotNull(menu.GetGroup("Gameplay"));
            Assert.NotNull(menu.FindGroup("Combat").GetItem<DebugMenu.Button>("Win"));

            menu.GetItem<DebugMenu.Checkbox>(menu.GetGroup("Game"), "Paused")._SetValueDelegate("Paused", true);
            Assert.True(GameController.GamePaused);
            menu.FindGroup("Currency").GetItem<DebugMenu.Button>("Add Gems")._Delegate();
            // The cheat adds 10000 on top of the 5 passed to Boot.
            Assert.Equal(10005, data.PlayerDataHandler.HardCurrency);

            var timer = new GameDataTimer();
            bool reached = false;
            timer._OnReachZeroOnce = t => reached = true;
            // A zero-length timer reaches zero on the first tick, so one step is enough.
            timer.StartTimer(0);
            EngineLoop.Step();
            Assert.True(reached);
        }

        // B61: the log console lists Unity's log messages by filter colour and counts frames per second.
        [Fact]
        public void LogConsoleListsUnityLogAndCountsFps()
        {
            SwitchOnDevMenu(out _);
            Log log = Log.Get();
            Assert.True(log.enabled);
            Debug.LogWarning("low ammo");
            // Forty frames give the fps counter samples. The range allows for sampling around the
            // loop's rate of about 60 frames a second.
            EngineLoop.RunFrames(40);

            var messages = (System.Collections.IList)ScreenTests.Get(log, "_UnityMessageList");
            // A warning is wrapped in a colour tag with Color.yellow as RGBA hex.
            Assert.Equal("<color=#" + ColorUtility.ToHtmlStringRGBA(Color.yellow) + ">low ammo</color>", ScreenTests.Get(messages[0], "_Text"));
            Assert.InRange((float)ScreenTests.Get(log, "_Fps"), 58f, 63f);
        }

        // B61: the game's Debug wrapper passes messages on to Unity's log and to the developer console.
        [Fact]
        public void DebugWrapperFeedsUnityLogAndDeveloperConsole()
        {
            var console = Create<DeveloperConsole>();
            var logged = new List<string>();
            Application.LogCallback onLog = (message, stack, type) => logged.Add(type + ":" + message);
            Application.logMessageReceived += onLog;

            // global:: picks the Debug type in the global namespace, not the UnityEngine.Debug
            // imported above.
            global::Debug.LogWarning("low ammo");
            global::Debug.LogException(new System.InvalidOperationException("broken"));
            // Removed before any assert can throw, so a failure never leaves the handler on the
            // static event.
            Application.logMessageReceived -= onLog;

            Assert.Contains("Warning:low ammo", logged);
            // Both the warning and the exception reach the console, in call order.
            Assert.Equal(2, console.logBuffer._Entries.Count);
            Assert.Equal(LogType.Warning, console.logBuffer._Entries[0]._Type);
            Assert.Equal("System.InvalidOperationException: broken", console.logBuffer._Entries[1]._Message);
        }

        // C70: the debug result scene opens the result screen a second after it loads, with the combat's outcome.
        [Fact]
        public void DebugResultSceneOpensResultScreenAfterDelay()
        {
            GameData data = DataTests.Boot(100, 5);
            var combat = new GameObject("combat");
            // Disabled, yet Get() still finds it. Only its stored result is needed.
            combat.AddComponent<CombatSceneController>().enabled = false;
            combat.AddComponent<MissionController>();
            PlatformTests.Set(CombatSceneController.Get(), "_CurrentEndGameResult", new EndGameResult { EndState = EndGameResult.EndGameState.PlayerWon });
            var ids = new List<string> { "animator:Animator" };
            foreach (string id in new[] { "restart_button", "next_button", "double_reward_button", "fast_forward_button" }) ids.Add(id + ":Button");
            foreach (string id in new[] { "mission_duration_label", "deployed_injured_soldiers_label", "soft_currency_gain_label", "resources_gain_label", "looted_percets_label", "victory_points_gain_label", "first_objective_text", "second_objective_text" }) ids.Add(id + ":Text");
            foreach (string id in new[] { "primary_objective_animator", "secondary_objective_animator", "first_star_animator", "second_star_animator", "third_star_animator" }) ids.Add(id + ":Animator");
            // Reuses a UI root left in the scene, or builds one.
            var screen = ScreenTests.AddScreen<ResultScreen>(UIRoot.Get() ?? ScreenTests.BuildRoot(), ids.ToArray());
            Create<DebugTestingResultSceneController>();

            // 30 frames is about half a second, short of the one-second delay. Forty more pass it.
            EngineLoop.RunFrames(30);
            Assert.False(screen.IsOpenedOrOpening);
            EngineLoop.RunFrames(40);
            Assert.True(screen.IsOpenedOrOpening);
        }

        // A59 error path: a second menu item of a taken name is refused with a warning; the first one stays.
        [Fact]
        public void DevMenuRefusesDuplicateItemName()
        {
            DebugMenu menu = CreateDebugMenu();
            DebugMenuGroup group = menu.AddGroup("Cheats");
            int first = 0;
            menu.AddButton(group, "Add Coins", () => first++);
            var warnings = new List<string>();
            Application.LogCallback onLog = (message, stack, type) => { if (type == LogType.Warning) warnings.Add(message); };
            Application.logMessageReceived += onLog;
            // A duplicate name returns null rather than replacing the item.
            Assert.Null(menu.AddButton(group, "Add Coins", () => { }));
            Application.logMessageReceived -= onLog;

            // Matched verbatim, group path and text run together as logged.
            Assert.Equal(new[] { "DebugMenu.CheatsAlready contains a DebugMenu.Button Add Coins" }, warnings);
            menu.GetItem<DebugMenu.Button>(group, "Add Coins")._Delegate();
            // A count of 1 shows the first delegate is still the one bound.
            Assert.Equal(1, first);
        }
    }
}
