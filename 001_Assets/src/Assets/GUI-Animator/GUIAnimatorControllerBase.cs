using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Our.UI
{
	/// <summary>
	/// Base class for animator controllers.
	/// </summary>
	[Serializable]
	public abstract class GUIAnimatorControllerBase
	{
		private const string TAG = "GUIAnimatorControllerBase: "; // tag for debug messages

		// ============================================================
		#region PRIVATE
		
		// serialized
		[SerializeField]
		private Configuration _Configuration = new Configuration();

		// serialized
		[SerializeField]
		[FormerlySerializedAs( "_OnValueChangeTrigger" )]
		[FormerlySerializedAs( "_Update" )]
		[Tooltip("This trigger will be activated when any property (bool, int, float) is updated. It is not activated when other trigger is activated, however.")]
		private GUIAnimatorTriggerProperty _OnValueChange = new GUIAnimatorTriggerProperty( string.Empty );

		// true if animator is prepared/updating
		private bool _PreparingAnimator;
		
		// reference to GUIAnimator component
		private GUIAnimatorControllerComponent _GuiAnimator;

		// set of properties
		private List<GUIAnimatorPropertyBase> _Properties = new List<GUIAnimatorPropertyBase>();

		// parameters for fast-forward update
		private FastForwardUpdateParams _FastForwardUpdateParams = new FastForwardUpdateParams();

		#endregion
		// ============================================================
		#region PUBLIC

		/// <summary>
		/// Collection of GUI animator settings.
		/// </summary>
		[Serializable]
		public class Configuration
		{
			[SerializeField]
			public Mode _Mode;

			[Tooltip("If checked, animator and it's game object will be enabled when a property is updated.")]
			[SerializeField]
			public bool _EnableAnimatorIfDisabled;

			[Tooltip("If checked, animator controller will ignore animator if it's disabled. This configuration can be used with 'enable animator if disabled' option - animator and it's game object will be enabled, but if parent is disabled, whole system remains disabled; checking this option willl ignore such case.")]
			[SerializeField]
			public bool _IgnoreDisabledAnimator;

			/// <summary>
			/// If set, UseLastValues ends with Animator.Update(0), so the restored values and the
			/// change trigger take effect at once rather than on the next frame.
			/// </summary>
			[SerializeField]
			public bool _UpdateWhenEnabled;
			
			/// <summary>
			/// Split into 3 to 12 steps of about 0.334 s each; see FastForwardUpdateParams.
			/// </summary>
			[Tooltip("If mode is set to 'fast forward', animator will be fast-forwarded by this time. [s]")]
			[SerializeField]
			public float _FastForwardTime = 1.0f;
		}

		/// <summary>
		/// Gets animator.
		/// </summary>
		/// <value>Animator.</value>
		public Animator Animator { get; private set; }

		/// <summary>
		/// Gets trigger which gets activated when any value is changed.
		/// </summary>
		public GUIAnimatorTriggerProperty OnValueChangeTrigger
		{
			get { return _OnValueChange; }
		}

		/// <summary>
		/// Initializes animator controller.
		/// </summary>
		/// <param name="animator">Animator component.</param>
		public void Initialize(Animator animator)
		{
			// Assigned first because IsInitialized and UpdateGuiAnimatorReference read it.
			Animator = animator;

			// clear properties
			_Properties.Clear();
			
			// add onValueChanged trigger
			AddProperty( OnValueChangeTrigger );
			
			// The list was cleared and the change trigger added before the subclass registers its
			// own properties, so a repeated Initialize does not duplicate entries and that trigger
			// is always the first entry.
			RegisterProperties();

			// Adds GUIAnimatorControllerComponent to the animator's game object if it is not there
			// yet.
			UpdateGuiAnimatorReference();

			// Caches the step count and step time for the current _FastForwardTime; OnFastForward
			// recomputes them if that setting changes later.
			UpdateFastForwardParams();
		}

		/// <summary>
		/// Returns state of initialization.
		/// </summary>
		/// <value>State of initialization.</value>
		public bool IsInitialized()
		{
			return Animator != null;
		}

		/// <summary>
		/// Updates animator by last set property values.
		/// <para> Used to update animator after it was disabled (and properties lost). </para>
		/// </summary>
		public void UseLastValues()
		{
			// use last value for all properties
			for ( int i = 0; i < _Properties.Count; ++i )
			{
				// Properties replay their stored values in registration order.
				_Properties[i].UseLastValue();
			}

			// update state
			OnValueChangeTrigger.SetTrigger();

			// fast-forward if needed
			if ( _Configuration._Mode == Mode.FastForwardThenDefault )
			{
				// In FastForwardThenDefault mode, fast-forward happens only here, after the values
				// are restored; BeforeAnimatorUpdate fast-forwards only in FastForwardAnimator
				// mode.
				_GuiAnimator.FastForwardAnim();
			}

			// if specified, updating animator by 0 seconds to activate update trigger
			if ( _Configuration._UpdateWhenEnabled )
			{
				Animator.Update( 0 );
			}
		}
		
		/// <summary>
		/// Prepares animator for update.
		/// <para>Is activated automatically.</para>
		/// </summary>
		public void BeforeAnimatorUpdate()
		{
			// note: this is here to make sure there is no recursion in case
			// owner updates animator before calling GUIAnimatorController.Update(),
			// which would activate this method
			if ( !_PreparingAnimator )
			{
				// Set before any work and cleared in finally, so an exception below does not block
				// every later call.
				_PreparingAnimator = true;
				
				try
				{
					// check if animator isn't disabled
					if ( !Animator.isActiveAndEnabled )
					{
						if ( _Configuration._EnableAnimatorIfDisabled )
						{
							// enable animator
							Animator.enabled = true;
							// Activating this object does not help if a parent is inactive, hence
							// the second check below.
							Animator.gameObject.SetActive( true );
						}

						// checking again (might be disabled because of parent...)
						if ( !Animator.isActiveAndEnabled && !_Configuration._IgnoreDisabledAnimator )
						{
							// Only logs; the caller continues with a disabled animator.
							Debug.LogError( TAG + "Animator is not enabled! (Animator: {0}.)".Format_( Animator ), Animator.gameObject );
						}
					}

					// Fast-forward only when the animator is really running, after the enable
					// attempt above.
					if ( Animator.isActiveAndEnabled && _Configuration._Mode == Mode.FastForwardAnimator )
					{
						// update animator now if needed
						_GuiAnimator.FastForwardAnim();
					}
				}
				finally
				{
					_PreparingAnimator = false;
				}
			}
		}

		/// <summary>
		/// Finishes update.
		/// <para>Is activated automatically.</para>
		/// </summary>
		public void FinishUpdate()
		{
			// note: animator will be updated in next Update(); but in some
			//	cases next Update() may be too late (e.g. in LateUpdate() for
			//	other object)
			Animator.Update( 0 );
			
			// finish fast-forward
			_GuiAnimator.FinishFastForwardAnim();
		}
		
		/// <summary>
		/// Fast-forward animator to specified time.
		/// </summary>
		public void OnFastForward()
		{
			// The comparison lets a runtime change of _FastForwardTime take effect on the next
			// fast-forward without recalculating on every call.
			if ( _FastForwardUpdateParams._FastForwardTime != _Configuration._FastForwardTime )
			{
				UpdateFastForwardParams();
			}
			
			for ( int i = 0; i < _FastForwardUpdateParams._IterCount; ++i )
			{
				// Total advance is _IterCount * _DeltaTime, equal to _FastForwardTime, done in
				// several short steps instead of one long one.
				Animator.Update( _FastForwardUpdateParams._DeltaTime );
			}
		}

		/// <summary>
		/// Called when fast-forward is over.
		/// </summary>
		public void OnFastForwardFinish()
		{
			// if configuration is set to update animator in Update()
			//	automatically, disable it if not needed
			if ( _Configuration._Mode == Mode.FastForwardAnimator )
			{
				// In FastForwardAnimator mode the animator is left disabled afterwards, so it
				// advances only through the manual Update calls.
				Animator.enabled = false;
			}
		}

		#endregion

		////////////////////////////////////////////////////////////
		#region PROTECTED

		/// <summary>
		/// Add animator property to monitored property set.
		/// </summary>
		/// <param name="property">Animator property.</param>
		protected void AddProperty(GUIAnimatorPropertyBase property)
		{
			// Initialized before being added, so the list never holds a property without its
			// controller.
			property.Initialize( this );

			_Properties.Add( property );
		}

		/// <summary>
		/// Register animator properties by calling AddProperty.
		/// </summary>
		protected abstract void RegisterProperties();

		/// <summary>
		/// Updates the gui animator reference.
		/// </summary>
		protected void UpdateGuiAnimatorReference()
		{
			// get or add GUI animator component
			_GuiAnimator = Animator.gameObject.GetOrAddComponent<GUIAnimatorControllerComponent>();
			_GuiAnimator.Initialize( this );
		}

		/// <summary>
		/// Fast-forward time mode.
		/// </summary>
		public enum Mode
		{
			// default mode
			Default = 0,
			
			// fast-forward animator in Update(); no matter whether this
			//	game object is enabled or not
			FastForwardAnimator,
			
			// fast-forward and then set values
			FastForwardThenDefault
		}
		
		#endregion

		////////////////////////////////////////////////////////////
		#region PRIVATE
		
		/// <summary>
		/// Updates fast forward parameters.
		/// </summary>
		private void UpdateFastForwardParams()
		{
			// Called on the field itself; copying the struct to a local first would update only
			// the copy.
			_FastForwardUpdateParams.CalcFastForwardParams( _Configuration );
		}
		
		/// <summary>
		/// Parameters for fast-forward update.
		/// </summary>
		private struct FastForwardUpdateParams
		{
			/// <summary>
			/// Minimal number of iterations when updating fast-forward. [1]
			/// </summary>
			private const int _MinIterCount = 3;
			
			/// <summary>
			/// Maximal number of iterations when updating fast-forward. [1]
			/// </summary>
			private const int _MaxIterCount = 12;
			
			/// <summary>
			/// Default value of deltaTime. It is based on update needed every ~300ms.
			/// <para>Specific value is based on experiments: UI, 3 layers, exhaustive change
			///		of states.</para>
			/// </summary>
			private const float _DefaultDeltaTime = 0.334F;

			/// <summary>
			/// Time of current fast-forward deltaTime configuration.
			/// </summary>
			public float _FastForwardTime;
			
			/// <summary>
			/// Number of iterations when updating fast-forward. [1]
			/// </summary>
			public int _IterCount;
			
			/// <summary>
			/// deltaTime of update step during fast-forward. [s]
			/// </summary>
			public float _DeltaTime;

			/// <summary>
			/// Calculates parameters for fast forward update.
			/// </summary>
			/// <param name="configuration">Configuration of GUI animator.</param>
			public void CalcFastForwardParams(Configuration configuration)
			{
				_FastForwardTime = configuration._FastForwardTime;

				// 1.0 s / 0.334 = 2.99, giving 3 steps of 0.333 s; 5.0 s gives 14.97, so 15 is
				// clamped to 12 steps of 0.417 s; 0 s gives 3 steps of 0 s.
				int iterCount = Mathf.RoundToInt( configuration._FastForwardTime / _DefaultDeltaTime );
				_IterCount = Mathf.Clamp( iterCount, _MinIterCount, _MaxIterCount );
				
				// _IterCount is at least 3 after the clamp, so this never divides by zero.
				_DeltaTime = configuration._FastForwardTime / _IterCount;
			}
		}
		
		#endregion
	}
}
