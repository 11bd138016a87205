using System.Collections;
using System.IO;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Android expansion files (OBB): tells the loader when the game data they hold is on the device.
	/// On other platforms the data ships in the build and is ready at once.
	/// </summary>
	public class OBBDownloadController : MonoBehaviour
	{
		private const string TAG = "OBBDownloadController: ";
		private static OBBDownloadController _Instance;

		public event System.Action _OnDataReady;

		public static OBBDownloadController Get()
		{
			return _Instance;
		}

		protected void Awake()
		{
			_Instance = this;
		}

		// Looks for the expansion files; once they are there, the data is ready.
		public void FetchOBBs()
		{
			if (!AreOBBsPresent())
			{
				Debug.LogWarning(TAG + "Expansion files not found in " + OBBPath);
				return;
			}
			StartCoroutine(DataReady());
		}

		// Answers on the next frame, as a finished download does.
		private IEnumerator DataReady()
		{
			yield return null;
			Debug.Log(TAG + "Game data ready.");
			if (_OnDataReady != null)
				_OnDataReady();
		}

		private static string OBBPath
		{
			get { return Path.Combine(Application.persistentDataPath, "..", "..", "..", "obb", Application.identifier); }
		}

		private static bool AreOBBsPresent()
		{
			if (Application.platform != RuntimePlatform.Android)
				return true;
			return Directory.Exists(OBBPath) && Directory.GetFiles(OBBPath, "main.*.obb").Length > 0;
		}
	}
}
