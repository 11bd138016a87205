/*
 * Turns a screen blocker on for a given transform, or off when the transform is null; subclasses
 * define what enabling and disabling do.
 */
using UnityEngine;

namespace Our.UI
{
	public abstract class BaseEventScreenBlocker : MonoBehaviour
	{
		private const string TAG = "BaseEventScreenBlocker: ";

		public void SetBlockingScreen(Transform blockingScreen)
		{
			if (blockingScreen == null)
			{
				DisableScreenBlocker();
			}
			else
			{
				EnableScreenBlocker(blockingScreen);
			}
		}

		protected abstract void EnableScreenBlocker(Transform blockingScreen);
		protected abstract void DisableScreenBlocker();
	}
}
