/*
 * Holds one globally reachable UI camera and switches on its required Camera component during
 * Awake or Start, as chosen in the inspector.
 */
using UnityEngine;

namespace Our
{
	[RequireComponent(typeof(Camera))]
	public class UICameraController : MonoBehaviour
	{
		public enum EnableOn
		{
			Awake, Start
		}

		private const string TAG = "UICameraController: ";

		[SerializeField]
		protected EnableOn _EnableOn;
		private static UICameraController _Instance;

		public static UICameraController Get()
		{
			return _Instance;
		}

		private void Awake()
		{
			// Check for instance
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			// Enable camera in Awake
			if (this._EnableOn == EnableOn.Awake)
			{
				GetComponent<Camera>().enabled = true;
			}
		}

		/// <summary>
		/// Start runs after the scene's Awake calls, so this option enables the camera later than
		/// the Awake option does.
		/// </summary>
		private void Start()
		{
			if (this._EnableOn == EnableOn.Start)
			{
				GetComponent<Camera>().enabled = true;
			}
		}
	}
}
