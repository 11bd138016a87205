/*
 * Fades a screen by setting the CanvasGroup alpha between two serialized values as the base
 * transition reports progress. Setting either bound calls UpdateAnimation again, so the new alpha
 * is applied at once.
 */
using UnityEngine;

namespace Our
{
	[ExecuteInEditMode]
	[RequireComponent( typeof( CanvasGroup ) )]
	public class AlphaScreenTransition : ScreenTransitionBase
	{
		const string TAG = "ScreenAlphaTransition: ";
		
		[SerializeField]
		float _BeginValue = 1;

		[SerializeField]
		float _EndValue = 1;

		public float BeginValue
		{
			get { return _BeginValue; }
			set { _BeginValue = value; UpdateAnimation(); }
		}
		
		public float EndValue
		{
			get { return _EndValue; }
			set { _EndValue = value; UpdateAnimation(); }
		}

		private CanvasGroup _CanvasGroup;
		public CanvasGroup CanvasGroup
		{
			get
			{
				if( _CanvasGroup == null )
				{
					_CanvasGroup = GetComponent<CanvasGroup>();
				}
				return _CanvasGroup;
			}
		}

		/// <summary>
		/// Lerp clamps progress to 0..1, so with BeginValue 0 and EndValue 1 a progress of 0.25
		/// gives alpha 0.25. Both defaults are 1, so an unedited component keeps the screen fully
		/// opaque at any progress.
		/// </summary>
		protected override void UpdateAnimation( float progress )
		{
			CanvasGroup.alpha = Mathf.Lerp( BeginValue, EndValue, progress );
		}
	}
}
