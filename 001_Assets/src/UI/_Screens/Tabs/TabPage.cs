/*
 * Tab content that is shown by activating its GameObject when its tab is selected and hidden
 * otherwise.
 */
using UnityEngine;

namespace Our.UI
{
	public class TabPage : MonoBehaviour
	{
		public string TabID { get { return _TabID; } }

		const string TAG = "TabPage: ";
		[SerializeField]
		string _TabID = string.Empty;

		public void SetSelected( bool selected )
		{
			gameObject.SetActive( selected );
		}
	}
}
