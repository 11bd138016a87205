// Stand-in for Unity's GraphicRaycaster: finds the raycast-target graphics of its canvas under a screen point, front-most first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }

        [SerializeField] bool m_IgnoreReversedGraphics = true;
        [SerializeField] BlockingObjects m_BlockingObjects = BlockingObjects.None;

        protected GraphicRaycaster() { }

        public bool ignoreReversedGraphics { get { return m_IgnoreReversedGraphics; } set { m_IgnoreReversedGraphics = value; } }
        public BlockingObjects blockingObjects { get { return m_BlockingObjects; } set { m_BlockingObjects = value; } }

        Canvas canvas { get { return GetComponent<Canvas>(); } }

        public override int sortOrderPriority
        {
            get
            {
                Canvas c = canvas;
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.EffectiveSortingOrder : base.sortOrderPriority;
            }
        }

        public override int renderOrderPriority
        {
            get
            {
                Canvas c = canvas;
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.rootCanvas.renderOrder : base.renderOrderPriority;
            }
        }

        public override Camera eventCamera
        {
            get
            {
                Canvas c = canvas;
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null)) return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        /// <summary>
        /// The blockingObjects setting has no effect in this stub, unlike Unity, which casts 2D
        /// and/or 3D physics rays so that colliders in front of the canvas can block hits.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = canvas;
            if (c == null || !c.enabled) return;
            Camera cam = eventCamera;
            Vector2 pointerPosition = eventData.position;
            List<Graphic> graphics = Graphic.GraphicsOf(c);
            var hits = new List<KeyValuePair<Graphic, int>>();
            for (int depth = 0; depth < graphics.Count; depth++)
            {
                Graphic g = graphics[depth];
                if (!g.raycastTarget || g.canvasRenderer.cull) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, pointerPosition, cam)) continue;
                if (!g.Raycast(pointerPosition, cam)) continue;
                hits.Add(new KeyValuePair<Graphic, int>(g, depth));
            }
            hits.Sort((a, b) => b.Value.CompareTo(a.Value));
            foreach (var hit in hits)
            {
                GameObject go = hit.Key.gameObject;
                Vector3 forward = hit.Key.transform.rotation * Vector3.forward;
                if (m_IgnoreReversedGraphics)
                {
                    Vector3 cameraForward = cam != null ? cam.transform.rotation * Vector3.forward : Vector3.forward;
                    if (Vector3.Dot(cameraForward, forward) <= 0) continue;
                }
                float distance = 0f;
                if (cam != null && c.renderMode != RenderMode.ScreenSpaceOverlay)
                {
                    Transform t = go.transform;
                    distance = Vector3.Dot(forward, t.position - cam.transform.position) / Vector3.Dot(forward, cam.transform.rotation * Vector3.forward);
                    if (distance < 0) continue;
                }
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = go,
                    module = this,
                    distance = distance,
                    screenPosition = pointerPosition,
                    index = resultAppendList.Count,
                    depth = hit.Value,
                    sortingLayer = c.sortingLayerID,
                    sortingOrder = c.EffectiveSortingOrder
                });
            }
        }
    }
}
