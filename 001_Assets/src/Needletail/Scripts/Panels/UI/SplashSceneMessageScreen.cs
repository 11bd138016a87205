/*
 * Shows critical web messages one at a time while the splash screen waits. Start pauses the splash
 * screen and registers for the critical-messages callback. That callback collects the messages and
 * either unpauses at once or opens this screen on the first one. Each opening shows one message,
 * marks it as no longer new and schedules its own close. Each closing moves to the next message,
 * or after the last one unpauses the splash screen.
 */
using System.Collections.Generic;
using Our;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class SplashSceneMessageScreen : BaseUnityUIScreen
	{
		private const string TAG = "SplashSceneMessageScreen: ";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Text), true)]
		protected string _HeaderTextComponentID = "header_text";

		[RequiredComponentIDAttribute(typeof(Text), true)]
		[SerializeField]
		protected string _MessageTextComponentID = "message_text";

		[SerializeField]
		[TimeAttribute(TimeAttribute.ValueType.Seconds)]
		private int _DelayForClose = 5;

		private const bool CheckForErrors = true;

		private static SplashSceneMessageScreen _Instance;

		private Text _HeaderText;
		private Text _MessageText;
		private NewRequiredComponentsWithID _NewComponentsWithID;

		private List<WebMessages.Message> _Messages;
		private int _CurrentMessageIndex;

		protected NewRequiredComponentsWithID NewComponentsWithID {
			get {
				if (_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		private void UpdateComponentsWithID()
		{
			_HeaderText = NewComponentsWithID.GetRegisteredComponent<Text>(_HeaderTextComponentID);
			_MessageText = NewComponentsWithID.GetRegisteredComponent<Text>(_MessageTextComponentID);
		}


		public static SplashSceneMessageScreen Get()
		{
			return _Instance;
		}

		private void ShowMessage(string header, string message)
		{
			_HeaderText.text = header;
			_MessageText.text = message;
		}

		protected override void OnBecameVisible()
		{
			base.OnBecameVisible();

			// Relies on _Messages having an entry at _CurrentMessageIndex, which
			// OnInitCriticalMessages and OnBecameInvisible check before calling OpenScreen.
			WebMessages.Message message = _Messages[_CurrentMessageIndex];
			ShowMessage(string.Empty, message._Message);
			message.SetIsNew(false);
			// _DelayForClose is in seconds, as its TimeAttribute declares; the default is 5.
			ActionScheduler.Get().ScheduleAction(CloseScreen, _DelayForClose);
		}

		protected override void OnBecameInvisible()
		{
			base.OnBecameInvisible();

			// Example: with three messages, the closes at indices 0 and 1 reopen the screen, and
			// the third close unpauses the splash screen.
			_CurrentMessageIndex++;
			if (_CurrentMessageIndex < _Messages.Count)
			{
				OpenScreen();
			}
			else
			{
				SplashScreen.Get().Unpause();
			}
		}

		protected new void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			UpdateComponentsWithID();
			base.Awake();
		}

		protected new void Start()
		{
			SplashScreen.Get().Pause();
			WebMessages.Get().SetOnInitCriticalDelegate(OnInitCriticalMessages);
		}

		private void OnInitCriticalMessages(WebMessages.Message[] messages)
		{
			_Messages = WebMessages.Get().GetAllCriticalMessages();
			// Nulls are removed so that OnBecameVisible never reads a null entry; the list is
			// checked again afterwards because it may now be empty.
			if (!_Messages.IsEmptyOrNull())
			{
				_Messages.RemoveAll(message => message == null);
			}

			if (_Messages.IsEmptyOrNull())
			{
				SplashScreen.Get().Unpause();
			}
			else
			{
				_CurrentMessageIndex = 0;
				OpenScreen();
			}
		}
	}
}
