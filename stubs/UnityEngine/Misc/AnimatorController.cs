// Stand-in for Unity's RuntimeAnimatorController, AnimationClip and AnimationEvent: the controller has no graph asset, so a host
// or test may describe its states, parameters and transitions with AddState/AddParameter/AddTransition; Animator runs them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public float time { get; set; }
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
        public AnimatorClipInfo animatorClipInfo { get; internal set; }
    }

    public sealed class AnimationClip : Object
    {
        public AnimationClip() { name = ""; }

        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];

        public void AddEvent(AnimationEvent evt) { events = events.Concat(new[] { evt }).ToArray(); }
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public sealed class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash { get { return Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>A state of the described graph.</summary>
        public sealed class State
        {
            public string Name;
            public string Tag = "";
            public int Layer;
            public AnimationClip Clip;
            public float Speed = 1f;
            public readonly List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();
            public float Length { get { return Clip != null ? Clip.length : 1f; } }
            public bool Loop { get { return Clip != null && Clip.isLooping; } }
        }

        /// <summary>A transition of the described graph; From null is the Any State.</summary>
        public sealed class Transition
        {
            public State From, To;
            public string Parameter;
        }

        internal readonly List<State> m_States = new List<State>();
        internal readonly List<Transition> m_Transitions = new List<Transition>();
        internal readonly List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
        internal readonly List<string> m_Layers = new List<string> { "Base Layer" };

        public RuntimeAnimatorController() { name = ""; }

        public AnimationClip[] animationClips { get { return m_States.Where(s => s.Clip != null).Select(s => s.Clip).Distinct().ToArray(); } }

        /// <summary>Host/test API: a state; the first state of a layer is its default state.</summary>
        public State AddState(string stateName, AnimationClip clip = null, string tag = "", int layer = 0, params StateMachineBehaviour[] behaviours)
        {
            while (m_Layers.Count <= layer) m_Layers.Add("Layer " + m_Layers.Count);
            var s = new State { Name = stateName, Clip = clip, Tag = tag ?? "", Layer = layer };
            s.Behaviours.AddRange(behaviours);
            m_States.Add(s);
            return s;
        }

        /// <summary>Host/test API: a parameter with its default value.</summary>
        public void AddParameter(string parameterName, AnimatorControllerParameterType type, float defaultValue = 0f)
        {
            m_Parameters.Add(new AnimatorControllerParameter { name = parameterName, type = type, defaultFloat = defaultValue, defaultInt = (int)defaultValue, defaultBool = defaultValue != 0f });
        }

        /// <summary>Host/test API: a transition between named states (from null: Any State), taken when the trigger or bool
        /// parameter is set (a trigger is used up); without a parameter, when the from-state's clip has played once.</summary>
        public Transition AddTransition(string from, string to, string parameter = null)
        {
            var t = new Transition { From = m_States.FirstOrDefault(s => s.Name == from), To = m_States.First(s => s.Name == to), Parameter = parameter };
            m_Transitions.Add(t);
            return t;
        }

        internal State FindState(int layer, int hash)
        {
            string layerName = layer < m_Layers.Count ? m_Layers[layer] : "";
            return m_States.FirstOrDefault(s => s.Layer == layer && (Animator.StringToHash(s.Name) == hash || Animator.StringToHash(layerName + "." + s.Name) == hash));
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }
}
