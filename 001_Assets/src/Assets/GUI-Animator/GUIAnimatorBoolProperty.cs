using System;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Bool animator property that can also fire one trigger for true and one for false; the last
	/// requested value is kept so it can be sent again after the animator loses its state.
	/// </summary>
	[Serializable]
	public class GUIAnimatorBoolProperty : GUIAnimatorPropertyBase
	{
		private const string TAG = "GUIAnimatorBoolProperty: "; // tag for debug messages

		// ============================================================
		#region EDITOR_SERIALIZED_PRIVATE
		
		[Tooltip("Reset triggers 'On True' and 'On False' of opposite value when value is updated.")]
		[SerializeField]
		private bool _ResetTriggers;

		// trigger which should be activated when this value is true
		[Tooltip("Trigger which should be activated when this value is changed to true. You can leave it empty if you don't want to activate specific trigger.")]
		[SerializeField]
		private string _TriggerOnTrue = string.Empty;

		// trigger which should be activated when this value is false
		[Tooltip("Trigger which should be activated when this value is changed to false. You can leave it empty if you don't want to activate specific trigger.")]
		[SerializeField]
		private string _TriggerOnFalse = string.Empty;

		#endregion
		// ============================================================
		#region PRIVATE

		// animator hash for '_TriggerOnTrue'
		private int _TriggerOnTrueHash;

		// animator hash for '_TriggerOnFalse'
		private int _TriggerOnFalseHash;

		// last value set by user
		private bool _LastValue;

		#endregion
		// ============================================================
		#region PUBLIC
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="defaultPropertyName">Animator property name (by default, without _PropertiesPrefix).</param>
		public GUIAnimatorBoolProperty( string defaultPropertyName ) : base( defaultPropertyName )
		{
		}

		/// <summary>
		/// Set property value in specific animator.
		/// </summary>
		/// <param name="value">Bool property value.</param>
		public void SetValue(bool value)
		{
			// Stored before the BeforeAnimatorUpdate check, so ToggleValue and UseLastValue work
			// from the requested value even when the animator was not updated.
			_LastValue = value;

			if ( BeforeAnimatorUpdate() )
			{
				// check if '_PropertyName' is empty
				if ( !IsPropertyEmpty() )
				{
					// set bool property
					_AnimatorConfiguration.Animator.SetBool( _PropertyNameHash, value );
				}

				// With _ResetTriggers off, a trigger set for the opposite value stays pending, so
				// both triggers may be set at once.
				if ( !IsPropertyEmpty( _TriggerOnTrue ) )
				{
					if ( value )
					{
						// if value is true, activate true-trigger
						_AnimatorConfiguration.Animator.SetTrigger( _TriggerOnTrueHash );
					}
					else if ( _ResetTriggers )
					{
						// otherwise reset true-trigger
						_AnimatorConfiguration.Animator.ResetTrigger( _TriggerOnTrueHash );
					}
				}

				if ( !IsPropertyEmpty( _TriggerOnFalse ) )
				{
					if ( !value )
					{
						// if value is false, activate false-trigger
						_AnimatorConfiguration.Animator.SetTrigger( _TriggerOnFalseHash );
					}
					else if ( _ResetTriggers )
					{
						// otherwise reset false-trigger
						_AnimatorConfiguration.Animator.ResetTrigger( _TriggerOnFalseHash );
					}
				}

				OnValueChanged();
				
				AfterAnimatorUpdate();
			}
		}
		
		/// <summary>
		/// Toggles value.
		/// </summary>
		public void ToggleValue()
		{
			// Toggles the last requested value, not the value currently held by the animator.
			SetValue( !_LastValue );
		}

		/// <summary>
		/// Uses last value.
		/// </summary>
		public override void UseLastValue()
		{
			SetValue( _LastValue );
		}

		#endregion

		////////////////////////////////////////////////////////////
		#region PROTECTED
		
		/// <summary>
		/// Updates hash codes for animator properties.
		/// </summary>
		protected override void UpdatePropertiesHashes()
		{
			// update main property
			base.UpdatePropertiesHashes();

			// update trigger properties
			_TriggerOnTrueHash = Animator.StringToHash( _TriggerOnTrue );
			// SetValue uses only these cached hashes, so they must be recomputed whenever a
			// trigger name changes.
			_TriggerOnFalseHash = Animator.StringToHash( _TriggerOnFalse );
		}

		#endregion
	}
}
