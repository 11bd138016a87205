/*
 * Draws one beam as a mesh stretched along its local z axis between two points, following moving
 * transforms each frame and retiling its texture to the beam length. After the set duration it
 * returns itself to the zapper shell's static pool, fires _OnVisualFinished and disables itself
 * until StartVisualization enables it again.
 */
using UnityEngine;
using Quanolix.Utility;

namespace Our
{
	public class TurretZapperShellVisual : MonoBehaviour
	{
		public delegate void OnVisualFinishedDelegate(TurretZapperShellVisual visual);
		#region Private fields
		
		private const string TAG = "TurretZapperShellVisual: ";

		[SerializeField]
		private float _Duration = 0.5f;
		private float _TimeEnabled;
		/// <summary>
		/// Starts as a no-op delegate. After each finish it is set to null, and shells add their
		/// handler again on reuse.
		/// </summary>
		public OnVisualFinishedDelegate _OnVisualFinished = new OnVisualFinishedDelegate( delegate(TurretZapperShellVisual a){} );

		private Renderer _CachedRenderer;
		
		// Transformation
		Transform _SourcePosition;
		Vector3 _SourcePositionOffset;
		Transform _TargetPosition;
		Vector3 _TargetPositionOffset;
		Vector3 _CurrentSourcePosition;
		Vector3 _CurrentTargetPosition;
		
		//UVTransition
		Vector2 _LastTextureScale = new Vector2(1, 1);
		
		#endregion

		#region MonoBehaviour
		private void Awake()
		{
			_CachedRenderer = GetComponentInChildren<Renderer>();
			// Copies the material so this beam's texture tiling does not change other renderers
			// that share it.
			_CachedRenderer.material = new Material(_CachedRenderer.material);
		}
		void OnEnable()
		{
			_CachedRenderer.enabled = true;
			_CachedRenderer.sortingLayerName = "Foliage";
			// The duration is measured from enabling; StartVisualization enables a reused,
			// disabled beam.
			_TimeEnabled = Time.timeSinceLevelLoad;
		}
		void Update()
		{
			if(Time.timeSinceLevelLoad - _TimeEnabled > _Duration)
			{
				// Returning to the pool before the callback means the visual is already free when
				// listeners run.
				TurretZapperShell.OnVisualAvailable(this);
				if(_OnVisualFinished != null)
				{
					_OnVisualFinished(this);
				}
				_OnVisualFinished = null;
				enabled = false;
			}
			else
			{
				UpdateTransform();
			}
		}
		void OnDisable()
		{
			_CachedRenderer.enabled = false;
		}
		void OnDestroy()
		{
			if(App.IsShuttingDown)
			{
				TurretZapperShell.ClearAllVisuals();
			}
		}

		#endregion
		#region functionality
		public Vector3 GetEndPosition()
		{
			return _CurrentTargetPosition;
		}
		/// <summary>
		/// A null transform leaves that end at its last computed position, which the Vector3
		/// overload sets beforehand.
		/// </summary>
		public void StartVisualization(Transform from, Transform to, Vector3 sourceOffset, Vector3 targetOffset, float duration)
		{
			_SourcePosition = from;
			_TargetPosition = to;
			_Duration = duration;
			_TargetPositionOffset = targetOffset;
			_SourcePositionOffset = sourceOffset;
			UpdateTransform();
			enabled = true;
		}
		/// <summary>
		/// Follows the other beam's target transform if it has one, otherwise starts at that beam's
		/// last end point.
		/// </summary>
		public void StartVisualization(TurretZapperShell.Visual startVisual, Transform to, Vector3 sourceOffset, Vector3 targetOffset, float duration)
		{
			if(startVisual._To != null)
			{
				StartVisualization(startVisual._To, to, sourceOffset, targetOffset, duration);
			}
			else
			{
				_CurrentSourcePosition = startVisual._Visual.GetEndPosition();
				StartVisualization((Transform)null, to, sourceOffset, targetOffset, duration);
			}
		}
		public void StartVisualization(Vector3 startPos, Transform to, Vector3 sourceOffset, Vector3 targetOffset, float duration)
		{
			_CurrentSourcePosition = startPos;
			StartVisualization((Transform)null, to, sourceOffset, targetOffset, duration);
		}
		private void UpdateTransform()
		{
			// Do the transform update here so it gets updated only once per frame (Update())
			if(_SourcePosition != null)
			{
				_CurrentSourcePosition = _SourcePosition.position + _SourcePositionOffset;
			}
			if(_TargetPosition != null)
			{
				_CurrentTargetPosition = _TargetPosition.position + _TargetPositionOffset;
			}
			
			Vector3 diff = _CurrentTargetPosition - _CurrentSourcePosition;
			Vector3 center = _CurrentSourcePosition + (diff * 0.5f);
			float length = diff.magnitude;
			transform.position = center;
			transform.localScale = new Vector3(1,1,length);
			
			Camera gameCamera = CombatCameraController.Get().Camera;
			// Up is set opposite the camera's forward, which turns the flat beam to face the
			// camera.
			transform.rotation = Quaternion.LookRotation(diff, -gameCamera.transform.forward);
			
			
			// One texture repeat per three units, written only on a change over 0.1: a 6-unit beam
			// wants 1.998, so a stored 1.95 is kept.
			if(Mathf.Abs(length * 0.333f - _LastTextureScale.x) > 0.1f)
			{
				_LastTextureScale.x = length * 0.333f; // if < then repeated, if > then difference can be noted, make sure this is the same as tiling on the texture
				_CachedRenderer.material.SetTextureScale("_MainTex", _LastTextureScale);
			}
		}
		#endregion
	}
}
