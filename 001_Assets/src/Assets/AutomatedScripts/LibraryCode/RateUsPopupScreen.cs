/*
 * Runs a rate-the-app popup that keeps separate Android and iOS button sets and shows only one
 * platform's panel. The first instance to wake registers itself as the static instance. On an
 * iPhone player it deactivates the android_window child, and everywhere else it deactivates the
 * ios_window child. Start binds the Now, Later and Never buttons of both sets to three shared
 * handlers. Each handler calls its public delegate, if one is assigned, and then closes the
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class RateUsPopupScreen : BaseUnityUIScreen
	{
		public delegate void OnRateNowButtonClickedDelegate();
		/// <summary>
		/// Public delegate fields that callers assign before the popup is used. Each one may stay
		/// null, and the button then only closes the screen.
		/// </summary>
		public OnRateNowButtonClickedDelegate OnRateNowButtonClicked;

		public delegate void OnRateLaterButtonClickedDelegate();
		public OnRateLaterButtonClickedDelegate OnRateLaterButtonClicked;

		public delegate void OnRateNeverButtonClickedDelegate();
		public OnRateNeverButtonClickedDelegate OnRateNeverButtonClicked;

		private const string TAG = "RateUsPopupScreen: ";
		
		private static RateUsPopupScreen _Instance = null;
		
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Button))]
		protected string _RateNowButtonAndroid = "RateNowAndroid";
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Button))]
		protected string _RateLaterButtonAndroid = "RateLaterAndroid";
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Button))]
		protected string _NoThanksButtonAndroid = "NoThanksAndroid";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Button))]
		protected string _RateNowButtonIOS = "RateNowIOS";
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Button))]
		protected string _RateLaterButtonIOS = "RateLaterIOS";
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Button))]
		protected string _NoThanksButtonIOS = "NoThanksIOS";

		//-----------------------------------------------------------------------------
		public static RateUsPopupScreen Get()
		{
			// Null until the first instance has run Awake.
			return _Instance;
		}
		
		//-----------------------------------------------------------------------------
		protected override void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				// A duplicate returns before base.Awake, so it neither initializes the base screen
				// nor hides a platform panel. Its Start still binds its own buttons.
				return;
			}
			
			base.Awake();

			// Hide platform-dependend panel:
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				var window = gameObject.FindGameObject("android_window");
				if (window != null)
				{
					window.SetActive(false);
				}
			}
			else
			{
				// Every platform other than the iPhone player, including Android and the editor,
				// keeps the Android panel and hides the iOS one.
				var window = gameObject.FindGameObject("ios_window");
				if (window != null)
				{
					window.SetActive(false);
				}
			}
		}
		
		//-----------------------------------------------------------------------------
		void Start()
		{
			// Both platform sets are bound on every platform, and each pair of IDs leads to the
			// same handler.
			UnityGuiUtils.BindButton(this, _RateNowButtonAndroid, OnRateNowButtonClickedInternal);
			UnityGuiUtils.BindButton(this, _RateNowButtonIOS, OnRateNowButtonClickedInternal);
			
			UnityGuiUtils.BindButton(this, _RateLaterButtonAndroid, OnRateLaterButtonClickedInternal);
			UnityGuiUtils.BindButton(this, _RateLaterButtonIOS, OnRateLaterButtonClickedInternal);
			
			UnityGuiUtils.BindButton(this, _NoThanksButtonAndroid, OnRateNeverButtonClickedInternal);
			UnityGuiUtils.BindButton(this, _NoThanksButtonIOS, OnRateNeverButtonClickedInternal);
		}

		//-----------------------------------------------------------------------------
		private void OnRateNowButtonClickedInternal()
		{
			if (OnRateNowButtonClicked != null)
			{
				OnRateNowButtonClicked();
			}
			
			// The callback runs before the screen closes, so it still sees the popup open.
			CloseScreen();
		}

		//-----------------------------------------------------------------------------
		private void OnRateLaterButtonClickedInternal()
		{
			if (OnRateLaterButtonClicked != null)
			{
				OnRateLaterButtonClicked();
			}

			CloseScreen();
		}

		//-----------------------------------------------------------------------------
		private void OnRateNeverButtonClickedInternal()
		{
			if (OnRateNeverButtonClicked != null)
			{
				OnRateNeverButtonClicked();
			}
			
			CloseScreen();
		}
	} // class RateUsPopupScreen
} // namespace Our.UI
