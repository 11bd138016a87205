/*
 * Keeps a screen-space HUD attached to a world-space point. On first enable the anchor creates a
 * container under HUDScreen and puts an instance of _UIPrefab in it. The container is ordered by
 * SortOrderPriority and carries a HUDWorldToScreenTransform. Each Update moves the anchor to its
 * pivot plus _PivotOffset, unless offset editing is on, and caches two world points around it; the
 * container reads these through GetWorldSpaceRect to size the HUD. Enabling, disabling and
 * destroying the anchor shows, hides and removes the container.
 */
using UnityEngine;

namespace Our.UI
{
	public class HUDWorldSpaceAnchor : MonoBehaviour {
		private const string TAG = "HUDWorldSpaceAnchor: ";
        [Tooltip("If selected, this component will be drawn outside of canvas bounds.")]
        public bool _ClampToCanvasBounds = false;

		[Tooltip("Canvas size is decreased by this ammount of pixels.")]
        [SerializeField]
        protected Vector2 _CanvasBoundsOffset = new Vector2(0.0f, 0.0f);

        /// <summary>
        /// Scaled by the anchor's localScale, so (10, 20) at scale (2, 2, 2) gives (20, 40);
        /// HUDWorldToScreenTransform narrows its clamping range by this on each side.
        /// </summary>
        public Vector2 CanvasBoundsOffset
        {
            get { return new Vector2(_CanvasBoundsOffset.x * transform.localScale.x, _CanvasBoundsOffset.y * transform.localScale.y); }
        }

        [SerializeField]
        protected GameObject
			_UIPrefab = null;

		protected GameObject
			_UIPrefabInstance = null;

        public GameObject UIPrefabInstance
        {
            get { return _UIPrefabInstance; }
        }

        [SerializeField]
        protected GameObject _AlternativePivot = null;

        [SerializeField]
        protected int _SortOrderPriority = 0;

        public int SortOrderPriority
        {
            get { return _SortOrderPriority; }
        }

		protected virtual void Awake() {
			if (_UIPrefab == null) {
				Debug.LogError("HUDWorldSpaceAnchor: HUD prefab is not set on: " + gameObject.name); 
			}
		}

        private void OnEnable()
        {
            // The container is created only once; later enables just reactivate it, and the
            // instance, parented under it, shows and hides with it.
            if (_ScreenSpaceTransform == null) {
                _ScreenSpaceTransform = CreateScreenSpaceTranformObject();
                _UIPrefabInstance = Instantiate(_UIPrefab);
                _UIPrefabInstance.transform.SetParent(_ScreenSpaceTransform, false);
            }
            else {
                _ScreenSpaceTransform.gameObject.SetActive(true);
            }
        }

