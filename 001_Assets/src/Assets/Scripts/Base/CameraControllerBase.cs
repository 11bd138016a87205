/*
 * Serves as the shared base for camera controllers that react to drag, zoom and ground clicks,
 * with subclasses supplying the behaviour. Start caches the camera's frustum planes and hooks the
 * abstract OnClick onto the ground collider click events. It then registers this GameObject with
 * the multitouch input module as its camera drag handler and with the zoom module as an event
 * handler. OnDestroy undoes only the click subscriptions. The static Get returns the military base
 * controller if one exists, else the combat controller.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our
{

    [RequireComponent(typeof(Camera))]
    public abstract class CameraControllerBase : MonoBehaviour, IEventSystemHandler,IBeginCameraDragHandler, ICameraDragHandler, IEndCameraDragHandler,
    IZoomBeginEventHandler, IZoomUpdateEventHandler, IZoomEndEventHandler, IZoomEventsHandler
    {
        private const string TAG = "CameraControllerBase: ";

        /// <summary>
        /// Holds the planes from the last UpdateFrustumPlanes call; they go stale once the camera
        /// moves unless a subclass calls it again.
        /// </summary>
        protected Plane[] _FrustumPlanes;  // Frustum planes of the camera

        public abstract void OnBeginCameraDrag(PointerEventData data);
        public abstract void OnCameraDrag(PointerEventData data);
        public abstract void OnEndCameraDrag(PointerEventData data);
        public abstract void OnClick();

        public abstract void OnZoomBegin(ZoomEventData data);
        public abstract void OnZoomUpdate(ZoomEventData data);
        public abstract void OnZoomEnd(ZoomEventData data);

        public abstract float GetZoomFactor();

        public Plane[] FrustumPlanes { get { return _FrustumPlanes; } }   // Cached frustum planes of the camera

        // Static getter
        public static CameraControllerBase Get()
        {
            // The military base controller wins when both report an instance; otherwise the combat
            // controller's result is returned, which may itself be null.
            if (MilitaryBaseCameraController.Get() != null)
            {
                return MilitaryBaseCameraController.Get();
            }
            else
            {
                return CombatCameraController.Get();
            }
        }

        protected virtual void Start()
        {
            // Cache current frustom planes
            UpdateFrustumPlanes();

            // Register click event
            if (GroundUICollider.Get())
            {
                GroundUICollider.Get()._OnGroundColliderClicked += OnClick;
                // The defense editor collider is only subscribed when the main ground collider
                // exists, and OnDestroy mirrors that same nesting.
                if (GroundUIColliderDefenseEditor.Get() != null)
                {
                    GroundUIColliderDefenseEditor.Get()._OnGroundColliderClicked += OnClick;
                }
            }
            else
            {
                Debug.LogError(TAG + "Ground UI collider does not exist!");
            }
            // Register as the game handler
            MultitouchInputModule inputModule = EventSystem.current.GetComponent<MultitouchInputModule>();
            // Registration happens only if the current EventSystem carries a
            // MultitouchInputModule, and zoom registration also needs a MultitouchEventModuleZoom
            // on that object.
            if(inputModule != null)
            {
                inputModule.CameraDragHandler = this.gameObject;
                MultitouchEventModuleZoom eventModuleZoom = inputModule.GetComponent<MultitouchEventModuleZoom>();
                if(eventModuleZoom != null)
                {
                    eventModuleZoom.AddEventHandler(this.gameObject);
                }
            }
        }

        protected void UpdateFrustumPlanes()
        {
            // Update frustum planes
            _FrustumPlanes = GeometryUtility.CalculateFrustumPlanes(Camera);
        }

        protected virtual void OnDestroy()
        {
            if (GroundUICollider.Get())
            {
                GroundUICollider.Get()._OnGroundColliderClicked -= OnClick;
                if (GroundUIColliderDefenseEditor.Get())
                {
                    GroundUIColliderDefenseEditor.Get()._OnGroundColliderClicked -= OnClick;
                }
            }
        }

        /// <summary>
        /// Looks the Camera up on every access; RequireComponent guarantees one is present.
        /// </summary>
        public Camera Camera { get { return GetComponent<Camera>(); } }

        protected Vector3 GetCameraDragPlanePosition(Vector2 cursorScreenPos)
        {
            // Translate mouse position into world placement
            Vector3 pos;
            Quaternion rot;
            // Projects the screen position onto the GroundPlane layer; only the world position is
            // kept and the rotation output is discarded.
            RaycastUtils.TranslateCursorPositionToWorld(GetComponent<Camera>(), RaycastUtils.StringToLayerMask("GroundPlane"), cursorScreenPos, out pos, out rot);

            return pos;
        }
    }
    }
