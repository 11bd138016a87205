// Stand-in for Unity's UI Graphic: colour, material, raycast target, dirty flags rebuilt by CanvasUpdateRegistry, and
// colour / alpha cross-fades on the CanvasRenderer (at once when the duration is 0 or the object is inactive, else over frames).
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        bool m_VertsDirty;
        bool m_MaterialDirty;
        Coroutine m_ColorTween;
        CanvasRenderer m_CanvasRenderer;

        protected Graphic() { }

        /// <summary>
        /// Always null in this stub, so a graphic without its own material reports no material,
        /// unlike Unity, which gives the shared default canvas material.
        /// </summary>
        public static Material defaultGraphicMaterial { get { return null; } }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value) return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Canvas canvas { get { return Canvas.NearestCanvas(transform); } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null) m_CanvasRenderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
                return m_CanvasRenderer;
            }
        }

        // Draw order within the canvas (-1 when not under an enabled canvas): later siblings draw on top.
        public int depth
        {
            get
            {
                Canvas c = canvas;
                if (c == null || !isActiveAndEnabled) return -1;
                int index = 0;
                foreach (Graphic g in GraphicsOf(c))
                {
                    if (g == this) return index;
                    index++;
                }
                return -1;
            }
        }

        internal static List<Graphic> GraphicsOf(Canvas c)
        {
            var result = new List<Graphic>();
            foreach (Component comp in c.gameObject.GetComponentsInChildren(typeof(Graphic)))
            {
                var g = (Graphic)comp;
                if (g.isActiveAndEnabled && Canvas.NearestCanvas(g.transform) == c) result.Add(g);
            }
            return result;
        }

        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set
            {
                if (m_Material == value) return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public virtual Material materialForRendering { get { return material; } }
        /// <summary>
        /// Null in this stub, unlike Unity, which gives a plain white texture.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            if (!IsActive()) return;
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            m_VertsDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
        }

        public virtual void SetMaterialDirty()
        {
            if (!IsActive()) return;
            m_MaterialDirty = true;
            CanvasUpdateRegistry.RegisterCanvasElementForGraphicRebuild(this);
        }

        protected override void OnRectTransformDimensionsChange()
        {
            if (gameObject.activeInHierarchy) SetVerticesDirty();
        }

        protected override void OnBeforeTransformParentChanged()
        {
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        protected override void OnTransformParentChanged()
        {
            if (IsActive()) SetAllDirty();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            CanvasUpdateRegistry.UnRegisterCanvasElementForRebuild(this);
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties() { SetAllDirty(); }

        public virtual void Rebuild(CanvasUpdate update)
        {
            // Unlike Unity, this does not skip a graphic whose CanvasRenderer is culled.
            if (update != CanvasUpdate.PreRender) return;
            if (m_VertsDirty)
            {
                UpdateGeometry();
                m_VertsDirty = false;
            }
            if (m_MaterialDirty)
            {
                UpdateMaterial();
                m_MaterialDirty = false;
            }
        }

        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }

        /// <summary>
        /// Empty in this stub, unlike Unity, which passes materialForRendering and mainTexture to
        /// the CanvasRenderer.
        /// </summary>
        protected virtual void UpdateMaterial() { }

        // Builds the mesh as Unity would, then lets the mesh modifiers on this object change it; nothing is drawn.
        protected virtual void UpdateGeometry()
        {
            using (var vh = new VertexHelper())
            {
                OnPopulateMesh(vh);
                foreach (Component c in GetComponents(typeof(IMeshModifier)))
                {
                    // Unity calls ModifyMesh on every modifier and leaves the enabled check to the
                    // modifier; this stub skips disabled ones itself.
                    if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                    ((IMeshModifier)c).ModifyMesh(vh);
                }
                lastVertexCount = vh.currentVertCount;
            }
        }

        internal int lastVertexCount { get; private set; }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            Color c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin, 0f), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax, 0f), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax, 0f), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin, 0f), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        public virtual void SetNativeSize() { }

        // Valid unless an enabled raycast filter above says no (canvas groups stop counting at one that ignores its parents).
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return false;
            bool ignoreParentGroups = false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool continueTraversal = true;
                foreach (Component c in t.gameObject.m_Components.ToArray())
                {
                    if (c is Canvas cv && cv.enabled && cv.overrideSorting) continueTraversal = false;
                    if (!(c is ICanvasRaycastFilter filter)) continue;
                    if (c is Behaviour b && !b.enabled) continue;
                    bool valid = true;
                    if (c is CanvasGroup group)
                    {
                        if (!ignoreParentGroups)
                        {
                            if (group.ignoreParentGroups) ignoreParentGroups = true;
                            valid = filter.IsRaycastLocationValid(sp, eventCamera);
                        }
                    }
                    else
                    {
                        valid = filter.IsRaycastLocationValid(sp, eventCamera);
                    }
                    if (!valid) return false;
                }
                if (!continueTraversal) break;
            }
            return true;
        }

        /// <summary>
        /// Both return the point or rect unchanged, unlike Unity, which snaps them to pixels when
        /// the canvas is pixel perfect.
        /// </summary>
        public Vector2 PixelAdjustPoint(Vector2 point) { return point; }
        public Rect GetPixelAdjustedRect() { return rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f); }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha) return;
            CanvasRenderer cr = canvasRenderer;
            StopColorTween();
            Color start = cr.GetColor();
            if (start.Equals(targetColor)) return;
            if (duration <= 0f || !gameObject.activeInHierarchy)
            {
                cr.SetColor(TweenColor(start, targetColor, 1f, useRGB, useAlpha));
                return;
            }
            m_ColorTween = StartCoroutine(ColorTween(cr, start, targetColor, duration, ignoreTimeScale, useRGB, useAlpha));
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }

        void StopColorTween()
        {
            if (m_ColorTween != null) StopCoroutine(m_ColorTween);
            m_ColorTween = null;
        }

        static Color TweenColor(Color start, Color target, float t, bool useRGB, bool useAlpha)
        {
            Color c = Color.Lerp(start, target, t);
            if (!useRGB)
            {
                c.r = start.r;
                c.g = start.g;
                c.b = start.b;
            }
            if (!useAlpha) c.a = start.a;
            return c;
        }

        IEnumerator ColorTween(CanvasRenderer cr, Color start, Color target, float duration, bool ignoreTimeScale, bool useRGB, bool useAlpha)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                cr.SetColor(TweenColor(start, target, Mathf.Clamp01(elapsed / duration), useRGB, useAlpha));
                yield return null;
            }
            cr.SetColor(TweenColor(start, target, 1f, useRGB, useAlpha));
            m_ColorTween = null;
        }
    }
}
