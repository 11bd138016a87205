/*
 * Unlocks platform achievements from game counters. TryToUnlockAchievement compares a counter
 * against each mapped threshold, and Unlock stores the flag in PlayerPrefs, reports full progress
 * through the Social API and raises _OnAchievementUnlocked. As a persistent singleton, it also
 * draws a debug list of every achievement's state.
 */
using UnityEngine;

namespace Our
{
	public class AchievementManager : MonoBehaviour
	{
		private const string TAG = "AchievementManager: ";
		private const string _UnlockedSaveStringRoot = "AchievementManager/Unlocked/";

		private static AchievementManager _Instance;

		[SerializeField]
		protected AchievementMap _AchievementMap;

		private bool _DebugConsoleOpen;

		public System.Action<string> _OnAchievementUnlocked;
		public System.Action _OnDebugConsoleClosed;

		public static AchievementManager Get()
		{
			return _Instance;
		}

		void Awake()
		{
			if (_Instance != null)
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
				// A duplicate is destroyed at once and returns early, so the first instance keeps
				// the static reference.
				DestroyImmediate(this.gameObject);
				return;
			}

			_Instance = this;
			DontDestroyOnLoad(gameObject);

			if (_AchievementMap == null)
			{
				Debug.LogError(TAG + "AchievementMap reference is missing on object: " + gameObject.name);
			}
		}

		public AchievementMap.AchievementData GetAchievementData(string achievementID)
		{
			// Returns null when no entry has that ID.
			return _AchievementMap.GetAchievementData(achievementID);
		}

		private bool IsUnlocked(string achievementID)
		{
			// Unlock state lives in PlayerPrefs under the root plus the ID, with 1 meaning
			// unlocked.
			return PlayerPrefs.GetInt(_UnlockedSaveStringRoot + achievementID, 0) == 1;
		}

		// Unlocks every achievement of this type whose threshold the counter has reached
		public void TryToUnlockAchievement(AchievementType type, int count)
		{
			// Example: thresholds of 10 and 50 for one type with a count of 30 unlock only the
			// first; the unlocked check stops repeats.
			foreach (AchievementMap.AchievementData data in _AchievementMap.Achievements)
			{
				if (data._Type == type && count >= data._Threshold && !IsUnlocked(data._ID))
				{
					Unlock(data);
				}
			}
		}

		private void Unlock(AchievementMap.AchievementData data)
		{
			Debug.Log(TAG + "Unlocked " + data._ID);

			// Saved before reporting, so the local flag stays set even if the platform report
			// fails; that failure is only logged.
			PlayerPrefs.SetInt(_UnlockedSaveStringRoot + data._ID, 1);
			PlayerPrefs.Save();

			Social.ReportProgress(data._ID, 100.0, (bool success) =>
			{
				if (!success)
				{
					Debug.LogWarning(TAG + "Could not report " + data._ID + " to the social platform.");
				}
			});

			if (_OnAchievementUnlocked != null)
			{
				_OnAchievementUnlocked(data._ID);
			}
		}

		#region Debug console

		public void OpenDebugConsole()
		{
			_DebugConsoleOpen = true;
		}

		private void OnGUI()
		{
			if (!_DebugConsoleOpen)
			{
				return;
			}

			GUILayout.BeginArea(new Rect(10f, 10f, Screen.width - 20f, Screen.height - 20f));
			GUILayout.BeginVertical();
			foreach (AchievementMap.AchievementData data in _AchievementMap.Achievements)
			{
				GUILayout.Label(data._Type + " (" + data._Threshold + "): " + (IsUnlocked(data._ID) ? "unlocked" : "locked"));
			}
			if (GUILayout.Button("Close"))
			{
				_DebugConsoleOpen = false;
				if (_OnDebugConsoleClosed != null)
				{
					_OnDebugConsoleClosed();
				}
			}
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}

		#endregion
	}
}
