/*
 * Wraps an inspector-assigned Toggle and Text, exposing the toggle state and the label and
 * forwarding Toggle changes to _OnValueChanged. Both references are used without null checks, so
 * both must be assigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	public class ToggleWithText : MonoBehaviour 
	{
		const string TAG = "ToggleWithText: ";
		const bool CheckForErrors = true;
		
		[SerializeField]
		Toggle _Toggle;
		
		[SerializeField]
		Text _Text;
		
		public Action<bool> _OnValueChanged;

		public bool Value
		{
			get { return _Toggle.isOn; } 
			// Setting isOn to a different value raises the Toggle's onValueChanged, so this also
			// reaches _OnValueChanged.
			set { _Toggle.isOn = value; } 
		}

		public string Text
		{
			get { return _Text.text; } 
			set { _Text.text = value; } 
		}

		protected void Awake()
		{
			_Toggle.onValueChanged.AddListener( OnValueChanged );
		}

		void OnValueChanged( bool value )
		{
			if( _OnValueChanged != null )
			{
				_OnValueChanged( value );
			}
		}
	}
}
