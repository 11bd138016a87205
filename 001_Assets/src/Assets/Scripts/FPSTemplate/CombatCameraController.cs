/*
 * Drives a combat camera that pans sideways and zooms along its view direction, kept inside a
 * world bounding box. The drag, zoom and screen-edge callbacks only update stored offsets and set
 * a dirty flag. Update then applies them once per frame: it rebuilds the position from the start
 * position plus the accumulated offset, and afterwards pushes the camera back inside the bounds.
 * The drag and zoom callbacks and edge movement are ignored while control is disabled or a
 * flythrough is running. The first instance registered in Awake is the one that Get returns.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our
{
    public class CombatCameraController : CameraControllerBase
    {

        private const string TAG = "CombatCameraController: ";

        // delegates
        
        public delegate void FlythroughEndedDelegate();

        // private static fields

        private static CombatCameraController _Instance = null;

        // public fields

        [SerializeField]
        public bool _AllowCameraControl = true;

        [SerializeField]
        protected bool _AllowFlythrough = true;

        [SerializeField]
        protected float _FlythroughSpeed = 2.0f;

        /// <summary>
        /// The zoom amount is clamped to the range from minus _MaxZoomIn to plus _MaxZoomOut. With
        /// the defaults that is -5 to 5 units along the view axis.
        /// </summary>
        [SerializeField]
        protected float _MaxZoomIn = 5.0f;

        [SerializeField]
        protected float _MaxZoomOut = 5.0f;

        /// <summary>
        /// Only the x and z ranges matter here. ClampCameraToBounds keeps the ground point under
        /// the view centre within them, and CalcLeftRightMostCameraPosition reads the x range.
        /// </summary>
        [SerializeField]
        protected Bounds _WorldMovementBounds;

        /// <summary>
        /// Scales the squared edge term in ScreenEdgeMoveCamera; the worked example is there.
        /// </summary>
        [SerializeField]
        protected float _EdgeMoveSpeed = 0.15f;
        
        // private fields

        private bool _ShouldUpdateCameraPosition = false;
        /// <summary>
        /// Total displacement from _InitialCameraPosition. Update sets the position to their sum,
        /// so anything that moves the camera must also change this offset or it is undone on the
        /// next update.
        /// </summary>
        private Vector3 _CameraMoveOffset = new Vector3();

        /// <summary>
        /// Drag points on the drag plane. Update moves the camera by last minus current, keeping
        /// only the x component.
        /// </summary>
        private Vector3 _LastPointerDragPosition = new Vector3();
        private Vector3 _CurrentPointerDragPosition = new Vector3();

        /// <summary>
        /// Update moves the camera by the difference between these two and then makes them equal,
        /// so each zoom step is applied once.
        /// </summary>
        private float _LastZoomAmmount = 0;
        private float _CurrentZoomAmmount = 0;

        protected bool _IsInFlyThrough = false;
        protected bool _UseFlythroughSpeedup = false;
        /// <summary>
        /// Captured in Start. It is the base of every position Update computes and of the fully
        /// zoomed-out position.
        /// </summary>
        private Vector3 _InitialCameraPosition = new Vector3();

        // delegate objects
        protected FlythroughEndedDelegate _FlythroughEnded = null;

        // Public static API

        public static CombatCameraController Get()
        {
            return _Instance;
        }


        private void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists!");
            }
        }

        protected override void Start()
        {
            base.Start();
            // Orthographic transparency sorting orders transparent objects by distance along the
            // view direction rather than by distance from the camera point.
            Camera.transparencySortMode = TransparencySortMode.Orthographic;
            _InitialCameraPosition = transform.position;
        }
        
        void Update()
        {
            if (_ShouldUpdateCameraPosition)
            {
                // A growing zoom amount moves the camera backwards: going from 0 to 2 gives
                // zoomChange -2, so the offset gains forward times -2.
                float zoomChange = _LastZoomAmmount - _CurrentZoomAmmount;
                _CameraMoveOffset += transform.forward * zoomChange;
                _LastZoomAmmount = _CurrentZoomAmmount;

                Vector3 moveChange = _LastPointerDragPosition - _CurrentPointerDragPosition;
                // Zeroing y and z limits dragging to sideways panning along world x.
                moveChange.y = moveChange.z = 0.0f;
                _CameraMoveOffset += moveChange;

                // The position is rebuilt from scratch rather than incremented, so the offset is
                // the single record of where the camera should be.
                transform.position = _InitialCameraPosition + _CameraMoveOffset;
                _ShouldUpdateCameraPosition = false;
            }
            // Clamping and frustum updates run every frame, not only when input arrived.
            ClampCameraToBounds();
            UpdateFrustumPlanes();
        }
        
        // inheritance

        public override float GetZoomFactor()
        {
            // Ranges from -_MaxZoomIn/_MaxZoomOut to 1; with the defaults of 5 and 5, a zoom of
            // 2.5 gives 0.5. If _MaxZoomOut is zero, this float division yields infinity or NaN.
            return _CurrentZoomAmmount / _MaxZoomOut;
        }

        /// <summary>
        /// The callback runs before this method returns, so _IsInFlyThrough is true only while it
        /// executes, and input arriving during it is ignored. A null callback is replaced by an
        /// empty one so the invocation below does not throw, and the field is cleared afterwards.
        /// </summary>
        public void StartFlythrough(FlythroughEndedDelegate onFlythroughEnded)
        {
            if (onFlythroughEnded == null)
            {
                _FlythroughEnded = () => { /* empty */ };
            }
            else
            {
                _FlythroughEnded += onFlythroughEnded;
            }
            _UseFlythroughSpeedup = false;
            _IsInFlyThrough = true;
            _FlythroughEnded();
            _FlythroughEnded = null;
            _IsInFlyThrough = false;
        }

        public void ScreenEdgeMoveCamera(Vector2 cursorOnScreenPos)
        {
            if (!_AllowCameraControl || _IsInFlyThrough)
            {
                return;
            }

            Vector2 relativeCursorPos = GetRelativeOnScreenPos(cursorOnScreenPos);
            // Horizontal offset of the cursor from the screen centre, from -0.5 at the left edge
            // to 0.5 at the right edge.
            float delta = relativeCursorPos.x - 0.5f;

            var sign = Mathf.Sign(delta);
            // The middle two thirds of the screen produce no movement. Example: a cursor at 95% of
            // the width gives 0.45; minus 0.333 is 0.117, times 10 is 1.17, and squared is 1.37.
            // With _EdgeMoveSpeed 0.15 that moves the camera about 0.21 units right per call.
            delta = (Mathf.Abs(delta) - 0.333f);
            if (delta < 0)
                delta = 0;
            delta *= 10.0f;
            // Squaring makes the speed rise faster toward the edge. Squaring drops the sign, so it
            // is restored afterwards.
            delta = delta * delta;
            delta *= sign;

            MoveCamera(new Vector3(delta * _EdgeMoveSpeed, 0, 0));
        }

        private Vector2 GetRelativeOnScreenPos(Vector2 absPos)
        {
            // Normalizes pixel coordinates to a 0..1 fraction of the screen size.
            return new Vector2(absPos.x / Screen.width, absPos.y / Screen.height);
        }

        /// <summary>
        /// Checks neither _AllowCameraControl nor the flythrough state. The move is applied in the
        /// next Update.
        /// </summary>
        public void MoveCamera(Vector3 delta)
        {
            _CameraMoveOffset += delta;
            _ShouldUpdateCameraPosition = true;
        }

        public override void OnBeginCameraDrag(PointerEventData data)
        {
            if (!_AllowCameraControl || _IsInFlyThrough)
            {
                return;
            }

            _LastPointerDragPosition = GetCameraDragPlanePosition(data.position);
            // Both points start out equal, so the first Update of a drag moves the camera by zero.
            _CurrentPointerDragPosition = _LastPointerDragPosition;
            _ShouldUpdateCameraPosition = true;
        }

        public override void OnCameraDrag(PointerEventData data)
        {
            if (!_AllowCameraControl || _IsInFlyThrough)
            {
                return;
            }

            _CurrentPointerDragPosition = GetCameraDragPlanePosition(data.position);
            _ShouldUpdateCameraPosition = true;   
        }

        public override void OnEndCameraDrag(PointerEventData data)
        {
            if (!_AllowCameraControl || _IsInFlyThrough)
            {
                return;
            }

            // Making last equal to current leaves a zero drag delta once the drag is over.
            _LastPointerDragPosition = _CurrentPointerDragPosition;
            _ShouldUpdateCameraPosition = true;
        }

        public override void OnZoomBegin(ZoomEventData data)
        {
            if (!_AllowCameraControl || _IsInFlyThrough)
            {
                return;
            }

            // Begin, update and end all add their delta, so a zoom gesture's deltas are summed
            // across all three callbacks.
            _CurrentZoomAmmount = Mathf.Clamp(_CurrentZoomAmmount + data._ZoomDelta, -_MaxZoomIn, _MaxZoomOut);
            _ShouldUpdateCameraPosition = true;
        }

        public override void OnZoomUpdate(ZoomEventData data)
        {
            if (!_AllowCameraControl || _IsInFlyThrough)
            {
                return;
            }

            _CurrentZoomAmmount = Mathf.Clamp(_CurrentZoomAmmount + data._ZoomDelta, -_MaxZoomIn, _MaxZoomOut);
            _ShouldUpdateCameraPosition = true;
        }

        public override void OnZoomEnd(ZoomEventData data)
        {
            if (!_AllowCameraControl || _IsInFlyThrough)
            {
                return;
            }

            _CurrentZoomAmmount = Mathf.Clamp(_CurrentZoomAmmount + data._ZoomDelta, -_MaxZoomIn, _MaxZoomOut);
            _ShouldUpdateCameraPosition = true;
        }

        public override void OnClick()
        {
            // StartFlythrough resets this flag to false.
            _UseFlythroughSpeedup = true;
        }

        // Private methods
        protected Vector3 GetCameraCenterOnGroundPlane()
        {
            Vector3 ptRes;
            // Intersection of the camera's forward line with the horizontal plane through the
            // world origin, which is the ground point at the centre of the view.
            Math3d.LinePlaneIntersection(out ptRes, transform.position, transform.forward, new Vector3(0, 1, 0), Vector3.zero);
            return ptRes;
        }

        private void ClampCameraToBounds()
        {
            // Each axis gets a correction only when the ground centre lies outside the bounds.
            // Example: with a bounds centre x of 0 and an extent of 10, a ground centre at x 12
            // gives -22 on the lower test, which is skipped, and -2 on the upper test. The camera
            // therefore shifts 2 units left, back to x 10.
            Vector3 camCenter = GetCameraCenterOnGroundPlane();
            Vector3 posDelta = new Vector3(0, 0, 0);
            float newDelta;

            // clamp x axis
            newDelta = (_WorldMovementBounds.center.x - _WorldMovementBounds.extents.x) - camCenter.x;
            if (newDelta > 0)
            {
                posDelta.x = newDelta;
            }
            newDelta = (_WorldMovementBounds.center.x + _WorldMovementBounds.extents.x) - camCenter.x;
            if (newDelta < 0)
            {
                posDelta.x = newDelta;
            }

            // clamp z axis
            newDelta = (_WorldMovementBounds.center.z - _WorldMovementBounds.extents.z) - camCenter.z;
            if (newDelta > 0)
            {
                posDelta.z = newDelta;
            }
            newDelta = (_WorldMovementBounds.center.z + _WorldMovementBounds.extents.z) - camCenter.z;
            if (newDelta < 0)
            {
                posDelta.z = newDelta;
            }

            transform.position += posDelta;
            // Adding the same correction to the offset stops the next Update, which rebuilds the
            // position from the offset, from moving the camera out again.
            _CameraMoveOffset += posDelta;
        }



        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            // Draws the movement bounds in the Scene view while this object is selected.
            Gizmos.DrawWireCube(_WorldMovementBounds.center, _WorldMovementBounds.size);
        }

        public void CalcLeftRightMostCameraPosition(out Vector3 leftMostCamPos, out Vector3 rightMostCamPos)
        {
            // Matches how zooming works: the fully zoomed-out position lies _MaxZoomOut units back
            // along the view direction from the start position.
            Vector3 zoomedOutPos = _InitialCameraPosition - transform.forward * _MaxZoomOut;
            Vector3 zoomedOutCenter;
            Math3d.LinePlaneIntersection(out zoomedOutCenter, zoomedOutPos, transform.forward, Vector3.up, Vector3.zero);
            // The x edges of the bounds. The camera is shifted by the distance from its ground
            // centre to each edge, keeping its height and depth. Example: a bounds centre of 0 and
            // a size of 40, with the ground centre at x 3, give shifts of -23 and 17.
            var worldLeft = _WorldMovementBounds.center.x - _WorldMovementBounds.size.x * 0.5f;
            var worldLeftPoint = new Vector3(worldLeft, zoomedOutCenter.y, zoomedOutCenter.z);
            var worldRight = _WorldMovementBounds.center.x + _WorldMovementBounds.size.x * 0.5f;
            var worldRightPoint = new Vector3(worldRight, zoomedOutCenter.y, zoomedOutCenter.z);

            leftMostCamPos = zoomedOutPos + (worldLeftPoint - zoomedOutCenter);
            rightMostCamPos = zoomedOutPos + (worldRightPoint - zoomedOutCenter);
        }

        // The left side plane of the view when the camera is panned fully left, and the right one when fully right:
        // whatever lies beyond them is never on screen.
        public void CalcLeftRightMostVisiblePlanes(out Plane leftMostPlane, out Plane rightMostPlane)
        {
            Vector3 leftMostCamPos, rightMostCamPos;
            CalcLeftRightMostCameraPosition(out leftMostCamPos, out rightMostCamPos);

            // In Unity's plane order, index 0 is the left frustum plane and index 1 the right one.
            // Their normals are kept, but the planes are moved to pass through the extreme camera
            // positions.
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera);
            leftMostPlane = new Plane(planes[0].normal, leftMostCamPos);
            rightMostPlane = new Plane(planes[1].normal, rightMostCamPos);
        }
    }

}
