/*
 * Keeps one component that, on Android, reads the device's account emails through a Java plugin
 * when it wakes and caches them in _AccountEmails; on other platforms it disables itself and the
 * cache stays null. Callers read that list and can remember one chosen email in PlayerPrefs, but
 * an email is only stored or returned while it appears in the cached list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
	/// <summary>
	/// Get all Google account emails or any other workaround
	/// </summary>
	public class AndroidEmailAuthPlugin : MonoBehaviour 
	{
		private		const 	string		TAG						= "AndroidEmailAuthPlugin: ";
		protected	const	string		_LastAuthEmailSaveString = "LastAuthEmailUsed";
		/// <summary>
		/// Set by the first Awake; any later copy logs an error and never grabs emails.
		/// </summary>
		private		static	AndroidEmailAuthPlugin	_Instance	= null;
		protected			List<string> _AccountEmails;



		public static AndroidEmailAuthPlugin Get()
		{
			// Null until some instance's Awake has run.
			return _Instance;
		}

		private void Awake() 
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + this.gameObject.name);
				return;
			}
			GrabEmails();
		}

		protected void GrabEmails()
		{
			if (Application.platform != RuntimePlatform.Android)
			{
				// The cache keeps its previous value, null if nothing was read before.
				enabled = false;
				return;
			}

			string[] emails = null;
			// Each using block releases its Java reference as soon as the call returns.
			using ( AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer") )
			{
				using ( AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject> ("currentActivity") )
				{
					using ( AndroidJavaObject Plugin = new AndroidJavaObject ("com.quanolix.EmailAuthPlugin.EmailAuthPlugin", new object[] { activity }) )
					{
						emails = Plugin.Call<string[]> ("GetEmails", new object[] { });
						if (emails != null && emails.Length > 0)
						{
							// On a null or empty result the previous list is kept unchanged.
							_AccountEmails = new List<string>(emails);
						}
						else
						{
							Debug.LogWarning(TAG + "Unable to retrieve emails.");
						}
					}
				}
			}
		}

		public List<string> GetAllEmails()
		{
			return GetAllEmails(false);
		}

		public List<string> GetAllEmails(bool force)
		{
			if (force)
			{
				GrabEmails();
			}

			// In the editor a new two-entry list is built on every call and the cache is ignored,
			// even after a forced re-read.
			if (Application.isEditor)
			{
				var list = new List<string>();
				list.Add ("test.user1@mail.example");
				list.Add ("test.user2@mail.example");

				return list;
			}
			
			// Null when not on Android or when no emails were ever read.
			return _AccountEmails;
		}

		public string GetLastUsedAuthEmail()
		{
			string authEmail = PlayerPrefs.GetString(_LastAuthEmailSaveString, string.Empty);
			// A saved email that is no longer on the device list gives null, the same as nothing
			// saved.
			if (authEmail.IsEmptyOrNull() || _AccountEmails == null)
			{
				return null;
			}
			foreach (var email in _AccountEmails)
			{
				if (email == authEmail)
				{
					return email;
				}
			}
			return null;
		}

		public bool SetLastUsedAuthEmail(string authEmail)
		{
			if (_AccountEmails == null)
			{
				return false;
			}

			// Rejects any email missing from the cached list, so only a known account is ever
			// saved.
			foreach (var email in _AccountEmails)
			{
				if (email == authEmail)
				{
					PlayerPrefs.SetString(_LastAuthEmailSaveString, email);
					return true;
				}
			}
			return false;
		}
	}
}
