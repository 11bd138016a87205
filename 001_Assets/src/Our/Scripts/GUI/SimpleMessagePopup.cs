/*
 * Singleton popup that shows one message for _DisplayDuration seconds. ShowWarning sets the text,
 * restarts the countdown and opens the screen, and Update closes the screen once the countdown
 * runs out. A new ShowWarning while the popup is open replaces the text and restarts the full
 * duration.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Short warning message shown over the other screens; closes itself after a while.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class SimpleMessagePopup : BaseUnityUIScreen
	{
		private const string TAG = "SimpleMessagePopup: ";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Text))]
		protected string _MessageTextComponentID = "message_text";

		[Tooltip("How long is the message shown [s]")]
		[SerializeField]
		private float _DisplayDuration = 2f;

		private static SimpleMessagePopup _Instance;

		private Text _MessageText;
		private float _RemainingTimeSecs;

		public static SimpleMessagePopup Get()
		{
			return _Instance;
		}

		public void ShowWarning(string message)
		{
			_MessageText.text = message;
			_RemainingTimeSecs = _DisplayDuration;

			OpenScreen();
		}

		protected override void Awake()
		{
			// A duplicate returns before base.Awake, so its base screen setup is skipped and its
			// message text is never looked up.
			if (_Instance != null)
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}
			_Instance = this;

			_MessageText = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>().GetRegisteredComponent<Text>(_MessageTextComponentID);

			base.Awake();
		}

		protected void Update()
		{
			// Unscaled time keeps the countdown running while the game is paused. With a duration
			// of 2 and 0.5 s frames, the popup closes on the fourth frame.
			_RemainingTimeSecs -= Time.unscaledDeltaTime;
			if ((_RemainingTimeSecs <= 0f) && IsOpenedOrOpening)
			{
				CloseScreen();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (_Instance == this) _Instance = null;
		}
	}
}
