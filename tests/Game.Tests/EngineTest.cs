using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts on a fresh engine loop, with its own data folder for saves and PlayerPrefs.</summary>
    public abstract class EngineTest : IDisposable
    {
        /// <summary>
        /// The folder is chosen once per process. The process id keeps test runs in other processes
        /// from sharing saves.
        /// </summary>
        static EngineTest()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        }

        protected EngineTest()
        {
            EngineLoop.Reset();
            PlayerPrefs.DeleteAll();
            // The loaded game data is an asset that outlives scenes; a fresh engine starts without it.
            foreach (string field in new[] { "_Instance", "_DataResourcesRequest" })
            {
                // GetField returns null if a field is renamed, and SetValue on that null then
                // throws, so a rename fails every test.
                typeof(Our.GameDataBase).GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            }
        }

        public virtual void Dispose()
        {
            // Reset again on the way out, so objects made by this test are gone before the next
            // one builds its scene.
            EngineLoop.Reset();
        }

        protected static T Create<T>(string name = null) where T : Component
        {
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }
    }
}
