/*
 * Holds the scene's single social controller, which finds social platform components by service
 * type, keeps and persists the current social player, and relays platform results as events.
 * Platforms call the Raise methods; each logs the service type and invokes the matching event if
 * anyone subscribed. Saved players live in PlayerPrefs under a key built from a fixed root and the
 * profile ID.
 */
using UnityEngine;

namespace Our
{
	public class SocialController : MonoBehaviour
	{
		private const string TAG = "SocialController: ";
		private const string _SaveStringRoot = "SocialPlayer/";

		private static SocialController _Instance;

		private SocialPlayer _PlayerInfo;
		private SocialServiceType _PlayerService = SocialServiceType.None;

		public event System.Action<ISocialPlatform> OnServiceInitialized;
		public event System.Action<ISocialPlatform> OnServiceLoggedIn;
		public event System.Action<ISocialPlatform> OnServiceLogInFailed;
		public event System.Action<ISocialPlatform> OnServiceLoggedOut;
		public event System.Action<ISocialPlatform> OnServiceProfileDataLoaded;
		public event System.Action<ISocialPlatform> OnServiceProfileDataLoadingFailed;

		public static SocialController Get()
		{
			return _Instance;
		}

		/// <summary>
		/// Later instances destroy their game object at once; Get returns null until the first
		/// instance has awoken.
		/// </summary>
		void Awake()
		{
			if (_Instance != null)
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
				DestroyImmediate(this.gameObject);
				return;
			}

			_Instance = this;
			DontDestroyOnLoad(gameObject);
		}

		#region Platforms

		public ISocialPlatform GetPlatform(SocialServiceType type)
		{
			// Scans every active MonoBehaviour in the loaded scenes on each call and returns the
			// first match it meets, or null; inactive platforms are not found.
			foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
			{
				ISocialPlatform platform = behaviour as ISocialPlatform;
				if (platform != null && platform.GetSocialServiceType() == type)
				{
					return platform;
				}
			}
			return null;
		}

		public GPGSController GetGPGS()
		{
			// Also null when the GPGS platform found is not a GPGSController.
			return GetPlatform(SocialServiceType.GPGS) as GPGSController;
		}

		public FacebookController GetFacebook()
		{
			return GetPlatform(SocialServiceType.Facebook) as FacebookController;
		}

		public ISocialPlatform GetGameCenter()
		{
			return GetPlatform(SocialServiceType.GameCenter);
		}

		public ISocialPlatform GetDebug()
		{
			return GetPlatform(SocialServiceType.Debug);
		}

		public ISocialPlatform GetAndroidEmailAuth()
		{
			return GetPlatform(SocialServiceType.AndroidEmailAuth);
		}

		public bool IsFacebookAvailable()
		{
			// GetFacebook runs twice here, so this scans the scene twice.
			return GetFacebook() != null && GetFacebook().IsInitialized();
		}

		#endregion

		#region Player info

		public void SetPlayerInfo(SocialPlayer player, SocialServiceType service)
		{
			_PlayerInfo = player;
			_PlayerService = service;
		}

		public void Save()
		{
			if (_PlayerInfo == null || _PlayerInfo.UserProfile == null)
			{
				Debug.LogError(TAG + "No player profile to save.");
				return;
			}

			// For example, a profile ID of 42 is stored under SocialPlayer/42, and
			// PlayerPrefs.Save writes it out right away.
			PlayerPrefs.SetString(_SaveStringRoot + _PlayerInfo.UserProfile.ID, SocialPlayer.SerializeToJSON(_PlayerInfo));
			PlayerPrefs.Save();
		}

		public SocialPlayer Load(string userID)
		{
			string json = PlayerPrefs.GetString(_SaveStringRoot + userID, string.Empty);
			// Returns null when nothing was saved for that ID.
			return string.IsNullOrEmpty(json) ? null : SocialPlayer.DeserializeFromJSON(json);
		}

		#endregion

		#region Events

		public void RaiseOnInitializeEvent(ISocialPlatform platform)
		{
			Raise(OnServiceInitialized, platform);
		}

		public void RaiseOnLoggedInEvent(ISocialPlatform platform)
		{
			Raise(OnServiceLoggedIn, platform);
		}

		public void RaiseOnLoginFailedEvent(ISocialPlatform platform)
		{
			Raise(OnServiceLogInFailed, platform);
		}

		public void RaiseOnLoggedOutEvent(ISocialPlatform platform)
		{
			Raise(OnServiceLoggedOut, platform);
		}

		public void RaiseOnProfileDataLoadedEvent(ISocialPlatform platform)
		{
			Raise(OnServiceProfileDataLoaded, platform);
		}

		public void RaiseOnProfileDataLoadingFailedEvent(ISocialPlatform platform)
		{
			Raise(OnServiceProfileDataLoadingFailed, platform);
		}

		private void Raise(System.Action<ISocialPlatform> handler, ISocialPlatform platform)
		{
			// The platform is dereferenced for logging before the handler check, so a null
			// platform throws here.
			Debug.Log(TAG + platform.GetSocialServiceType());
			if (handler != null)
			{
				handler(platform);
			}
		}

		#endregion
	}
}
