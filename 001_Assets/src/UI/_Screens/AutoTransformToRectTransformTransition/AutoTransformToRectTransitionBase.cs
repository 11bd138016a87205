/*
 * Makes this RectTransform follow a destination RectTransform, stepping anchors, rect offsets,
 * pivot, rotation, position and scale toward it each LateUpdate. UpdateDestinationValues copies
 * the destination into the _Dst fields. The subclass's Interpolate moves the _Curr fields toward
 * them, and ApplyAnimation writes the _Curr fields onto this object. Interpolate sets _Animating
 * while a value has not arrived, which tells LateUpdate to step again next frame. FinishAnimation
 * snaps every value to the destination, and enabling the component can snap for a few frames
 * instead of animating.
 */
using System.Collections;
using UnityEngine;

namespace Our
{
	public abstract class AutoTransformToRectTransitionBase : MonoBehaviour 
	{
		const string TAG = "AutoTransformToRectTransitionBase: ";
		
		public RectTransform TweenDestination 
		{ 
			get { return _Destination; }
			set
			{
				_Destination = value;
				UpdateDestinationValues( true );
			}
		}

		/// <summary>
		/// Looked up through GetRectTransform on every access, not cached.
		/// </summary>
		private RectTransform Target { get { return transform.GetRectTransform(); } }

		[SerializeField]
		private RectTransform _Destination;

		/// <summary>
		/// When set, rotation and position are copied and applied in local space; otherwise
		/// world-space values are used.
		/// </summary>
		[SerializeField]
		private bool _UseLocalTransform;
		
		[SerializeField]
		private bool _FastForwardOnEnable = true;
		
		/// <summary>
		/// Current animated pose, written onto Target by ApplyAnimation.
		/// </summary>
		private Vector2 _CurrAnchorMin;
		private Vector2 _CurrAnchorMax;
		private Vector2 _CurrOffsetMin;
		private Vector2 _CurrOffsetMax;
		private Vector2 _CurrPivot;
		private Vector3 _CurrPosition;
		private Quaternion _CurrRotation;
		private Vector3 _CurrScale = Vector3.one;

		/// <summary>
		/// Destination snapshot: anchors are fixed at Vector2Extensions.half and the offsets come
		/// from the destination's rect, so the target takes the destination's width and height
		/// whatever the destination's own anchoring.
		/// </summary>
		private Vector2 _DstAnchorMin;
		private Vector2 _DstAnchorMax;
		private Vector2 _DstOffsetMin;
		private Vector2 _DstOffsetMax;
		private Vector2 _DstPivot;
		private Vector3 _DstPosition;
		private Quaternion _DstRotation;
		private Vector3 _DstScale = Vector3.one;

		protected bool _Animating;
		/// <summary>
		/// Frames left in which UpdateAnimation snaps to a freshly re-read destination instead of
		/// interpolating; OnEnable sets it to 3.
		/// </summary>
		private int _FastForwardFrameCount;

		/// <summary>
		/// Target's lossyScale and its per-axis reciprocal, refreshed on each interpolating frame
		/// for InterpolateWorldPosition.
		/// </summary>
		protected Vector3 _CachedScale = Vector3.one;
		protected Vector3 _CachedInvScale = Vector3.one;

		/// <summary>
		/// Unscaled time keeps the follow speed independent of Time.timeScale, including a
		/// timeScale of 0.
		/// </summary>
		protected float DeltaTime { get { return Time.unscaledDeltaTime; } }

		abstract protected Vector3 Interpolate( Vector3 from, Vector3 to, bool isDistance );

		/// <summary>
		/// Forces a canvas layout pass so the destination rect is current, then snaps to it.
		/// _Animating is set afterwards so the next LateUpdate runs UpdateAnimation once more on
		/// the snapped pose.
		/// </summary>
		public void FastForward()
		{
			Canvas.ForceUpdateCanvases();
			UpdateDestinationValues( true );

			FinishAnimation();
			ApplyAnimation();
			_Animating = true;
		}
		