        private void OnDisable()
        {
            if (_ScreenSpaceTransform != null) {
                _ScreenSpaceTransform.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns null when the object has no anchor or the anchor has not yet created its
        /// instance; inactive children are searched too.
        /// </summary>
        public static T GetHudComponent<T>(GameObject anchorObject)
			where T : MonoBehaviour {

			HUDWorldSpaceAnchor anchor = anchorObject.GetComponent<HUDWorldSpaceAnchor> ();
			if (anchor != null && anchor._UIPrefabInstance != null) {
				T component = anchor._UIPrefabInstance.GetComponentInChildren<T>(true);
				return component;
			}
			return null;
		}

		public T GetHudComponent<T>(string ID)
			where T : Component {
            return _UIPrefabInstance.GetComponentWithID<T>(ID);
		}

		// Use this for getting inner HUD of this anchor
		public T GetHudComponent<T>()
			where T : MonoBehaviour {

			T component = _UIPrefabInstance.GetComponentInChildren<T>(true);
			return component;
		}

		virtual protected void Start() {
		}

		/// <summary>
		/// While on, UpdateWorldPlanePosition stores the anchor's current offset from its pivot
		/// into _PivotOffset instead of moving the anchor.
		/// </summary>
		public void StartOffsetEditing() {
			_EditorEditingStarted = true;
		}

		public void StopOffsetEditing() {
			_EditorEditingStarted = false;
		}

		public bool IsEditorOffsetEditingEnabled () {
			return _EditorEditingStarted;
		}

		protected Transform _ScreenSpaceTransform = null;

		[SerializeField]
		protected Vector3 _PivotOffset = Vector3.zero;

		protected bool _EditorEditingStarted = false;

		private Transform CreateScreenSpaceTranformObject () {
			if (HUDScreen.Get () == null) {
				Debug.LogError("HUDWorldSpaceAnchor: Dynamic HUD screen doesn't exist in scene, HUD will not be shown for: " + gameObject.name); 
			}

            // The index is taken before the container exists, so the new object is not among the
            // children it is sorted against.
            int siblingIdx = GetSiblingIdxFromPriority(_SortOrderPriority);

            GameObject transformContainer = new GameObject("screen_transform_" + gameObject.name);
			transformContainer.transform.SetParent (HUDScreen.Get ().transform, false);

			transformContainer.transform.Reset ();
			transformContainer.transform.SetSiblingIndex (siblingIdx);

            HUDWorldToScreenTransform component = transformContainer.AddComponent<HUDWorldToScreenTransform>();
			component.WorldSpaceAnchor = this;

			return transformContainer.transform;
		}

        /// <summary>
        /// Scans HUDScreen's children from the end and returns the slot after the last container
        /// whose priority is at most Priority, else 0; children without the component are skipped.
        /// With priorities 0, 0, 5 and Priority 2, the scan passes index 2, stops at index 1 and
        /// returns 2, so the new container goes after the equal or lower priorities and before the
        /// 5.
        /// </summary>
        protected int GetSiblingIdxFromPriority(int Priority)
        {
            Transform hudScreen = HUDScreen.Get().transform;
            for (int idx = hudScreen.childCount - 1; idx >= 0; idx--)
            {
                HUDWorldToScreenTransform hudTransform = hudScreen.GetChild(idx).GetComponent<HUDWorldToScreenTransform>();
                if (hudTransform != null)
                {
                    if (hudTransform.SortOrderPriority <= Priority)
                    {
                        return idx + 1;
                    }
                }
            }
            return 0;
        }

		virtual protected void Update() {
			// A skinned mesh gives its local bounds centre plus its world position, other
			// renderers give their world bounds centre, and no renderer gives the pivot's
			// position. Unless offset editing is on, UpdateWorldPlanePosition then resets the
			// position to the pivot plus _PivotOffset.
			if (_AlternativePivot != null) {
				if (_AlternativePivot.GetComponent<Renderer> () != null) {
					SkinnedMeshRenderer renderer = _AlternativePivot.GetComponent<Renderer> () as SkinnedMeshRenderer;
					if (renderer != null) {
						transform.position = renderer.localBounds.center + renderer.transform.position;
					}
					else {
						transform.position = _AlternativePivot.GetComponent<Renderer> ().bounds.center;
					}
				}
				else {
					transform.position = _AlternativePivot.transform.position;
				}
			}
			UpdateWorldPlanePosition ();
		}

		virtual protected void OnDestroy() {
			// Both objects live under HUDScreen, not under this anchor, so they are not destroyed
			// with it.
			if (_ScreenSpaceTransform != null) {
				Destroy(_ScreenSpaceTransform.gameObject);
			}
			if (_UIPrefabInstance != null) {
				Destroy(_UIPrefabInstance);
			}
		}

		private void OnDrawGizmosSelected() {
			UpdateWorldPlanePosition ();

			Gizmos.color = new Color(0, 1, 1, 0.25f);
			Gizmos.DrawIcon (transform.position, "hud_anchor", true);

			if (Camera.main != null) {
				Matrix4x4 transformMatrix = new Matrix4x4();

				Transform mainCamera = Camera.main.transform;
				Vector3 planeOffset = (_CachedWorldPlanePoints[0] + _CachedWorldPlanePoints[1]) * 0.5f;
				transformMatrix.SetColumn(0, mainCamera.right);
				transformMatrix.SetColumn(1, mainCamera.up);
				transformMatrix.SetColumn(2, -mainCamera.forward);
				transformMatrix.SetColumn(3, planeOffset);

				Gizmos.matrix = transformMatrix;

				Vector3 planeSize = Vector3.one * Vector3.Distance(_CachedWorldPlanePoints[0], _CachedWorldPlanePoints[1]);
				planeSize.z = 0.001f;
				Gizmos.color = new Color(0, 0, 0, 0.25f);
				Gizmos.DrawCube(Vector3.zero, planeSize);

				Gizmos.color = new Color(1, 0.1f, 0.1f, 1);
				Gizmos.DrawWireCube(Vector3.zero, planeSize);

			} else {
				Gizmos.color = Color.red;
				Gizmos.DrawWireSphere (this.transform.position, this.transform.localScale.x);

				Vector3 size = Vector3.one * 0.125f;
				Gizmos.DrawCube (_CachedWorldPlanePoints [0], size);
				Gizmos.DrawCube (_CachedWorldPlanePoints [1], size);
			}
		}

		private void UpdateWorldPlanePosition() {
			Transform attachToTransform = this.transform.parent;
			if (attachToTransform == null) {
				Debug.LogError("HUDWorldSpaceAnchor: Anchor must be a child of another GameObject!"); 
			}
			if (_AlternativePivot != null) {
				attachToTransform = _AlternativePivot.transform;
			}

			if (_EditorEditingStarted) {
				_PivotOffset = this.transform.position - attachToTransform.position;
			}
			else {
				Vector3 localPosition = attachToTransform.position + _PivotOffset;

				if (localPosition != this.transform.position) {
					this.transform.position = attachToTransform.position + _PivotOffset;
				}
			}

			// Two screen corners become world points one unit in front of the main camera; their
			// normalized difference is a unit vector along the screen diagonal.
			Vector3 screenPointStart = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 1));
			Vector3 screenPointFinish = Camera.main.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, 1));
			Vector3 vec = (screenPointFinish - screenPointStart).normalized;

			// With uniform scale s the two points sit s either side of the anchor, 2s apart;
			// HUDWorldToScreenTransform projects them to set the HUD's size.
			_CachedWorldPlanePoints [0] = this.transform.position - Vector3.Scale(this.transform.localScale, vec);
			_CachedWorldPlanePoints [1] = this.transform.position + Vector3.Scale(this.transform.localScale, vec);
		}
		private Vector3[] _CachedWorldPlanePoints = new Vector3[2];

		public void GetWorldSpaceRect(out Vector3 leftBottom, out Vector3 rightTop) {
			leftBottom = _CachedWorldPlanePoints [0];
			rightTop = _CachedWorldPlanePoints [1];
		}
	}
}
