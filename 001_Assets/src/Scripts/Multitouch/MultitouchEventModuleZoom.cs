/*
 * Produces zoom begin, update and end events for the registered handlers from two sources. One is
 * the pinch distance of a doubletouch; the other is the mouse scroll wheel on devices without
 * touch support. Both paths share _CachedZoomData, _CurrentZoomVal and _ZoomActive, and they fill
 * the same event data object before each broadcast.
 */
using UnityEngine;
using UnityEngine.EventSystems; //required when using Event data.
using Quanolix.Utility;

namespace Our
{
    public class MultitouchEventModuleZoom : MultitouchEventModuleBase
    {
        private const string TAG = "MultitouchEventModuleZoom: ";
        /// <summary>
        /// Separate from the base class instance: every Awake overwrites it, so Get returns the
        /// last zoom module to wake.
        /// </summary>
        private static MultitouchEventModuleZoom _Instance;

        public bool _UseMouseScrollOnStandalone = true;
        public float _MouseWheelZoomSpeed = 1f;
        public bool _MouseWheelInverted = false;

        protected float _CurrentZoomVal = 0f;
        protected bool _ZoomActive = false;

        private ZoomEventData _CachedZoomData;
        private float _OriginalDistance;

        public static MultitouchEventModuleZoom Get()
        {
            return _Instance;
        }

        protected override void Awake()
        {
            base.Awake();
            _Instance = this;
            _CachedZoomData = new ZoomEventData(EventSystem.current);
        }

        protected virtual void Update()
        {
            HandleMouseWheel();
        }

        protected void HandleMouseWheel()
        {
            // The wheel path runs only when touch is not supported.
            if (Input.touchSupported)
            {
                return;
            }
            float zoomChange = Input.GetAxis("Mouse ScrollWheel") * _MouseWheelZoomSpeed;
            if (zoomChange != 0.0f)
            {
                if (_MouseWheelInverted)
                {
                    zoomChange = -zoomChange;
                }

                // A wheel run starts on the first scrolled frame and ends on the first frame
                // without scroll. Example: deltas 0.1, 0.1 and 0 send begin with zoom 0.1, then
                // update with zoom 0.2, then end with zoom 0 and delta 0.
                if (!_ZoomActive)
                {
                    _ZoomActive = true;
                    _CurrentZoomVal = 0f;
                    UpdateMouseWheelCachedZoomData(zoomChange);
                    ExecuteEvent(_CachedZoomData, ExecuteMultitouchEvents.zoomBeginHandler);
                }
                else
                {
                    UpdateMouseWheelCachedZoomData(zoomChange);
                    ExecuteEvent(_CachedZoomData, ExecuteMultitouchEvents.zoomUpdateHandler);
                }
                // Accumulated after the data is filled, because UpdateMouseWheelCachedZoomData
                // already adds the delta itself.
                _CurrentZoomVal += zoomChange;
            }
            else if (_ZoomActive)
            {
                _ZoomActive = false;
                _CurrentZoomVal = 0f;
                UpdateMouseWheelCachedZoomData(0f);
                ExecuteEvent(_CachedZoomData, ExecuteMultitouchEvents.zoomEndHandler);
            }
        }

        private void UpdateMouseWheelCachedZoomData(float zoomDelta)
        {
            _CachedZoomData._DeltaTime = 0f;
            _CachedZoomData._ZoomDelta = zoomDelta;
            _CachedZoomData._Zoom = _CurrentZoomVal + zoomDelta;
        }




        protected override bool OnMultitouchEventBeginImpl(DoubletouchEventData data)
        {
            _ZoomActive = true;
            _CurrentZoomVal = 0f;
            _OriginalDistance = data.Distance;
            _CachedZoomData.Reset();
            _CachedZoomData._Zoom = 0f;
            _CachedZoomData._ZoomDelta = 0f;
            _CachedZoomData._DeltaTime = 0f;
            ExecuteEvent(_CachedZoomData, ExecuteMultitouchEvents.zoomBeginHandler);
            return true;
        }

        protected override bool OnMultitouchEventUpdateImpl(DoubletouchEventData data)
        {
            // Zoom is the relative shrink of the finger distance, scaled by
            // App.Get().AproximatedScreenSize. Example: a start of 200 and a current distance of
            // 150 give 0.25 before scaling. Spreading to 300 gives -0.5, so pinching in is
            // positive.
            float newZoom = (_OriginalDistance - data.Distance) / _OriginalDistance;
            newZoom *= App.Get().AproximatedScreenSize;
            // The delta is taken against the last sent zoom, so the per-update deltas add up to
            // the current zoom.
            _CachedZoomData._ZoomDelta = newZoom - _CurrentZoomVal;
            _CachedZoomData._Zoom = newZoom;
            _CachedZoomData._DeltaTime = 0f;
            _CurrentZoomVal = newZoom;
            ExecuteEvent(_CachedZoomData, ExecuteMultitouchEvents.zoomUpdateHandler);
            return true;
        }

        protected override bool OnMultitouchEventEndImpl(DoubletouchEventData data)
        {
            _ZoomActive = false;
            // The end event carries the values from the last begin or update.
            ExecuteEvent(_CachedZoomData, ExecuteMultitouchEvents.zoomEndHandler);
            return true;
        }

        private void OnGUI()
        {
        }
    }
}
