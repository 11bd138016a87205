/*
 * Base for per-tab behaviour. SetSelected enables or disables the component on every call, but
 * calls the OnBecameVisible or OnBecameInvisible hooks only when Opened actually changes.
 */
using UnityEngine;

namespace Our.UI
{
	public class TabComponent : MonoBehaviour
	{
		const string TAG = "TabComponent: ";
		
		public string TabID { get { return _TabID; } }
		
		public bool Opened { get; private set; }

		[SerializeField]
		string _TabID = string.Empty;

		public void SetSelected( bool value )
		{
			enabled = value;

			bool wasOpened = Opened;
			if( wasOpened != value )
			{
				Opened = value;

				if( Opened )
				{
					OnBecameVisible();
				}
				else
				{
					OnBecameInvisible();
				}
			}
		}

		protected virtual void OnBecameVisible()
		{
		}

		protected virtual void OnBecameInvisible()
		{
		}
	}
}
