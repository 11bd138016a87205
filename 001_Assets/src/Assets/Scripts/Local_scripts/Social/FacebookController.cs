/*
 * Wraps the Facebook SDK as an ISocialPlatform and reports the results of its asynchronous calls
 * through SocialController's Raise methods. Initialize has to complete before Login.
 * LoadUserProfile needs a logged-in user: it chains two Graph API calls, profile then friends, and
 * passes the filled _PlayerInfo to SocialController before raising the loaded event.
 */
using UnityEngine;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Our
{
	public class FacebookController : MonoBehaviour, ISocialPlatform
	{
		private const string TAG = "FacebookController: ";

		private static readonly string[] _ReadPermissions = { "public_profile", "user_friends" };

		private static FacebookController _Instance;

		private SocialPlayer _PlayerInfo;
		public SocialPlayer PlayerInfo
		{ get { return _PlayerInfo; } }

		/// <summary>
		/// Empty string, not null, when no access token exists.
		/// </summary>
		public string AccessToken
		{ get { return Facebook.Unity.AccessToken.CurrentAccessToken != null ? Facebook.Unity.AccessToken.CurrentAccessToken.TokenString : string.Empty; } }

		public static FacebookController Get()
		{
			return _Instance;
		}

		void Awake()
		{
			// A second instance destroys its whole game object at once; the first survives scene
			// loads and is what Get returns.
			if (_Instance != null)
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
				DestroyImmediate(this.gameObject);
				return;
			}

			_Instance = this;
			DontDestroyOnLoad(gameObject);

			_PlayerInfo = new SocialPlayer();
		}

		public void Initialize()
		{
			// If the SDK is already initialised the event is raised synchronously; otherwise it
			// comes from the FB.Init callback.
			if (FB.IsInitialized)
			{
				SocialController.Get().RaiseOnInitializeEvent(this);
				return;
			}

			FB.Init(() => SocialController.Get().RaiseOnInitializeEvent(this));
		}

		public bool IsInitialized()
		{
			return FB.IsInitialized;
		}

		public void Login()
		{
			if (IsLoggedIn())
			{
				SocialController.Get().RaiseOnLoggedInEvent(this);
				return;
			}

			FB.LogInWithReadPermissions(_ReadPermissions, (ILoginResult result) =>
			{
				// Success is judged by FB.IsLoggedIn, not by the result object; a cancel or an
				// error raises the failure event.
				if (FB.IsLoggedIn)
				{
					SocialController.Get().RaiseOnLoggedInEvent(this);
				}
				else
				{
					Debug.Log(TAG + "Login failed: " + (result.Cancelled ? "cancelled" : result.Error));
					SocialController.Get().RaiseOnLoginFailedEvent(this);
				}
			});
		}

		public bool IsLoggedIn()
		{
			return FB.IsLoggedIn;
		}

		public void Logout()
		{
			FB.LogOut();

			SocialController.Get().RaiseOnLoggedOutEvent(this);
		}

		public void LoadUserProfile()
		{
			FB.API("/me?fields=id,name", HttpMethod.GET, (IGraphResult me) =>
			{
				if (!string.IsNullOrEmpty(me.Error))
				{
					SocialController.Get().RaiseOnProfileDataLoadingFailedEvent(this);
					return;
				}

				JObject user = JObject.Parse(me.RawResult);
				// The profile is stored before the friends request, so if that request fails,
				// _PlayerInfo already holds the new profile with its previous friends list.
				_PlayerInfo.UserProfile = new SocialProfile((string)user["id"], (string)user["name"], SocialServiceType.Facebook);

				FB.API("/me/friends", HttpMethod.GET, (IGraphResult friends) =>
				{
					if (!string.IsNullOrEmpty(friends.Error))
					{
						SocialController.Get().RaiseOnProfileDataLoadingFailedEvent(this);
						return;
					}

					_PlayerInfo.FriendsList = JsonConvert.DeserializeObject<SocialFriendsList>(friends.RawResult);

					SocialController.Get().SetPlayerInfo(_PlayerInfo, SocialServiceType.Facebook);
					SocialController.Get().RaiseOnProfileDataLoadedEvent(this);
				});
			});
		}

		public SocialServiceType GetSocialServiceType()
		{
			return SocialServiceType.Facebook;
		}
	}
}
