// Stand-in for Unity's CanvasGroup: alpha, interactable and raycast blocking for a subtree; UI below is told when they change.
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        float m_Alpha = 1f;
        bool m_Interactable = true;
        bool m_BlocksRaycasts = true;
        bool m_IgnoreParentGroups;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { if (m_Interactable != value) { m_Interactable = value; NotifyChildren(); } }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { if (m_BlocksRaycasts != value) { m_BlocksRaycasts = value; NotifyChildren(); } }
        }

        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
            set { if (m_IgnoreParentGroups != value) { m_IgnoreParentGroups = value; NotifyChildren(); } }
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return blocksRaycasts; }

        // Alpha of the subtree at t: the product of the enabled groups up to one that ignores its parents.
        internal static float CombinedAlpha(Transform t)
        {
            float result = 1f;
            for (; t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.m_Components)
                {
                    if (!(c is CanvasGroup g) || !g.enabled || g.m_Destroyed) continue;
                    result *= g.alpha;
                    if (g.ignoreParentGroups) return result;
                }
            }
            return result;
        }

        void NotifyChildren()
        {
            if (m_GameObject == null) return;
            foreach (Component c in m_GameObject.GetComponentsInChildren(typeof(EventSystems.UIBehaviour), false))
            {
                ((EventSystems.UIBehaviour)c).SendCanvasGroupChanged();
            }
        }
    }
}
