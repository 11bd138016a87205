/*
 * Opens one shared tutorial screen by reference count, so it closes only after every open request
 * has been matched by a close.
 */
using UnityEngine;

namespace Our.UI
{
	public class TutorialScreen : BaseUnityUIScreen
	{
		private const string TAG = "TutorialScreen: ";

		private int _ScreenRequests = 0;

		private static TutorialScreen _Instance;

		public static TutorialScreen Get()
		{
			return _Instance;
		}

		public void RequestScreenOpen()
		{
			this._ScreenRequests++;

			if (this._ScreenRequests == 1)
			{
				this.OpenScreen();
			}
		}

		/// <summary>
		/// Two opens give a count of 2 and a single OpenScreen, and the screen closes when the
		/// count is back at 0. A surplus close reaches -1, skips CloseScreen and is then clamped to
		/// 0.
		/// </summary>
		public void RequestScreenClose()
		{
			this._ScreenRequests--;

			if (this._ScreenRequests == 0)
			{
				this.CloseScreen();
			}

			this._ScreenRequests = Mathf.Max(this._ScreenRequests, 0);
		}

		protected override void Awake()
		{
			base.Awake();

			// Check for instance
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}
		}
	}
}
