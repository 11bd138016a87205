// Stand-in for Unity's player loop: the one class the example and the tests drive. It keeps the objects,
// sends the life-cycle messages in Unity's order, runs coroutines, Invoke and scene loads, and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public string MethodName;
            public Coroutine Handle;
            public object Waiting;
            public float WaitUntilTime;
            public bool WaitRealtime;
            public bool Done;
        }

        class PendingInvoke
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
        }

        internal class SceneEntry
        {
            public int BuildIndex;
            public string Name;
            public Action Build;
        }

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Routine> s_Routines = new List<Routine>();
        static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> s_DelayedDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<SceneEntry> s_Scenes = new List<SceneEntry>();
        static readonly List<Action> s_FrameStartActions = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> s_MethodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static int CurrentSceneHandle;
        internal static int ActiveSceneHandle;
        static int s_NextSceneHandle = 1;
        internal static readonly Dictionary<int, SceneEntry> s_LoadedScenes = new Dictionary<int, SceneEntry>();

        /// <summary>Seconds of game time one Step() advances when none is given.</summary>
        public static float DefaultFrameTime = 1f / 60f;

        /// <summary>Registers what a scene holds: the builder creates its objects when the scene loads.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            s_Scenes.RemoveAll(s => s.BuildIndex == buildIndex || s.Name == name);
            s_Scenes.Add(new SceneEntry { BuildIndex = buildIndex, Name = name, Build = build });
        }

        /// <summary>Runs one frame.</summary>
        public static void Step() { Step(DefaultFrameTime); }

        public static void Step(float unscaledDeltaTime)
        {
            Time.Advance(unscaledDeltaTime);
            foreach (Action a in s_FrameStartActions.ToArray())
            {
                s_FrameStartActions.Remove(a);
                Guard(a);
            }
            RunStarts();
            // No FixedUpdate is sent in this stub; Unity runs its fixed-rate physics steps, with
            // FixedUpdate, before Update.
            foreach (MonoBehaviour b in RunningBehaviours()) Send(b, "Update");
            RunInvokes();
            RunRoutines(false);
            foreach (MonoBehaviour b in RunningBehaviours()) Send(b, "LateUpdate");
            // OnGUI is sent once per frame here; Unity calls it once for each GUI event, so at
            // least twice a frame, for layout and repaint.
            foreach (MonoBehaviour b in RunningBehaviours()) Send(b, "OnGUI");
            RunRoutines(true);
            RunDestroys();
        }

        /// <summary>Runs a number of frames.</summary>
        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Runs frames until the condition holds; false when it did not within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        /// <summary>Raised by Reset, so the stand-ins of outside services forget their state too.</summary>
        public static event Action Resetting;

        /// <summary>Destroys every object and forgets queued work: a fresh engine for the next test.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go && go.transform.m_Parent == null) go.DestroyNow();
            }
            s_Objects.Clear();
            s_Routines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_DelayedDestroy.Clear();
            s_FrameStartActions.Clear();
            s_LoadedScenes.Clear();
            CurrentSceneHandle = ActiveSceneHandle = 0;
            Time.ResetClock();
            Input.ResetAll();
            Social.Active = null;
            Resetting?.Invoke();
        }

        /// <summary>Sends OnApplicationPause / OnApplicationFocus as the device would on leaving or entering the app.</summary>
        public static void SetApplicationPaused(bool paused)
        {
            foreach (MonoBehaviour b in RunningBehaviours())
            {
                CallMethod(b, "OnApplicationPause", paused);
                CallMethod(b, "OnApplicationFocus", !paused);
            }
        }

        /// <summary>Sends OnApplicationQuit to every running behaviour.</summary>
        public static void Quit()
        {
            // Only OnApplicationQuit is sent, and every object stays alive; Unity goes on to
            // disable and destroy all objects as the player shuts down.
            foreach (MonoBehaviour b in RunningBehaviours()) Send(b, "OnApplicationQuit");
        }

        // ---- object registry ----
        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static void Unregister(GameObject go) { s_Objects.Remove(go); }
        internal static IEnumerable<GameObject> AllGameObjects() { return s_Objects.Where(go => !go.m_Destroyed).ToArray(); }

        static IEnumerable<MonoBehaviour> RunningBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                {
                    if (c is MonoBehaviour b && b.m_Enabled && b.m_Started && !b.m_Destroyed) list.Add(b);
                }
            }
            return list;
        }

        // ---- life cycle ----
        // While a scene's builder runs, Awake and OnEnable wait until the whole scene stands, as at a scene load.
        static bool s_BuildingScene;

        internal static void Activate(GameObject go)
        {
            if (s_BuildingScene || go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray()) AwakeAndEnable(c);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf) Activate(child.gameObject);
            }
        }

        internal static void AwakeAndEnable(Component c)
        {
            if (s_BuildingScene || !(c is MonoBehaviour b) || b.m_Destroyed) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
            if (b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy) EnableNow(b);
        }

        static void EnableNow(MonoBehaviour b)
        {
            if (b.m_EnableSent) return; // a child activated while its parent activates is enabled once
            b.m_EnableSent = true;
            Send(b, "OnEnable");
            if (!b.m_Started) b.m_StartPending = true;
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour b && b.m_Awoken)
                {
                    DisableNow(b);
                    StopAllCoroutines(b);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour, bool enabled)
        {
            if (s_BuildingScene || !(behaviour is MonoBehaviour b)) return;
            // Awake and OnEnable are sent here even when the GameObject is inactive; Unity sends
            // neither until the object becomes active in the hierarchy.
            if (enabled)
            {
                if (!b.m_Awoken)
                {
                    b.m_Awoken = true;
                    Send(b, "Awake");
                }
                EnableNow(b);
            }
            else
            {
                DisableNow(b);
            }
        }

        static void DisableNow(MonoBehaviour b)
        {
            if (!b.m_EnableSent) return;
            b.m_EnableSent = false;
            Send(b, "OnDisable");
        }

        internal static void DestroyComponent(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            DisableNow(b);
            if (b.m_Awoken) Send(b, "OnDestroy");
            StopAllCoroutines(b);
            CancelInvoke(b, null);
        }

        static void RunStarts()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || !b.m_StartPending || !b.m_Enabled || b.m_Destroyed) continue;
                    b.m_StartPending = false;
                    b.m_Started = true;
                    MethodInfo start = FindMethod(b.GetType(), "Start");
                    if (start == null) continue;
                    object result = Invoke(b, start, null);
                    if (result is IEnumerator routine) StartCoroutine(b, routine, null);
                }
            }
        }

        // ---- messages ----
        internal static void SendToBehaviours(GameObject go, string message)
        {
            if (go == null || go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour b && b.m_Awoken && b.m_Enabled) Send(b, message);
            }
        }

        internal static void BroadcastToAll(string message, object arg)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour b && b.m_Awoken && !b.m_Destroyed) CallMethod(b, message, arg);
                }
            }
        }

        static void Send(MonoBehaviour b, string message)
        {
            MethodInfo m = FindMethod(b.GetType(), message);
            if (m != null && m.GetParameters().Length == 0) Invoke(b, m, null);
        }

        internal static bool CallMethod(Component c, string methodName, object arg)
        {
            MethodInfo m = FindMethod(c.GetType(), methodName);
            if (m == null) return false;
            int n = m.GetParameters().Length;
            Invoke(c, m, n == 0 ? null : new[] { arg });
            return true;
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            if (s_MethodCache.TryGetValue((type, name), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault();
            }
            s_MethodCache[(type, name)] = found;
            return found;
        }

        static object Invoke(Component target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }

        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body, string methodName)
        {
            var r = new Routine { Owner = owner, Body = body, MethodName = methodName, Handle = new Coroutine() };
            s_Routines.Add(r);
            Advance(r);
            return r.Handle;
        }

        static void Advance(Routine r)
        {
            bool more;
            try
            {
                more = r.Body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, r.Owner);
                more = false;
            }
            if (!more)
            {
                Finish(r);
                return;
            }
            object y = r.Body.Current;
            r.Waiting = y;
            if (y is WaitForSeconds w)
            {
                r.WaitUntilTime = Time.time + w.m_Seconds;
                r.WaitRealtime = false;
            }
            else if (y is WaitForSecondsRealtime wr)
            {
                r.WaitUntilTime = Time.unscaledTime + wr.waitTime;
                r.WaitRealtime = true;
            }
            else if (y is IEnumerator nested)
            {
                r.Waiting = StartCoroutine(r.Owner, nested, null);
            }
        }

        static void Finish(Routine r)
        {
            r.Done = true;
            r.Handle.m_Done = true;
            s_Routines.Remove(r);
        }

        static bool Ready(Routine r, bool endOfFrame)
        {
            object w = r.Waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= r.WaitUntilTime;
            if (w is WaitForSecondsRealtime) return Time.unscaledTime >= r.WaitUntilTime;
            if (w is Coroutine c) return c.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            // Any other yielded value, such as WaitForFixedUpdate, resumes on the next frame here;
            // Unity resumes a WaitForFixedUpdate only after a physics step.
            return true;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine r in s_Routines.ToArray())
            {
                if (r.Done || !s_Routines.Contains(r)) continue;
                if (r.Owner == null || !r.Owner.gameObject.activeInHierarchy)
                {
                    Finish(r);
                    continue;
                }
                if (Ready(r, endOfFrame)) Advance(r);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, object key)
        {
            foreach (Routine r in s_Routines.ToArray())
            {
                if (r.Owner != owner) continue;
                if (ReferenceEquals(r.Handle, key) || ReferenceEquals(r.Body, key) || (key is string s && r.MethodName == s)) Finish(r);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Routine r in s_Routines.ToArray())
            {
                if (ReferenceEquals(r.Owner, owner)) Finish(r);
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new PendingInvoke { Owner = owner, Method = method, Due = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Any(i => ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));
        }

        static void RunInvokes()
        {
            foreach (PendingInvoke i in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(i)) continue;
                if (i.Owner == null)
                {
                    s_Invokes.Remove(i);
                    continue;
                }
                if (Time.time < i.Due || !i.Owner.isActiveAndEnabled && i.Repeat < 0f && !i.Owner.gameObject.activeInHierarchy) continue;
                if (i.Repeat >= 0f) i.Due += Mathf.Max(i.Repeat, 0.0001f);
                else s_Invokes.Remove(i);
                CallMethod(i.Owner, i.Method, null);
            }
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj)
        {
            if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_DelayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (var pair in s_DelayedDestroy.ToArray())
            {
                if (Time.time < pair.Value) continue;
                s_DelayedDestroy.Remove(pair);
                QueueDestroy(pair.Key);
            }
            while (s_DestroyQueue.Count > 0)
            {
                Object o = s_DestroyQueue[0];
                s_DestroyQueue.RemoveAt(0);
                if (o) o.DestroyNow();
            }
        }

        // ---- scenes ----
        internal static void QueueFrameStart(Action a) { s_FrameStartActions.Add(a); }

        internal static SceneEntry FindScene(int buildIndex, string name)
        {
            return s_Scenes.FirstOrDefault(s => name != null ? s.Name == name || s.Name.EndsWith("/" + name) : s.BuildIndex == buildIndex);
        }

        internal static Scene LoadSceneNow(SceneEntry entry, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in s_Objects.ToArray())
                {
                    if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_DontDestroyOnLoad) go.DestroyNow();
                }
                s_LoadedScenes.Clear();
                s_Routines.RemoveAll(r => r.Owner == null);
            }
            int handle = s_NextSceneHandle++;
            s_LoadedScenes[handle] = entry;
            int previous = CurrentSceneHandle;
            CurrentSceneHandle = handle;
            if (mode == LoadSceneMode.Single || ActiveSceneHandle == 0) ActiveSceneHandle = handle;
            Time.LevelLoaded();
            try
            {
                s_BuildingScene = true;
                Guard(entry.Build);
            }
            finally
            {
                s_BuildingScene = false;
                CurrentSceneHandle = ActiveSceneHandle;
            }
            foreach (GameObject root in RootsOf(handle)) Activate(root);
            var scene = new Scene(handle);
            SceneManager.RaiseSceneLoaded(scene, mode);
            BroadcastToAll("OnLevelWasLoaded", entry.BuildIndex);
            return scene;
        }

        internal static string SceneName(int handle) { return s_LoadedScenes.TryGetValue(handle, out SceneEntry e) ? e.Name : ""; }
        internal static int SceneBuildIndex(int handle) { return s_LoadedScenes.TryGetValue(handle, out SceneEntry e) ? e.BuildIndex : -1; }
        internal static bool SceneLoaded(int handle) { return s_LoadedScenes.ContainsKey(handle); }
        internal static int SceneCountInBuildSettings { get { return s_Scenes.Count; } }
        internal static IEnumerable<GameObject> RootsOf(int handle) { return AllGameObjects().Where(g => g.m_SceneHandle == handle && g.transform.m_Parent == null); }
    }
}
