/*
 * Drives the single military base camera. The active camera mode comes from the player level in
 * base mode, or from the defense settings in defense mode. Drag events only accumulate an offset,
 * which Update applies before clamping the view into the mode's movement bounds. Clicks, drags and
 * zoom past a threshold close building UI. It subscribes to level changes in Awake and to base
 * mode changes in Start, and removes both handlers in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;

namespace Our
{
	[RequireComponent(typeof(Camera))]
	public class MilitaryBaseCameraController : CameraControllerBase
	{
		[Serializable]
		protected class CameraMode
		{
			public int _PlayerLevel = 0;
			public Bounds _WorldMovementBounds; 
			public bool _PerspectiveProjection = false;

			[Tooltip("Max zoom corespods to max FOV parameter when perspective projection is enabled.")]
			public float _MaxZoomDistance = 12; 
			
			[Tooltip("Min zoom corespods to min FOV parameter when perspective projection is enabled.")]
			public float _MinZoomDistance = 6;

			public bool _AllowZAxisCameraDrag = true; 
			public float _DefaultCameraToPlaneDistance = 10;
			public Vector3 _CenterOffset = Vector3.zero;
		}

		private const string TAG = "MilitaryBaseCameraController: ";
		private static MilitaryBaseCameraController _Instance;

		/// <summary>
		/// Absolute accumulated zoom change above which building UI is closed.
		/// </summary>
		[SerializeField]
		protected float _ZoomToDeactivateBuildingThreshold = 0.1f;

		[SerializeField]
		protected bool _AllowCameraControl = true;
		
		/// <summary>
		/// Only selects which _MilitaryBaseBounds entry the editor gizmo draws.
		/// </summary>
		[SerializeField]
		protected int _CameraPreviewLevel = 0;

		[SerializeField]
		protected List<CameraMode> _MilitaryBaseBounds;
		/// <summary>
		/// Level-chosen base mode; _CurrentCameraBounds is the active one and switches between this
		/// and _DefenseBounds.
		/// </summary>
		protected CameraMode _CurrentMilitaryBaseBounds;

		[SerializeField]
		protected CameraMode _DefenseBounds;

		private float _CurrentZoomDelta;

		private CameraMode _CurrentCameraBounds;

		/// <summary>
		/// Set by OnCameraDrag and cleared in Update after the accumulated offset is added to the
		/// position.
		/// </summary>
		private bool _ShouldUpdateCameraPosition = false; 

		//camera drag support
		private Vector3 _CameraDragMoveOffset = new Vector3(); 
		private Vector3 _LastPointerDragPosition;

		public bool AllowCameraControl
		{
			get
			{
				return _AllowCameraControl;
			}
			set
			{
				_AllowCameraControl = value;
				Debug.Log(TAG + "Camera control state changed to: " + _AllowCameraControl);
			}
		}

		public static MilitaryBaseCameraController Get()
		{
			return _Instance;
		}

		void Awake ()
		{
			if(_Instance == null)
			{				
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists!");
				return;
			}

			// Applies the current level's mode at once, so _CurrentCameraBounds is set before
			// Start reads it. It needs MilitaryBaseController.Get() to exist already, since the
			// handler reads BaseMode.
			OnPlayerLevelChanged(GameData.Get().PlayerDataHandler.Level, 0);

			GameData.Get().PlayerDataHandler._OnLevelChanged += OnPlayerLevelChanged;
		}

		protected override void Start()
		{
			base.Start();

			// Forces orthographic projection at the mode's widest size. A later switch to a
			// perspective mode still changes projection in OnCameraBoundsChanged.
			if(GetComponent<Camera>().orthographic == false)
			{
				Debug.LogError(TAG + "MilitaryBase camera should be set as orthographic!");
				GetComponent<Camera>().orthographic = true;
			}

			gameObject.GetComponent<Camera>().orthographicSize = _CurrentCameraBounds._MaxZoomDistance;

			MilitaryBaseController.Get().OnBaseModeChanged += OnCameraBoundsChanged;
		}

		// Update is called once per frame 
		void Update ()
		{
			if(_ShouldUpdateCameraPosition)
			{
				// The clamp below pulls the camera back if this move leaves the bounds.
				transform.position += _CameraDragMoveOffset;
				_ShouldUpdateCameraPosition = false;
			}
			
			if(_CurrentCameraBounds._PerspectiveProjection)
			{
				ClampPerspectiveCameraToBounds(); 
			}
			else
			{				
				ClampOrthoCameraToBounds(); 
			}
		}

		protected override void OnDestroy()
		{
			GameData.Get().PlayerDataHandler._OnLevelChanged -= OnPlayerLevelChanged;
			MilitaryBaseController.Get().OnBaseModeChanged -= OnCameraBoundsChanged;

			base.OnDestroy();
		}

		private void OnPlayerLevelChanged(int newLevel, int oldLevel)
		{
			//find the highest level that player has unlocked
			_CurrentMilitaryBaseBounds = GetCurrentMilitaryBaseBounds(newLevel);
			// Reapplies the current base mode, so a new level's bounds take effect at once; in
			// defense mode the defense bounds stay.
			OnCameraBoundsChanged(MilitaryBaseController.Get().BaseMode);
		}

		/// <summary>
		/// Picks the entry with the highest _PlayerLevel not above newLevel: with entries at 0, 3
		/// and 6 and newLevel 5, the entry at 3 wins. It returns null if every entry needs a higher
		/// level, and keeps the first listed entry on equal levels.
		/// </summary>
		private CameraMode GetCurrentMilitaryBaseBounds(int newLevel)
		{
			//sloppy way to get the bounds that corespond to the biggest player level
			int cameraBoundsLevel = -1;
			CameraMode newCameraBounds = null;
			foreach(CameraMode baseMode in _MilitaryBaseBounds)
			{
				if(baseMode._PlayerLevel <= newLevel)
				{
					if(cameraBoundsLevel < baseMode._PlayerLevel)
					{
						cameraBoundsLevel = baseMode._PlayerLevel;
						newCameraBounds = baseMode;
					}
				}
			}

			return newCameraBounds;
		}

		private void OnCameraZoomChanged()
		{
			// With threshold 0.1, three zoom steps of 0.04 close the UI on the third step, since
			// 0.12 > 0.1; the count then restarts.
			if(Mathf.Abs(_CurrentZoomDelta) > _ZoomToDeactivateBuildingThreshold)
			{
				DisableGUIScreens();
				_CurrentZoomDelta = 0;
			}
		}

		/// <summary>
		/// For any other mode value, _CurrentCameraBounds is left unchanged, but projection and
		/// position are still reapplied.
		/// </summary>
		public void OnCameraBoundsChanged(MilitaryBaseController.MilitaryBaseMode baseMode)
		{
			if(baseMode == MilitaryBaseController.MilitaryBaseMode.BaseDefense)
			{
				_CurrentCameraBounds = _DefenseBounds;
			}
			else if(baseMode == MilitaryBaseController.MilitaryBaseMode.MilitaryBase)
			{
				_CurrentCameraBounds = _CurrentMilitaryBaseBounds;
			}

			if(_CurrentCameraBounds._PerspectiveProjection)
			{
				gameObject.GetComponent<Camera>().orthographic = false;
				gameObject.GetComponent<Camera>().fieldOfView = _CurrentCameraBounds._MinZoomDistance;
			}
			else
			{
				gameObject.GetComponent<Camera>().orthographic = true;
				gameObject.GetComponent<Camera>().orthographicSize = _CurrentCameraBounds._MaxZoomDistance;
			}

			// Centre (0,0,0), forward pointing straight down and distance 10 puts the camera at
			// (0,10,0).
			transform.position = _CurrentCameraBounds._WorldMovementBounds.center + _CurrentCameraBounds._CenterOffset;
			transform.position -= transform.forward * _CurrentCameraBounds._DefaultCameraToPlaneDistance;
		}

		public override float GetZoomFactor()
		{
			// 1 at full zoom-out; with default limits, 6 / 12 gives 0.5 at the closest zoom.
			return gameObject.GetComponent<Camera>().orthographicSize / _CurrentCameraBounds._MaxZoomDistance;
		}

		public override void OnBeginCameraDrag(PointerEventData data)
		{
			if(!_AllowCameraControl)
			{
				return;
			}

			_LastPointerDragPosition = GetCameraDragPlanePosition(data.position); 
			DisableGUIScreens();
		}

		public override void OnCameraDrag(PointerEventData data)
		{ 
			if(!_AllowCameraControl)
			{
				return;
			}

			Vector3 currentPointerWorldPosition = GetCameraDragPlanePosition(data.position);

			// Moves opposite the pointer: a plane point going from x=5 to x=3 adds +2 in x. Height
			// is kept by zeroing y.
			Vector3 moveOffset = _LastPointerDragPosition - currentPointerWorldPosition; 
			moveOffset.y = 0;

			if(!_CurrentCameraBounds._AllowZAxisCameraDrag)
			{
				moveOffset.z = 0;
			}

			_CameraDragMoveOffset += moveOffset;			
			_ShouldUpdateCameraPosition = true;

			_LastPointerDragPosition = currentPointerWorldPosition;
		}

		public override void OnEndCameraDrag(PointerEventData data)
		{ 
			if(!_AllowCameraControl)
			{
				return;
			}

			_CameraDragMoveOffset = Vector3.zero;
		}

		protected void DisableGUIScreens()
		{
			MilitaryBaseBuildingBase.DeactivateBuildingUI();

			// The emplacement info screen may be absent, so it is closed only when Get returns
			// one.
			if(Our.UI.DefenseEditorEmplacementInfoScreen.Get() != null)
			{
				Our.UI.DefenseEditorEmplacementInfoScreen.Get().CloseScreen();
			}
		}

		public override void OnClick()
		{
			DisableGUIScreens();
		}

		public override void OnZoomBegin(ZoomEventData data)
		{	
			if(!_AllowCameraControl)
			{
				return;
			}

			_CurrentZoomDelta = 0;

			Camera camera = gameObject.GetComponent<Camera>();
			// Size 10 with delta 5 clamps to 12 under default limits, adding 2 to the delta.
			float newZoom = camera.orthographicSize + data._ZoomDelta;
			float newClampedZoom = Mathf.Clamp(newZoom, _CurrentCameraBounds._MinZoomDistance, 
			                                   _CurrentCameraBounds._MaxZoomDistance);

			_CurrentZoomDelta += newClampedZoom - camera.orthographicSize;

			camera.orthographicSize = newClampedZoom;

			//for perspective camera
			camera.fieldOfView = newClampedZoom;
			
			OnCameraZoomChanged();
		}
		
		public override void OnZoomUpdate(ZoomEventData data)
		{ 
			if(!_AllowCameraControl)
			{
				return;
			}

			Camera camera = gameObject.GetComponent<Camera>();
			float newZoom = camera.orthographicSize + data._ZoomDelta;
			float newClampedZoom = Mathf.Clamp(newZoom, _CurrentCameraBounds._MinZoomDistance, _CurrentCameraBounds._MaxZoomDistance);
			
			// Only the clamped change counts, so pinching past a limit adds nothing.
			_CurrentZoomDelta += newClampedZoom - camera.orthographicSize;
			
			camera.orthographicSize = newClampedZoom;

			//for perspective camera
			camera.fieldOfView = newClampedZoom;

			OnCameraZoomChanged();
		}
		
		public override void OnZoomEnd(ZoomEventData data)
		{ 
			if(!_AllowCameraControl)
			{
				return;
			}

			Camera camera = gameObject.GetComponent<Camera>();
			float newZoom = camera.orthographicSize + data._ZoomDelta;
			// The end step changes the zoom without adding to _CurrentZoomDelta, then rechecks the
			// total from earlier steps.
			float newClampedZoom = Mathf.Clamp(newZoom, _CurrentCameraBounds._MinZoomDistance, _CurrentCameraBounds._MaxZoomDistance);
			
			camera.orthographicSize = newClampedZoom;
			
			//for perspective camera
			camera.fieldOfView = newClampedZoom;

			OnCameraZoomChanged();
		}

		private void ClampPerspectiveCameraToBounds()
		{
			Vector3 cameraPlaneIntersection;
			// The point set by Math3d.LinePlaneIntersection for the forward line is what gets
			// clamped, and the camera moves by the same offset. The plane used has an up normal
			// through the origin.
			Math3d.LinePlaneIntersection(out cameraPlaneIntersection, transform.position, transform.forward,  new Vector3(0, 1, 0), Vector3.zero);

			//ensure camera is inside movement bounds
			Bounds movementBounds = _CurrentCameraBounds._WorldMovementBounds;
			float clampedCameraPos;
			Vector3 posOffset = Vector3.zero;

			// Bounds x from -10 to 10 with a point at x=-12 gives 2, shifting the camera right by
			// 2.
			clampedCameraPos = movementBounds.center.x - movementBounds.extents.x - cameraPlaneIntersection.x;
			if(clampedCameraPos > 0)
				posOffset.x = clampedCameraPos;

			clampedCameraPos = movementBounds.center.x + movementBounds.extents.x - cameraPlaneIntersection.x;
			if(clampedCameraPos < 0)
				posOffset.x = clampedCameraPos;

			clampedCameraPos = movementBounds.center.z - movementBounds.extents.z - cameraPlaneIntersection.z;
			if(clampedCameraPos > 0)
				posOffset.z = clampedCameraPos;

			clampedCameraPos = movementBounds.center.z + movementBounds.extents.z - cameraPlaneIntersection.z;
			if(clampedCameraPos < 0)
				posOffset.z = clampedCameraPos;

			transform.position += posOffset;
		}

		private void ClampOrthoCameraToBounds()
		{
			//get world bounds thar represent camera view on the map plane (the plane where 3D object are moving in - X and Z axes in our case)
			Vector2 viewMinBounds;
			Vector2 viewMaxBounds;
			// The whole x/z area seen by the four viewport corners is kept inside the bounds, not
			// only the view centre.
			GetWorldFrustumBoundsOnMapPlane(out viewMaxBounds, out viewMinBounds);

			//ensure camera is inside movement bounds
			float clampedCameraPos;
			Vector3 posOffset = Vector3.zero;

			//check left map edge 
			clampedCameraPos = _CurrentCameraBounds._WorldMovementBounds.center.x - 
				_CurrentCameraBounds._WorldMovementBounds.extents.x - 
					viewMinBounds.x;
			// If the view is wider than the bounds, both x checks fire and the right-edge value,
			// assigned last, wins.
			if(clampedCameraPos > 0)
				posOffset.x = clampedCameraPos;
			
			//check right map edge 
			clampedCameraPos = _CurrentCameraBounds._WorldMovementBounds.center.x + 
				_CurrentCameraBounds._WorldMovementBounds.extents.x - 
					viewMaxBounds.x;
			if(clampedCameraPos < 0)
				posOffset.x = clampedCameraPos;
			
			//check down map edge 
			clampedCameraPos = _CurrentCameraBounds._WorldMovementBounds.center.z - 
				_CurrentCameraBounds._WorldMovementBounds.extents.z - 
					viewMinBounds.y;
			if(clampedCameraPos > 0)
				posOffset.z = clampedCameraPos;
			
			//check up map edge 
			clampedCameraPos = _CurrentCameraBounds._WorldMovementBounds.center.z + 
				_CurrentCameraBounds._WorldMovementBounds.extents.z - 
					viewMaxBounds.y;
			if(clampedCameraPos < 0)
				posOffset.z = clampedCameraPos;
			
			transform.position = transform.position + posOffset;
		}

		// Bounds (x, z) of where the corners of the camera view meet the map plane
		private void GetWorldFrustumBoundsOnMapPlane(out Vector2 viewMaxBounds, out Vector2 viewMinBounds)
		{
			Plane mapPlane = new Plane(Vector3.up, Vector3.zero);
			viewMaxBounds = new Vector2(float.MinValue, float.MinValue);
			viewMinBounds = new Vector2(float.MaxValue, float.MaxValue);
			// corner % 2 and corner / 2 walk the viewport corners (0,0), (1,0), (0,1), (1,1).
			for(int corner = 0; corner < 4; corner++)
			{
				Ray ray = GetComponent<Camera>().ViewportPointToRay(new Vector3(corner % 2, corner / 2, 0));
				float enter;
				mapPlane.Raycast(ray, out enter);
				Vector3 point = ray.GetPoint(enter);
				viewMaxBounds = new Vector2(Mathf.Max(viewMaxBounds.x, point.x), Mathf.Max(viewMaxBounds.y, point.z));
				viewMinBounds = new Vector2(Mathf.Min(viewMinBounds.x, point.x), Mathf.Min(viewMinBounds.y, point.z));
			}
		}

		void OnDrawGizmosSelected()
		{
			// Editor drawing: red for the previewed level's bounds, yellow for the defense bounds.
			if(_MilitaryBaseBounds.Count == 0)
			{
				return;
			}

			_CameraPreviewLevel = Mathf.Clamp(_CameraPreviewLevel, 0, _MilitaryBaseBounds.Count - 1);

			Gizmos.color = Color.red;
			Gizmos.DrawWireCube(_MilitaryBaseBounds[_CameraPreviewLevel]._WorldMovementBounds.center, 
			                    _MilitaryBaseBounds[_CameraPreviewLevel]._WorldMovementBounds.size);

			Gizmos.color = Color.yellow;
			Gizmos.DrawWireCube(_DefenseBounds._WorldMovementBounds.center, 
			                    _DefenseBounds._WorldMovementBounds.size);
		}
	}
}