		/// <summary>
		/// Temporarily makes the target its own destination and snaps, so the current pose becomes
		/// the _Curr state without moving. Restoring and re-reading the real destination raises
		/// _Animating, so LateUpdate then animates from this pose.
		/// </summary>
		public void UseCurrentTransform()
		{
			RectTransform oldDestination = _Destination;
			
			_Destination = Target;
			UpdateDestinationValues( true );
			
			FinishAnimation();
			ApplyAnimation();
			
			_Destination = oldDestination;
			
			UpdateDestinationValues( true );
		}
		               
		protected void Awake()
		{
			UpdateDestinationValues();
			
			_Animating = true;
		}
		
		protected void OnEnable () 
		{
			UpdateDestinationValues();
			
			if( _FastForwardOnEnable )
			{
				_FastForwardFrameCount = 3;
			}
			
			_Animating = true;
		}
		                                                                
		/// <summary>
		/// Reapplies the stored pose after reparenting, so world-space mode keeps the object where
		/// it was and local mode gives it the same local pose under the new parent.
		/// </summary>
		protected void OnTransformParentChanged()                   
		{                                                                              
			ApplyAnimation();
		}
		
		/// <summary>
		/// When run as a coroutine, snaps to the destination on two consecutive frames.
		/// </summary>
		protected IEnumerator Test()
		{
			for( int i = 0; i < 2; ++i )
			{
				UpdateDestinationValues();
				FinishAnimation();
				ApplyAnimation();
				yield return null;
			}
		}
		               
		/// <summary>
		/// A destination change is read before stepping. Any change to this transform restarts
		/// animation; ApplyAnimation clears Target.hasChanged so its own writes do not count as a
		/// change.
		/// </summary>
		protected void LateUpdate () 
		{
			if( _Destination != null && _Destination.hasChanged )
			{
				UpdateDestinationValues();
			}
			
			if( transform.hasChanged )
			{
				_Animating = true;
			}
			if( _Animating )
			{
				UpdateAnimation();
			}
		}
		
		/// <summary>
		/// _Animating is cleared first, and any Interpolate step that falls short of its target
		/// sets it again. If it is still false after all eight values, every value arrived and
		/// FinishAnimation snaps them exactly.
		/// </summary>
		protected void UpdateAnimation()
		{
			_Animating = false;
			
			// While fast-forwarding, _Animating stays set so the countdown continues next frame.
			if( _FastForwardFrameCount > 0 )
			{
				-- _FastForwardFrameCount;
				UpdateDestinationValues();
				FinishAnimation();
				_Animating = true;
			}
			else
			{
				_CachedScale = transform.lossyScale;
				_CachedInvScale = Vector3.one.SimpleDivide( _CachedScale );

				_CurrAnchorMin = (Vector2)Interpolate( _CurrAnchorMin, _DstAnchorMin, false );
				_CurrAnchorMax = (Vector2)Interpolate( _CurrAnchorMax, _DstAnchorMax, false );
				_CurrOffsetMin = (Vector2)Interpolate( _CurrOffsetMin, _DstOffsetMin, true );
				_CurrOffsetMax = (Vector2)Interpolate( _CurrOffsetMax, _DstOffsetMax, true );
				_CurrPivot = (Vector2)Interpolate( _CurrPivot, _DstPivot, false );
				_CurrRotation = Interpolate( _CurrRotation, _DstRotation );
				// Only position goes through InterpolateWorldPosition, so its step is measured
				// after dividing by the target's lossyScale.
				_CurrPosition = InterpolateWorldPosition( _CurrPosition, _DstPosition, true );
				_CurrScale = Interpolate( _CurrScale, _DstScale, false );
				
				if( !_Animating )
				{
					FinishAnimation();
				}
			}
			
			ApplyAnimation();
		}
		
		private void UpdateDestinationValues()
		{
			UpdateDestinationValues( false );
		}
			
