/*
 * Manual test scene for the social services, driven by a chain of SocialController events. An
 * initialized service triggers Login, a successful login triggers LoadUserProfile, and a loaded
 * profile is saved and then loaded again by user ID. OnGUI then draws the name, picture and
 * friends. Start subscribes the handlers and OnDestroy removes them. Both the chosen service and
 * the debug platform are initialized, so the handlers react to events from either.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace Our
{
	public class SocialFeaturesTest : MonoBehaviour
	{
		private const string TAG = "SocialFeaturesTest: ";

		public SocialServiceType serviceBeingTested;

		private SocialPlayer _Player;

		void Start()
		{
			GooglePlayGames.OurUtils.Logger.DebugLogEnabled = true;
			Debug.developerConsoleVisible = true;

			SocialController.Get().OnServiceInitialized += OnServiceInit;
			SocialController.Get().OnServiceLoggedIn += OnServiceLogin;
			SocialController.Get().OnServiceLogInFailed += OnServiceLoginFailed;
			SocialController.Get().OnServiceProfileDataLoaded += OnServiceProfileLoaded;

			// Enum values without a case initialize only the debug platform below.
			switch (serviceBeingTested)
			{
				case SocialServiceType.Facebook:
					SocialController.Get().GetFacebook().Initialize();
					break;
				case SocialServiceType.GPGS:
					SocialController.Get().GetGPGS().Initialize();
					break;
				case SocialServiceType.GameCenter:
					SocialController.Get().GetGameCenter().Initialize();
					break;
			}

			// The debug platform is always initialized, so its events run through the same
			// handlers as the chosen service.
			SocialController.Get().GetDebug().Initialize();
		}

		private void OnServiceLoginFailed(ISocialPlatform controller)
		{
			Debug.Log("failed to login.");
		}

		private void OnServiceInit(ISocialPlatform controller)
		{
			controller.Login();
		}

		private void OnServiceLogin(ISocialPlatform controller)
		{
			controller.LoadUserProfile();
		}

		/// <summary>
		/// Takes the profile from the controller that raised the event, saves through
		/// SocialController, then swaps _Player for the copy loaded back by that user's ID.
		/// </summary>
		private void OnServiceProfileLoaded(ISocialPlatform controller)
		{
			//Get the profile and its friends from the controller that was used to load it
			_Player = controller.PlayerInfo;

			SocialController.Get().Save();

			_Player = SocialController.Get().Load(_Player.UserProfile.ID);
		}

		private void OnGUI()
		{
			// _Player stays null until the first profile has loaded, so "NULL still" is shown
			// until then.
			if (_Player != null)
			{
				GUI.Label(new Rect(50f, 50f, 200f, 100f), PlayGamesPlatform.Instance.localUser.userName);

				GUI.Label(new Rect(50f, 50f, 200f, 100f), (_Player.UserProfile.ToString() == null ? "guest" : _Player.UserProfile.ToString()));

				if (_Player.UserProfile.Picture)
				{
					GUI.DrawTexture(new Rect(50f, 160f, 50f, 50f), _Player.UserProfile.Picture);
				}

				GUILayout.BeginArea(new Rect(300f, 100, 200, 800));
				GUILayout.BeginVertical();
				// Friends are listed top to bottom inside a 200 by 800 area starting at x 300.
				foreach (SocialProfile profile in _Player.FriendsList.Friends)
				{
					GUILayout.Label(new GUIContent(profile.Name, profile.Picture));
				}
				GUILayout.EndVertical();
				GUILayout.EndArea();
			}
			else
			{
				GUI.Label(new Rect(50f, 50f, 200f, 100f), "NULL still");
			}
		}

		/// <summary>
		/// Removes every handler added in Start, so SocialController no longer calls into this
		/// object once it is destroyed.
		/// </summary>
		private void OnDestroy()
		{
			SocialController.Get().OnServiceInitialized -= OnServiceInit;
			SocialController.Get().OnServiceLoggedIn -= OnServiceLogin;
			SocialController.Get().OnServiceLogInFailed -= OnServiceLoginFailed;
			SocialController.Get().OnServiceProfileDataLoaded -= OnServiceProfileLoaded;
		}
	}
}
