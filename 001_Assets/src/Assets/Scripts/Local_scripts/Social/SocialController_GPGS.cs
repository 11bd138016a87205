/*
 * Google Play Games version of ISocialPlatform, kept as one instance that persists across scenes.
 * Its operations report results through SocialController's Raise methods rather than through
 * return values. Initialize reports success at once. Login authenticates only when the player is
 * not already signed in. LoadUserProfile loads friends, fills the SocialPlayer, hands it to
 * SocialController and then raises the loaded event. Awake must run first, because _PlayerInfo is
 * created there.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

namespace Our
{
	public class GPGSController : MonoBehaviour, ISocialPlatform
	{
		private const string TAG = "GPGSController: ";

		private static GPGSController _Instance;

		private SocialPlayer _PlayerInfo;
		public SocialPlayer PlayerInfo
		{ get { return _PlayerInfo; } }

		/// <summary>
		/// Only Android counts as supported; any other runtime platform reports false.
		/// </summary>
		public bool IsAvailableOnThisPlatform
		{ get { return Application.platform == RuntimePlatform.Android; } }

		public static GPGSController Get()
		{
			return _Instance;
		}

		void Awake()
		{
			// A second instance destroys itself at once and returns before creating a
			// SocialPlayer, so only the first instance holds player data.
			if (_Instance != null)
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
				DestroyImmediate(this.gameObject);
				return;
			}
			else
			{
				_Instance = this;
				DontDestroyOnLoad(gameObject);
			}
			
			_PlayerInfo = new SocialPlayer();
		}

		public void Initialize()
		{
			SocialController.Get().RaiseOnInitializeEvent(this);
		}

		public bool IsInitialized()
		{
			// Always reports initialized, because Initialize here has no asynchronous step to wait
			// for.
			return true;
		}

		public void Login()
		{
			PlayGamesPlatform.DebugLogEnabled = true;

			if (!IsLoggedIn())
			{
				// The callback runs later, when authentication finishes. A false result raises the
				// login-failed event instead of logged-in.
				Social.localUser.Authenticate((bool result) =>
				{
					if (result)
					{
						SocialController.Get().RaiseOnLoggedInEvent(this);
					}
					else
					{
						SocialController.Get().RaiseOnLoginFailedEvent(this);
					}
					Debug.Log(result);
				});
			}
			else
			{
				SocialController.Get().RaiseOnLoggedInEvent(this);
			}
		}

		public bool IsLoggedIn()
		{
			return PlayGamesPlatform.Instance.IsAuthenticated();
		}

		public void Logout()
		{
			PlayGamesPlatform.Instance.SignOut();

			SocialController.Get().RaiseOnLoggedOutEvent(this);
		}

		public void LoadUserProfile()
		{
			// The profile is filled and passed to SocialController only when loading friends
			// succeeds; a failure raises the failed event and leaves _PlayerInfo as it was.
			PlayGamesPlatform.Instance.localUser.LoadFriends((bool result) => 
			{
				if (result)
				{
					_PlayerInfo.PopulateProfileAndFriendsListFromSocialAPI(PlayGamesPlatform.Instance.localUser, SocialServiceType.GPGS);

					SocialController.Get().SetPlayerInfo(_PlayerInfo, SocialServiceType.GPGS);

					SocialController.Get().RaiseOnProfileDataLoadedEvent(this);
				}
				else
				{
					SocialController.Get().RaiseOnProfileDataLoadingFailedEvent(this);
				}
			});
		}

		public SocialServiceType GetSocialServiceType()
		{
			return SocialServiceType.GPGS;
		}

	}
}
