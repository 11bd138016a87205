/*
 * Forwards Unity layout passes and child-list changes on its GameObject to one optional callback,
 * passing its own transform. As an ILayoutGroup it is called by the layout system during rebuilds,
 * for both the horizontal and the vertical pass. With no callback attached, every entry point does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
	/// <summary>
	/// Animated layout children container.
	/// </summary>
	public class AnimatedLayoutChildrenContainer : MonoBehaviour, ILayoutGroup
	{
		#region Consts

		private const string		  TAG = "AnimatedLayoutChildrenContainer: ";

		#endregion

		#region Delegates

		public delegate void   OnUpdateAnimatedLayoutDelegate(Transform transform);
		
		#endregion	

		#region Member variables

		public OnUpdateAnimatedLayoutDelegate _OnUpdateAnimatedLayout;

		#endregion
		

		#region Public methods 

		public void SetLayoutHorizontal() 
		{
			if (_OnUpdateAnimatedLayout != null) {

				_OnUpdateAnimatedLayout(transform);
			}
		}
		
		public void SetLayoutVertical() 
		{
			if (_OnUpdateAnimatedLayout != null) {
				
				_OnUpdateAnimatedLayout(transform);
			}
		}

		#endregion


		#region Protected methods

		protected void OnTransformChildrenChanged() 
		{
			if (_OnUpdateAnimatedLayout != null) {
				
				_OnUpdateAnimatedLayout(transform);
			}
		}

		#endregion
	}
}
