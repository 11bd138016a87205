// Stand-in for Unity's SceneManager: a load destroys what was not kept and builds the scene from the builder
// registered with EngineLoop.RegisterScene; loads happen at the start of a later frame, as in Unity.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        public int handle { get { return m_Handle; } }
        public string name { get { return EngineLoop.SceneName(m_Handle); } }
        public int buildIndex { get { return EngineLoop.SceneBuildIndex(m_Handle); } }
        public bool isLoaded { get { return EngineLoop.SceneLoaded(m_Handle); } }
        public bool IsValid() { return m_Handle != 0; }
        public GameObject[] GetRootGameObjects() { return EngineLoop.RootsOf(m_Handle).ToArray(); }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object other) { return other is Scene s && s.m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings { get { return EngineLoop.SceneCountInBuildSettings; } }

        public static Scene GetActiveScene() { return new Scene(EngineLoop.ActiveSceneHandle); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Load(sceneBuildIndex, null, mode, 0); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Load(-1, sceneName, mode, 0); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Load(sceneBuildIndex, null, mode, 2); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Load(-1, sceneName, mode, 2); }

        static AsyncOperation Load(int buildIndex, string name, LoadSceneMode mode, int loadingFrames)
        {
            var entry = EngineLoop.FindScene(buildIndex, name);
            if (entry == null)
            {
                Debug.LogError("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            int framesLeft = loadingFrames;
            Action step = null;
            step = () =>
            {
                if (framesLeft > 0)
                {
                    // With loadingFrames 2, the first two frame starts set progress to 0.9×1/3 =
                    // 0.3 and then 0.9×2/3 = 0.6, and the scene loads at the third. This is a
                    // fixed delay, where Unity's depends on the actual load.
                    op.m_Progress = 0.9f * (loadingFrames - framesLeft + 1) / (loadingFrames + 1);
                    framesLeft--;
                    EngineLoop.QueueFrameStart(step);
                    return;
                }
                if (!op.allowSceneActivation)
                {
                    op.m_Progress = 0.9f;
                    EngineLoop.QueueFrameStart(step);
                    return;
                }
                EngineLoop.LoadSceneNow(entry, mode);
                op.Complete();
            };
            EngineLoop.QueueFrameStart(step);
            return op;
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) { sceneLoaded?.Invoke(scene, mode); }
    }
}
