/*
 * Places and scales one HUD container on the canvas so it follows its HUDWorldSpaceAnchor. Awake
 * caches the rect's diagonal, then fixes the rect at 150 by 150 with bottom-left anchors and
 * pivot. Each Update projects the anchor's two world points to set a uniform scale. It then
 * projects the anchor position to set anchoredPosition, clamped to the canvas when the anchor asks
 * for it. The position helpers convert the resulting localPosition into centred or normalized
 * canvas coordinates.
 */
using UnityEngine;

namespace Our.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class HUDWorldToScreenTransform : MonoBehaviour {
		private const string TAG = "HUDWorldToScreenTransform: ";
		
		public HUDWorldSpaceAnchor WorldSpaceAnchor
        {
            get { return _WorldSpaceAnchor; }
            set { _WorldSpaceAnchor = value; }
        }

        public int SortOrderPriority
        {
            get { if (WorldSpaceAnchor == null) { return 0; } return WorldSpaceAnchor.SortOrderPriority; }
        } 

		protected HUDWorldSpaceAnchor _WorldSpaceAnchor = null;

		private float _CachedDefaultPixelSize = 1.0f;

		protected static Vector2 _HUDUISIZE = new Vector2(150.0f, 150.0f);

		protected virtual void Awake() {
			RectTransform rectT = (RectTransform)this.transform;
			Rect rt = rectT.rect;
			// Read before sizeDelta changes below; this diagonal is the on-screen length that
			// counts as scale 1.
			_CachedDefaultPixelSize = Mathf.Sqrt(rt.width * rt.width + rt.height * rt.height);

			rectT.sizeDelta = _HUDUISIZE;
			rectT.anchorMin = Vector2.zero;
			rectT.anchorMax = Vector2.zero;
			rectT.pivot = Vector2.zero;
		}

		protected virtual void Start() {
			// AddComponent runs Awake before the anchor assigns WorldSpaceAnchor, so the check
			// waits until Start.
			if (_WorldSpaceAnchor == null) {
				Debug.LogError("HUDWorldToScreenTransform:  Was NOT SPAWNED by dynamic HUD ACTOR, this component can't be placed in scene: " + gameObject.name); 
			}
		}

		protected virtual void Update() {
			// Scale comes first, since the position step centres the rect using the new
			// localScale.
			UpdateOnScreenScale(Camera.main);
			UpdateOnScreenPosition(Camera.main);
		}

		protected virtual void OnDestroy() {
		}

		public Vector2 GetCanvasPosition () {
			Vector2 centeredPos = GetCenteredPosition ();
			Rect canvasRect = GetCanvasRect ();

			centeredPos.x -= canvasRect.width * 0.5f;
			centeredPos.y -= canvasRect.height * 0.5f;

			return centeredPos;
		}

		public Vector2 GetCenteredPosition () {
			Vector2 pos = (Vector2)transform.localPosition;
			// Adds half the scaled size to the bottom-left pivot position to get the rect's
			// centre.
			pos.x += _HUDUISIZE.x * (0.5f * transform.localScale.x);
			pos.y += _HUDUISIZE.y * (0.5f * transform.localScale.y);

			return pos;
		}

		// Returns position normalized for Canvas Rect: (0, 0) - left bottom, (1, 1) - right top
		public Vector2 GetRelativeCanvasPosition () {
			Vector2 pos = GetCenteredPosition ();
			Rect canvasRect = GetCanvasRect ();

			pos.x /= canvasRect.width;
			pos.y /= canvasRect.height;

			return pos;
		}

		public Rect GetCanvasRect () {
			return ((RectTransform)UIRoot.Get ().transform).rect;
		}

		protected void UpdateOnScreenScale (Camera cam) {
			Vector3 leftBottom = Vector3.zero;
			Vector3 rightTop = Vector3.zero;
			_WorldSpaceAnchor.GetWorldSpaceRect(out leftBottom, out rightTop);

			Vector2 screenPointStart = (Vector2)cam.WorldToViewportPoint (leftBottom);
			Vector2 screenPointFinish = (Vector2)cam.WorldToViewportPoint (rightTop);

			// Unless clamping is on, a HUD whose world rect is more than half a viewport off the
			// left or right is hidden by zero scale.
			if (!_WorldSpaceAnchor._ClampToCanvasBounds)
            {
                if (screenPointFinish.x < -0.5f || screenPointStart.x > 1.5f)
                {
                    this.transform.localScale = Vector3.zero;
                    return;
                }
            }

            Rect canvasRect = ((RectTransform)UIRoot.Get().transform).rect;
			screenPointStart.x *= canvasRect.width;
			screenPointStart.y *= canvasRect.height;
			screenPointFinish.x *= canvasRect.width;
			screenPointFinish.y *= canvasRect.height;

			// On a 1920 by 1080 canvas, viewport points (0.4, 0.4) and (0.5, 0.5) become (768,
			// 432) and (960, 540), 220.3 pixels apart; with a cached diagonal of 141.4 the scale
			// is about 1.56.
			float distPixels = Vector2.Distance (screenPointStart, screenPointFinish);
			float scale = distPixels / _CachedDefaultPixelSize;
			this.transform.localScale = new Vector3(scale, scale, scale);
		}

		protected void UpdateOnScreenPosition (Camera cam) {
			// Get position in viewport space:
			// an axis starting from the bottom left of the viewport (0,0) to top right (1,1)
			Rect canvasRect = ((RectTransform)UIRoot.Get ().transform).rect;
			Rect rectTransform = ((RectTransform)this.transform).rect;
			Vector3 viewportPoint = cam.WorldToViewportPoint (_WorldSpaceAnchor.transform.position);

			// Subtracting half the scaled size centres the rect on the projected point, since its
			// pivot is bottom-left.
			viewportPoint.x = viewportPoint.x * canvasRect.width - rectTransform.width * this.transform.localScale.x * 0.5f;
			viewportPoint.y = viewportPoint.y * canvasRect.height - rectTransform.height * this.transform.localScale.y * 0.5f;

			if (_WorldSpaceAnchor._ClampToCanvasBounds) {
				float offsetWidth = _HUDUISIZE.x * 0.5f * this.transform.localScale.x;
				float offsetHeight = _HUDUISIZE.y * 0.5f * this.transform.localScale.y;
				Vector2 canvasOffset = _WorldSpaceAnchor.CanvasBoundsOffset;
				// Keeps the HUD's centre inside the canvas inset by CanvasBoundsOffset; with
				// canvas width 1920, scale 1 and no offset, x stays within -75 to 1845.
				viewportPoint.x = Mathf.Clamp (viewportPoint.x, -offsetWidth + canvasOffset.x, canvasRect.width - offsetWidth - canvasOffset.x);
				viewportPoint.y = Mathf.Clamp (viewportPoint.y, -offsetHeight + canvasOffset.y, canvasRect.height - offsetHeight - canvasOffset.y);
			}

			((RectTransform)this.transform).anchoredPosition = (Vector2)viewportPoint;
		}
	}
}
