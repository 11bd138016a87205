// Stand-in for Unity's Mask and RectMask2D: a Mask lets raycasts through only inside its rect; RectMask2D keeps its settings.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour, ICanvasRaycastFilter
    {
        [SerializeField] bool m_ShowMaskGraphic = true;

        protected Mask() { }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Graphic graphic { get { return GetComponent<Graphic>(); } }

        public bool showMaskGraphic
        {
            get { return m_ShowMaskGraphic; }
            set { if (m_ShowMaskGraphic != value) { m_ShowMaskGraphic = value; if (graphic != null) graphic.SetMaterialDirty(); } }
        }

        public virtual bool MaskEnabled() { return IsActive() && graphic != null; }

        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return true;
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
        }

        /// <summary>
        /// Unity builds a stencil material here when the mask is enabled, while this stub returns
        /// baseMaterial unchanged, so nothing is masked when drawing.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial) { return baseMaterial; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour, ICanvasRaycastFilter
    {
        protected RectMask2D() { }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Rect canvasRect
        {
            get
            {
                Canvas c = Canvas.NearestCanvas(transform);
                var corners = new Vector3[4];
                rectTransform.GetWorldCorners(corners);
                if (c != null)
                {
                    for (int i = 0; i < 4; i++) corners[i] = c.transform.InverseTransformPoint(corners[i]);
                }
                return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
            }
        }

        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return true;
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
        }

        /// <summary>
        /// Empty here, while Unity's RectMask2D clips its child graphics to its rect in this call.
        /// </summary>
        public virtual void PerformClipping() { }
    }
}
