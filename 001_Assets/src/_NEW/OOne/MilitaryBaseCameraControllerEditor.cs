/*
 * Registers the first awakened instance as a static singleton reachable through Get. It runs in
 * edit mode too. Later instances log an error and stay unregistered.
 */
using UnityEngine;

namespace Our
{
	[ExecuteInEditMode]
	public class MilitaryBaseCameraControllerEditor : MonoBehaviour
	{
		private const string TAG = "MilitaryBaseCameraControllerEditor: ";
		private static MilitaryBaseCameraControllerEditor _Instance;

		public static MilitaryBaseCameraControllerEditor Get()
		{
			return _Instance;
		}

		void Awake ()
		{
			if(_Instance == null)
			{				
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists!");
				return;
			}
		}
	}
}
