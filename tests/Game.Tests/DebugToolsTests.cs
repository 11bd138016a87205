using System.Collections.Generic;
using Our;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DebugToolsTests : EngineTest
    {
        // The developer menu object of the first scene: the debug manager with its config, and the menu.
        internal static DebugMenu CreateDebugMenu()
        {
            var go = new GameObject("DebugMenu");
            go.SetActive(false);
            PlatformTests.Set(go.AddComponent<Our.DebugManager>(), "_DebugConfig", ScriptableObject.CreateInstance<Our.DebugConfig>());
            var menu = go.AddComponent<DebugMenu>();
            go.SetActive(true);
            return menu;
        }

        // B61: the game's Debug wrapper passes messages on to Unity's log and to the developer console.
        [Fact]
        public void DebugWrapperFeedsUnityLogAndDeveloperConsole()
        {
            var console = Create<DeveloperConsole>();
            var logged = new List<string>();
            Application.LogCallback onLog = (message, stack, type) => logged.Add(type + ":" + message);
            Application.logMessageReceived += onLog;

            global::Debug.LogWarning("low ammo");
            global::Debug.LogException(new System.InvalidOperationException("broken"));
            Application.logMessageReceived -= onLog;

            Assert.Contains("Warning:low ammo", logged);
            Assert.Equal(2, console.logBuffer._Entries.Count);
            Assert.Equal(LogType.Warning, console.logBuffer._Entries[0]._Type);
            Assert.Equal("System.InvalidOperationException: broken", console.logBuffer._Entries[1]._Message);
        }
    }
}
