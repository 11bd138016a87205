// Stand-in for Unity's Animator: keeps parameters, the current state of each layer (set by Play/CrossFade, or the
// controller's first state) and its time, advanced every frame and by Update(dt), sending the clip's animation events and
// taking the described transitions (a trigger stays set until a transition uses it or ResetTrigger); StateMachineBehaviours
// of described states, copied per animator as in Unity, get Enter/Update/Exit.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class Animator : Behaviour
    {
        class Layer
        {
            public int ShortHash, FullHash, TagHash;
            public RuntimeAnimatorController.State State;
            public float Time;     // seconds in the state, scaled by speeds
            public float Weight;
            public bool Started;
        }

        static readonly List<Animator> s_Live = new List<Animator>();
        static int s_TickFrame = -1;
        static readonly uint[] s_Crc = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        readonly List<Layer> m_Layers = new List<Layer>();
        readonly Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]> m_Behaviours = new Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]>();
        [SerializeField] RuntimeAnimatorController m_Controller;
        bool m_Bound;     // not serialised: a clone binds its controller on first use

        static Animator()
        {
            EngineLoop.Resetting += () => s_TickFrame = -1;     // the reset drops the queued tick: the next animator queues it again
        }

        public Animator()
        {
            s_Live.Add(this);
            EnsureTicking();
        }

        /// <summary>CRC-32 of the UTF-8 string, as Unity's hash; 0 for "".</summary>
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name)) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        [field: SerializeField] public float speed { get; set; } = 1f;
        [field: SerializeField] public bool applyRootMotion { get; set; }
        [field: SerializeField] public AnimatorCullingMode cullingMode { get; set; }
        [field: SerializeField] public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized { get { return m_Controller != null; } }
        public bool hasBoundPlayables { get { return m_Controller != null; } }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                m_Bound = false;     // binds on first use, as an inactive prefab's animator runs no states
            }
        }

        public int layerCount { get { return m_Controller != null ? m_Controller.m_Layers.Count : 1; } }

        /// <summary>The controller's parameters; without described ones, those set so far.</summary>
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                if (m_Controller != null && m_Controller.m_Parameters.Count > 0) return m_Controller.m_Parameters.ToArray();
                return m_Params.Select(p => new AnimatorControllerParameter { name = HashName(p.Key), type = TypeOf(p.Value) }).ToArray();
            }
        }

        public int parameterCount { get { return parameters.Length; } }

        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        static string HashName(int hash) { return s_Names.TryGetValue(hash, out string n) ? n : hash.ToString(); }

        static int Remember(string name)
        {
            int h = StringToHash(name);
            s_Names[h] = name;
            return h;
        }

        static AnimatorControllerParameterType TypeOf(object v)
        {
            return v is float ? AnimatorControllerParameterType.Float : v is int ? AnimatorControllerParameterType.Int : v is Trigger ? AnimatorControllerParameterType.Trigger : AnimatorControllerParameterType.Bool;
        }

        sealed class Trigger
        {
            public bool Set;
        }

        // ---- parameters ----
        void SetParam(int id, object value)
        {
            Bind();
            // Any id is stored, including one the controller never declares; Unity instead logs
            // that the parameter does not exist and keeps nothing.
            m_Params[id] = value;
        }

        public void SetBool(string name, bool value) { SetParam(Remember(name), value); }
        public void SetBool(int id, bool value) { SetParam(id, value); }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { Bind(); return m_Params.TryGetValue(id, out object v) && (v is bool b ? b : v is Trigger t && t.Set); }

        public void SetFloat(string name, float value) { SetParam(Remember(name), value); }
        public void SetFloat(int id, float value) { SetParam(id, value); }
        /// <summary>
        /// dampTime and deltaTime are ignored and the value is set at once, whereas Unity moves the
        /// parameter toward the value over the damping time.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { Bind(); return m_Params.TryGetValue(id, out object v) && v is float f ? f : 0f; }

        public void SetInteger(string name, int value) { SetParam(Remember(name), value); }
        public void SetInteger(int id, int value) { SetParam(id, value); }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { Bind(); return m_Params.TryGetValue(id, out object v) && v is int i ? i : 0; }

        public void SetTrigger(string name) { SetTrigger(Remember(name)); }
        public void SetTrigger(int id) { SetParam(id, new Trigger { Set = true }); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { SetParam(id, new Trigger { Set = false }); }

        // ---- layers and states ----
        Layer GetLayer(int index)
        {
            Bind();
            if (index < 0) index = 0;
            while (m_Layers.Count <= index) m_Layers.Add(new Layer { Weight = m_Layers.Count == 0 ? 1f : 0f });
            return m_Layers[index];
        }

        public float GetLayerWeight(int layerIndex) { return GetLayer(layerIndex).Weight; }
        public void SetLayerWeight(int layerIndex, float weight) { GetLayer(layerIndex).Weight = weight; }
        public string GetLayerName(int layerIndex) { return m_Controller != null && layerIndex < m_Controller.m_Layers.Count ? m_Controller.m_Layers[layerIndex] : layerIndex == 0 ? "Base Layer" : ""; }

        void Bind()
        {
            if (!m_Bound && m_Controller != null) Rebind();
        }

        /// <summary>Back to the controller's default states and parameter values.</summary>
        public void Rebind()
        {
            m_Bound = true;
            foreach (Layer l in m_Layers) Leave(l, m_Layers.IndexOf(l));
            m_Layers.Clear();
            m_Params.Clear();
            if (m_Controller == null) return;
            foreach (AnimatorControllerParameter p in m_Controller.m_Parameters)
            {
                s_Names[p.nameHash] = p.name;
                m_Params[p.nameHash] = p.type == AnimatorControllerParameterType.Float ? (object)p.defaultFloat : p.type == AnimatorControllerParameterType.Int ? p.defaultInt : p.type == AnimatorControllerParameterType.Trigger ? new Trigger() : (object)p.defaultBool;
            }
            for (int i = 0; i < m_Controller.m_Layers.Count; i++)
            {
                RuntimeAnimatorController.State first = m_Controller.m_States.FirstOrDefault(s => s.Layer == i);
                Layer l = GetLayer(i);
                if (first != null) Enter(l, i, first, StringToHash(first.Name), 0f);
            }
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(Remember(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            int index = layer < 0 ? 0 : layer;
            Layer l = GetLayer(index);
            RuntimeAnimatorController.State state = m_Controller?.FindState(index, stateNameHash);
            if (m_Controller != null && m_Controller.m_States.Count > 0 && state == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime)) normalizedTime = l.State == state && l.Started && state != null ? l.Time / Length(l) : 0f;
            Leave(l, index);
            Enter(l, index, state, state != null ? StringToHash(state.Name) : stateNameHash, normalizedTime);
        }

        /// <summary>
        /// transitionDuration is ignored and the switch is immediate, whereas Unity blends the two
        /// states over that duration.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName, -1, 0f); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer, 0f); }
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime); }
        public void CrossFade(int stateNameHash, float transitionDuration) { Play(stateNameHash, -1, 0f); }
        public void CrossFade(int stateNameHash, float transitionDuration, int layer) { Play(stateNameHash, layer, 0f); }

        float Length(Layer l) { return l.State != null ? Mathf.Max(l.State.Length, 0.0001f) : 1f; }

        void Enter(Layer l, int index, RuntimeAnimatorController.State state, int shortHash, float normalizedTime)
        {
            l.State = state;
            l.ShortHash = shortHash;
            if (state == null && s_Names.TryGetValue(shortHash, out string n) && n.Contains("."))
            {
                l.FullHash = shortHash;
                l.ShortHash = StringToHash(n.Substring(n.LastIndexOf('.') + 1));
            }
            else l.FullHash = StringToHash(GetLayerName(index) + "." + (state != null ? state.Name : HashName(shortHash)));
            l.TagHash = StringToHash(state != null ? state.Tag : "");
            l.Time = normalizedTime * Length(l);
            l.Started = true;
            if (state == null) return;
            AnimatorStateInfo info = Info(l);
            foreach (StateMachineBehaviour b in Behaviours(state)) Guard(() => b.OnStateEnter(this, info, index));
        }

        void Leave(Layer l, int index)
        {
            if (!l.Started || l.State == null) return;
            AnimatorStateInfo info = Info(l);
            foreach (StateMachineBehaviour b in Behaviours(l.State)) Guard(() => b.OnStateExit(this, info, index));
        }

        static void Guard(System.Action a)
        {
            try
            {
                a();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        StateMachineBehaviour[] Behaviours(RuntimeAnimatorController.State state)
        {
            if (!m_Behaviours.TryGetValue(state, out StateMachineBehaviour[] copies))
                m_Behaviours[state] = copies = state.Behaviours.Select(Instantiate).ToArray();
            return copies;
        }

        AnimatorStateInfo Info(Layer l)
        {
            return new AnimatorStateInfo
            {
                m_ShortName = l.ShortHash,
                m_FullPath = l.FullHash,
                m_Tag = l.TagHash,
                m_Length = Length(l),
                m_NormalizedTime = l.Time / Length(l),
                m_Speed = l.State != null ? l.State.Speed : 1f,
                m_Loop = l.State != null && l.State.Loop,
            };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(GetLayer(layerIndex)); }

        /// <summary>Transitions are instant: an empty state info.</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        /// <summary>
        /// Always false because every switch is instant here, whereas Unity reports true while a
        /// blend between states is running.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            Layer l = GetLayer(layerIndex);
            if (l.State == null || l.State.Clip == null) return new AnimatorClipInfo[0];
            return new[] { new AnimatorClipInfo { m_Clip = l.State.Clip, m_Weight = 1f } };
        }

        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }

        public bool HasState(int layerIndex, int stateID) { return m_Controller != null && m_Controller.FindState(layerIndex, stateID) != null; }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return m_Controller?.m_States.SelectMany(Behaviours).OfType<T>().FirstOrDefault();
        }

        /// <summary>Advances every layer by deltaTime times speed and sends OnStateUpdate.</summary>
        public void Update(float deltaTime)
        {
            Bind();
            for (int i = 0; i < m_Layers.Count; i++)
            {
                Layer l = m_Layers[i];
                if (!l.Started) continue;
                float from = l.Time;
                l.Time += deltaTime * speed * (l.State != null ? l.State.Speed : 1f);
                if (l.State == null) continue;
                AnimatorStateInfo info = Info(l);
                int index = i;
                RuntimeAnimatorController.State state = l.State;
                foreach (StateMachineBehaviour b in Behaviours(state)) Guard(() => b.OnStateUpdate(this, info, index));
                if (l.State != state) continue;
                SendEvents(l, from);
                TakeTransition(l, i);
            }
        }

        void SendEvents(Layer l, float from)
        {
            if (l.State?.Clip == null) return;
            float length = Length(l);
            foreach (AnimationEvent e in l.State.Clip.events)
            {
                bool crossed = l.State.Loop ? System.MathF.Floor((l.Time - e.time) / length) > System.MathF.Floor((from - e.time) / length) : from < e.time && e.time <= l.Time;
                // A missing receiver is passed over silently, whereas Unity logs an error when an
                // animation event has no receiver.
                if (crossed) gameObject.SendMessage(e.functionName, e, SendMessageOptions.DontRequireReceiver);
            }
        }

        void TakeTransition(Layer l, int index)
        {
            RuntimeAnimatorController.Transition t = m_Controller.m_Transitions
                .Where(c => c.To.Layer == index && (c.From == null ? c.To != l.State : c.From == l.State))
                .OrderBy(c => c.From == null ? 0 : 1)
                .FirstOrDefault(c => c.Parameter == null ? l.Time >= Length(l) : GetBool(StringToHash(c.Parameter)));
            if (t == null) return;
            if (t.Parameter != null && m_Params.TryGetValue(StringToHash(t.Parameter), out object v) && v is Trigger trigger) trigger.Set = false;
            Leave(l, index);
            Enter(l, index, t.To, StringToHash(t.To.Name), 0f);
        }

        // ---- frame tick: every enabled animator on an active object advances by the frame's delta time ----
        static void EnsureTicking()
        {
            int f = Time.frameCount;
            if (s_TickFrame >= 0 && s_TickFrame <= f && f - s_TickFrame <= 1) return;
            s_TickFrame = f;
            EngineLoop.QueueFrameStart(Tick);
        }

        static void Tick()
        {
            s_TickFrame = Time.frameCount;
            EngineLoop.QueueFrameStart(Tick);
            s_Live.RemoveAll(a => a.m_Destroyed);
            foreach (Animator a in s_Live.ToArray())
            {
                if (!a.isActiveAndEnabled) continue;
                // AnimatePhysics animators advance here every frame like Normal ones, and
                // cullingMode is never checked, whereas Unity steps AnimatePhysics animators with
                // the physics loop and may cull animators that are not visible.
                a.Update(a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }
    }
}
