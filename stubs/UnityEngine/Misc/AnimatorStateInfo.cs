// Stand-in for Unity's AnimatorStateInfo and AnimatorClipInfo: snapshots of an Animator layer.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_ShortName, m_FullPath, m_Tag;
        internal float m_NormalizedTime, m_Length, m_Speed;
        internal bool m_Loop;

        public int shortNameHash { get { return m_ShortName; } }
        public int fullPathHash { get { return m_FullPath; } }
        public int nameHash { get { return m_FullPath; } }
        public int tagHash { get { return m_Tag; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        /// <summary>
        /// Fixed at 1 in this stub, whereas Unity reports the value of the state's speed multiplier
        /// parameter.
        /// </summary>
        public float speedMultiplier { get { return 1f; } }
        public bool loop { get { return m_Loop; } }

        /// <summary>True for the state's short name or its full path ("Base Layer.Name").</summary>
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h != 0 && (h == m_ShortName || h == m_FullPath);
        }

        public bool IsTag(string tag) { return Animator.StringToHash(tag) == m_Tag; }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        internal float m_Weight;
        public AnimationClip clip { get { return m_Clip; } }
        public float weight { get { return m_Weight; } }
    }
}
