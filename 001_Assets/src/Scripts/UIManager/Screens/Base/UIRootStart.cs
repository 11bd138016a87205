/*
 * Forwards Unity's Start to UIRoot as the UIRoot_Start message, sent to this object and its
 * children.
 */
using UnityEngine;

namespace Our.UI
{
	[RequireComponent(typeof(UIRoot))]
	public class UIRootStart : MonoBehaviour
	{
		private const string TAG = "UIRootStart: ";

		protected void Start()
		{
			gameObject.BroadcastMessage("UIRoot_Start", SendMessageOptions.RequireReceiver);
		}
	}
}
