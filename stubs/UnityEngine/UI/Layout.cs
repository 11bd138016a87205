// Stand-in for Unity's layout interfaces, LayoutElement, LayoutUtility and LayoutRebuilder: a rebuild asks the layout elements
// for their sizes (children first) and then lets the layout controllers place things (parents first), horizontal then vertical.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }

    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }

    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1;
        [SerializeField] float m_MinHeight = -1;
        [SerializeField] float m_PreferredWidth = -1;
        [SerializeField] float m_PreferredHeight = -1;
        [SerializeField] float m_FlexibleWidth = -1;
        [SerializeField] float m_FlexibleHeight = -1;
        [SerializeField] int m_LayoutPriority = 1;

        protected LayoutElement() { }

        public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { if (m_IgnoreLayout != value) { m_IgnoreLayout = value; SetDirty(); } } }
        public virtual float minWidth { get { return m_MinWidth; } set { if (m_MinWidth != value) { m_MinWidth = value; SetDirty(); } } }
        public virtual float minHeight { get { return m_MinHeight; } set { if (m_MinHeight != value) { m_MinHeight = value; SetDirty(); } } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { if (m_PreferredWidth != value) { m_PreferredWidth = value; SetDirty(); } } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { if (m_PreferredHeight != value) { m_PreferredHeight = value; SetDirty(); } } }
        public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { if (m_FlexibleWidth != value) { m_FlexibleWidth = value; SetDirty(); } } }
        public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { if (m_FlexibleHeight != value) { m_FlexibleHeight = value; SetDirty(); } } }
        public virtual int layoutPriority { get { return m_LayoutPriority; } set { if (m_LayoutPriority != value) { m_LayoutPriority = value; SetDirty(); } } }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnTransformParentChanged() { SetDirty(); }

        protected override void OnDisable()
        {
            SetDirty();
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties() { SetDirty(); }
        protected override void OnBeforeTransformParentChanged() { SetDirty(); }

        protected void SetDirty()
        {
            if (!IsActive()) return;
            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }
    }

    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis) { return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect); }
        public static float GetPreferredSize(RectTransform rect, int axis) { return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect); }
        public static float GetFlexibleSize(RectTransform rect, int axis) { return axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect); }

        public static float GetMinWidth(RectTransform rect) { return GetLayoutProperty(rect, e => e.minWidth, 0); }
        public static float GetPreferredWidth(RectTransform rect) { return Mathf.Max(GetLayoutProperty(rect, e => e.minWidth, 0), GetLayoutProperty(rect, e => e.preferredWidth, 0)); }
        public static float GetFlexibleWidth(RectTransform rect) { return GetLayoutProperty(rect, e => e.flexibleWidth, 0); }
        public static float GetMinHeight(RectTransform rect) { return GetLayoutProperty(rect, e => e.minHeight, 0); }
        public static float GetPreferredHeight(RectTransform rect) { return Mathf.Max(GetLayoutProperty(rect, e => e.minHeight, 0), GetLayoutProperty(rect, e => e.preferredHeight, 0)); }
        public static float GetFlexibleHeight(RectTransform rect) { return GetLayoutProperty(rect, e => e.flexibleHeight, 0); }

        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            return GetLayoutProperty(rect, property, defaultValue, out ILayoutElement dummy);
        }

        // The value of the highest-priority element that gives one (negative means none); the largest among equal priorities.
        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue, out ILayoutElement source)
        {
            source = null;
            if (rect == null) return 0;
            float min = defaultValue;
            int maxPriority = int.MinValue;
            foreach (Component c in rect.GetComponents(typeof(ILayoutElement)))
            {
                var layoutComp = (ILayoutElement)c;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                int priority = layoutComp.layoutPriority;
                if (priority < maxPriority) continue;
                float prop = property(layoutComp);
                if (prop < 0) continue;
                if (priority > maxPriority)
                {
                    min = prop;
                    maxPriority = priority;
                    source = layoutComp;
                }
                else if (prop > min)
                {
                    min = prop;
                    source = layoutComp;
                }
            }
            return min;
        }
    }

    public class LayoutRebuilder : ICanvasElement
    {
        readonly RectTransform m_ToRebuild;

        LayoutRebuilder(RectTransform controller) { m_ToRebuild = controller; }

        public Transform transform { get { return m_ToRebuild; } }

        public bool IsDestroyed() { return m_ToRebuild == null; }

        public void Rebuild(CanvasUpdate executing)
        {
            if (executing != CanvasUpdate.Layout) return;
            RebuildNow(m_ToRebuild);
        }

        /// <summary>
        /// Unity returns the rebuilder to a shared pool here, while this stub does nothing and each
        /// mark creates a new rebuilder.
        /// </summary>
        public void LayoutComplete() { }
        public void GraphicUpdateComplete() { }

        public override bool Equals(object obj) { return obj is LayoutRebuilder other && ReferenceEquals(other.m_ToRebuild, m_ToRebuild); }
        /// <summary>
        /// Unity caches the transform's hash when the rebuilder is created, so it stays the same
        /// after the transform is destroyed. Here it drops to 0 once the transform is destroyed,
        /// because == null is true for a destroyed object.
        /// </summary>
        public override int GetHashCode() { return m_ToRebuild != null ? m_ToRebuild.GetHashCode() : 0; }
        public override string ToString() { return "(Layout Rebuilder for) " + m_ToRebuild; }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { RebuildNow(layoutRoot); }

        // Marks the topmost layout group above rect (or rect itself when it controls layout) for the next rebuild.
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null || !rect) return;
            RectTransform layoutRoot = rect;
            while (true)
            {
                var parent = layoutRoot.parent as RectTransform;
                if (!ValidLayoutGroup(parent)) break;
                layoutRoot = parent;
            }
            if (layoutRoot == rect && !ValidController(layoutRoot)) return;
            CanvasUpdateRegistry.TryRegisterCanvasElementForLayoutRebuild(new LayoutRebuilder(layoutRoot));
        }

        static bool Usable(Component c) { return !(c is Behaviour b) || b.isActiveAndEnabled; }

        static bool ValidLayoutGroup(RectTransform parent)
        {
            if (parent == null) return false;
            foreach (Component c in parent.GetComponents(typeof(ILayoutGroup)))
            {
                if (Usable(c)) return true;
            }
            return false;
        }

        static bool ValidController(RectTransform rect)
        {
            if (rect == null) return false;
            foreach (Component c in rect.GetComponents(typeof(ILayoutController)))
            {
                if (Usable(c)) return true;
            }
            return false;
        }

        static List<Component> UsableComponents(RectTransform rect, Type type)
        {
            var list = new List<Component>();
            foreach (Component c in rect.GetComponents(type))
            {
                if (Usable(c)) list.Add(c);
            }
            return list;
        }

        static void RebuildNow(RectTransform rect)
        {
            if (rect == null || !rect) return;
            PerformLayoutCalculation(rect, e => e.CalculateLayoutInputHorizontal());
            PerformLayoutControl(rect, e => e.SetLayoutHorizontal());
            PerformLayoutCalculation(rect, e => e.CalculateLayoutInputVertical());
            PerformLayoutControl(rect, e => e.SetLayoutVertical());
        }

        static void PerformLayoutControl(RectTransform rect, Action<ILayoutController> action)
        {
            if (rect == null) return;
            List<Component> controllers = UsableComponents(rect, typeof(ILayoutController));
            if (controllers.Count == 0) return;
            foreach (Component c in controllers)
            {
                if (c is ILayoutSelfController) action((ILayoutController)c);
            }
            foreach (Component c in controllers)
            {
                if (!(c is ILayoutSelfController)) action((ILayoutController)c);
            }
            for (int i = 0; i < rect.childCount; i++) PerformLayoutControl(rect.GetChild(i) as RectTransform, action);
        }

        static void PerformLayoutCalculation(RectTransform rect, Action<ILayoutElement> action)
        {
            if (rect == null) return;
            List<Component> elements = UsableComponents(rect, typeof(ILayoutElement));
            if (elements.Count == 0 && UsableComponents(rect, typeof(ILayoutGroup)).Count == 0) return;
            for (int i = 0; i < rect.childCount; i++) PerformLayoutCalculation(rect.GetChild(i) as RectTransform, action);
            foreach (Component c in elements) action((ILayoutElement)c);
        }
    }
}
