// Stand-in for Unity's Canvas and RenderMode: sorting and camera state; ForceUpdateCanvases runs pending layout and graphic rebuilds.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();

        public static event WillRenderCanvases willRenderCanvases;

        int m_SortingOrder;
        bool m_OverrideSorting;

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float planeDistance { get; set; } = 100f;
        public bool pixelPerfect { get; set; }
        public bool overridePixelPerfect { get; set; }
        public int targetDisplay { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Always 0 in this stub; Unity gives the canvas's actual place in its render order.
        /// </summary>
        public int renderOrder { get { return 0; } }

        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        // A nested canvas sorts with its parent unless it overrides sorting.
        internal int EffectiveSortingOrder
        {
            get
            {
                Canvas parent = ParentCanvas(this);
                return parent == null || m_OverrideSorting ? m_SortingOrder : parent.EffectiveSortingOrder;
            }
        }

        public bool isRootCanvas { get { return ParentCanvas(this) == null; } }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Canvas c = ParentCanvas(this); c != null; c = ParentCanvas(c)) root = c;
                return root;
            }
        }

        public Rect pixelRect
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                if (rt == null) return new Rect(0f, 0f, 0f, 0f);
                Rect r = rt.rect;
                return new Rect(0f, 0f, r.width * scaleFactor, r.height * scaleFactor);
            }
        }

        // The nearest enabled Canvas above this one.
        static Canvas ParentCanvas(Canvas c)
        {
            for (Transform t = c.transform.parent; t != null; t = t.parent)
            {
                Canvas found = FindEnabledCanvas(t.gameObject);
                if (found != null) return found;
            }
            return null;
        }

        internal static Canvas FindEnabledCanvas(GameObject go)
        {
            foreach (Component comp in go.m_Components)
            {
                if (comp is Canvas canvas && canvas.enabled && !canvas.m_Destroyed) return canvas;
            }
            return null;
        }

        // The canvas a UI element under t draws in.
        internal static Canvas NearestCanvas(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                Canvas found = FindEnabledCanvas(t.gameObject);
                if (found != null) return found;
            }
            return null;
        }

        public static void ForceUpdateCanvases()
        {
            willRenderCanvases?.Invoke();
            UI.CanvasUpdateRegistry.PerformUpdate();
        }

        /// <summary>
        /// Both return null in this stub; Unity returns its built-in UI materials.
        /// </summary>
        public static Material GetDefaultCanvasMaterial() { return null; }
        public static Material GetETC1SupportedCanvasMaterial() { return null; }
    }
}
