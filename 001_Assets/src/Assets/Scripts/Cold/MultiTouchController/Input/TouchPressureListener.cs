/*
 * Follows one finger and reports a touch only after its pressure stays at or above a minimum for a
 * set hold time. Update is fed one touch at a time. Touches from other fingers are ignored.
 * Ending, cancelling or dropping below the pressure threshold resets the timer and fires the end
 * callback if a touch was active.
 */
namespace Our
{
	using UnityEngine;
	
	public class TouchPressureListener
	{
		public int FingerId { get; private set; }
		public float MinimumPressure { get; private set; }
		public float MinimumPressureHoldTime { get; private set; }
		public GameObject PointerRelease { get { return _PointerRelease; } set { _PointerRelease = value; } }

		public delegate void OnTouchDelegate( TouchPressureListener listener, Touch touch );

		private static string TAG = "TouchPressureListener: ";
     
		private float _PressureHoldTime;
		private bool _IsPressureTouchActive;
		private OnTouchDelegate _OnTouchBegin;
		private OnTouchDelegate _OnTouchEnd;
		private GameObject _PointerRelease;

		public TouchPressureListener( int fingerId, float minimumPressure, float minimimPressureHoldTime, OnTouchDelegate onTouchBegin, OnTouchDelegate onTouchEnd )
		{
			FingerId = fingerId;
			MinimumPressure = minimumPressure;
			MinimumPressureHoldTime = minimimPressureHoldTime;
			_OnTouchBegin = onTouchBegin;
			_OnTouchEnd = onTouchEnd;
		}

		
		public void Update( Touch input )
		{
			if ( input.fingerId == FingerId )
			{
				switch ( input.phase )
				{
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					EndTouch( input );
					return;
				}

				// Example: a hold time of 0.5 with 0.2 s frames begins on the third qualifying
				// frame, when the timer reaches 0.6.
				bool pressureOk = input.pressure >= MinimumPressure;
				if ( !pressureOk  )
				{
					EndTouch( input );
				}
				else if ( pressureOk && !_IsPressureTouchActive )
				{
					//Add to timer
					_PressureHoldTime += Time.deltaTime;

					//Timer Complete so begin touch
					if ( _PressureHoldTime >= MinimumPressureHoldTime )
					{
						BeginTouch( input );
					}
				}
			}
		}
     

		/// <summary>
		/// The active flag makes sure the begin callback fires once per press.
		/// </summary>
		private void BeginTouch( Touch touch )
		{
			if ( !_IsPressureTouchActive )
			{
				_IsPressureTouchActive = true;
				if ( _OnTouchBegin != null )
					_OnTouchBegin( this, touch );
			}
		}
     

		/// <summary>
		/// The timer always resets, but the end callback fires only after a begin.
		/// </summary>
		private void EndTouch( Touch touch )
		{
			_PressureHoldTime = 0;
			if ( _IsPressureTouchActive )
			{
				_IsPressureTouchActive = false;
				if ( _OnTouchEnd != null )
					_OnTouchEnd( this, touch );
			}
		}
     

		private void Reset()
		{
			_PressureHoldTime = 0;
			_IsPressureTouchActive = false;
		}
	}
}