		/// <summary>
		/// Without force, values are copied only when the destination's hasChanged flag is set. The
		/// flag is then cleared so the same change is not read twice, and _Animating is raised.
		/// With a null destination the previous snapshot stays.
		/// </summary>
		private void UpdateDestinationValues( bool force )
		{
			if( _Destination != null && (force || _Destination.hasChanged) )
			{
				_DstAnchorMin = Vector2Extensions.half;
				_DstAnchorMax = Vector2Extensions.half;
				
				var rect = _Destination.rect;
				_DstOffsetMin = (Vector2)new Vector3( rect.x, rect.y );
				_DstOffsetMax = (Vector2)new Vector3( rect.x + rect.width, rect.y + rect.height );
				_DstPivot = _Destination.pivot;

				_DstRotation = _UseLocalTransform ? _Destination.localRotation : _Destination.rotation;
				_DstPosition = _UseLocalTransform ? _Destination.localPosition : _Destination.position;
				_DstScale = CalcScale();

				_Destination.hasChanged = false;

				_Animating = true;
			}
		}
		
		/// <summary>
		/// Copies every _Dst value into its _Curr field and stops animation; ApplyAnimation must
		/// still be called to show the result.
		/// </summary>
		protected void FinishAnimation()
		{
			_CurrAnchorMin = _DstAnchorMin;
			_CurrAnchorMax = _DstAnchorMax;
			_CurrOffsetMin = _DstOffsetMin;
			_CurrOffsetMax = _DstOffsetMax;
			_CurrPivot = _DstPivot;
			_CurrRotation = _DstRotation;
			_CurrPosition = _DstPosition;
			_CurrScale = _DstScale;
			_Animating = false;
		}

		protected void ApplyAnimation()
		{
			Target.anchorMin = _CurrAnchorMin;
			Target.anchorMax = _CurrAnchorMax;

			// Offsets are written only with no destination or when width or height differs beyond
			// Approximately's tolerance; a size that already matches is left alone.
			if( _Destination == null || !Mathf.Approximately( Target.rect.width, _Destination.rect.width ) || !Mathf.Approximately( Target.rect.height, _Destination.rect.height ) )
			{
				Target.offsetMin = _CurrOffsetMin;
				Target.offsetMax = _CurrOffsetMax;
			}

			Target.pivot = _CurrPivot;
			if( _UseLocalTransform )
			{
				Target.localRotation = _CurrRotation;
			}
			else
			{
				Target.rotation = _CurrRotation;
			}
			
			if( _UseLocalTransform )
			{
				Target.localPosition = _CurrPosition;
			}
			else
			{
				Target.position = _CurrPosition;
			}

			Target.localScale = _CurrScale;
			
			// Without this, LateUpdate would see these writes as an outside change and restart
			// animation every frame.
			Target.hasChanged = false;
		}
		
		/// <summary>
		/// Gives the localScale that matches the destination's world scale under the target's
		/// current parent. For example, a destination lossyScale of (2,2,2) under a parent of
		/// (4,4,4) gives (0.5,0.5,0.5). A zero parent scale falls back to one, so there is no
		/// division by zero.
		/// </summary>
		private Vector3 CalcScale()
		{
			Vector3 parentScale = Target.parent != null ? Target.parent.lossyScale : Vector3.one;
			Vector3 scale = Vector3Extensions.Approximately( parentScale, Vector3.zero ) ? Vector3.one : _Destination.lossyScale.SimpleDivide( parentScale );
			return scale;
		}

		/// <summary>
		/// With isDistance, both ends are divided by the cached scale, stepped, and multiplied
		/// back, so the speed applies in the target's unscaled units.
		/// </summary>
		protected Vector3 InterpolateWorldPosition( Vector3 from, Vector3 to, bool isDistance )
		{
			if( isDistance )
			{
				from = from.SimpleMultiplication( _CachedInvScale );
				to = to.SimpleMultiplication( _CachedInvScale );
			}
			var interpolatedPosition = Interpolate( from, to, isDistance );
			if( isDistance )
			{
				interpolatedPosition = interpolatedPosition.SimpleMultiplication( _CachedScale );
			}
			return interpolatedPosition;
		}
		
		/// <summary>
		/// Steps through Euler angles, and eulerAngles lie in 0..360, so a linear step from 350 to
		/// 10 passes through 180 rather than 0.
		/// </summary>
		protected Quaternion Interpolate( Quaternion from, Quaternion to )
		{
			return Quaternion.Euler( Interpolate( from.eulerAngles, to.eulerAngles, false ) );
		}
	}
}
