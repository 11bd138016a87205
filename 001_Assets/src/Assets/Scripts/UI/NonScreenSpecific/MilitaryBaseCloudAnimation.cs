using UnityEngine;
using JetBrains.Annotations;

namespace Our.UI
{
	/// <summary>
	/// Clouds in military base for an animation.
	/// </summary>
	[RequireComponent(typeof(UnityEngine.UI.Image))]
	public class MilitaryBaseCloudAnimation : MonoBehaviour
	{
		// TAG for debug texts
		private const string TAG = "MilitaryBaseCloudAnimation: ";

		// Camera Controller -> need for zoom values
		private CameraControllerBase _CameraController;

		// Cached Components in the GameObject used by the script.
		private UnityEngine.UI.Image _CloudImage;

		// Cached information about the visibility of the image
		private bool _RendererEnabled;

		// Inspector
		[Tooltip("Zoom treshold from which is the cloud visible.")]
		public float _ZoomVisibilityTreshold = 0.8f;

		//--------------------------------------------------------------------------
		/// Called before the VERY FIRST frame that is rendered by this script.
		private void Start()
		{
			// Retrieve the camera controller
			_CameraController = MilitaryBaseCameraController.Get();
			if(_CameraController == null)
			{
				Debug.LogError(TAG + "Camera controller not found in scene!");
			}

			// Retrieve the cached component from the game object and store it locally.
			_CloudImage = GetComponent<UnityEngine.UI.Image>();
			// The image starts hidden to match _RendererEnabled being false, and Update enables it
			// once its alpha is above zero.
			_CloudImage.enabled = false;
		}

		//--------------------------------------------------------------------------
		/// Executed for each rendered frame
		private void Update()
		{
			// Retrieve the color of the cloud component
			Color cloudColor = _CloudImage.color;

			// Calculate the new opacity
			cloudColor.a = Mathf.Max(_CameraController.GetZoomFactor() - _ZoomVisibilityTreshold, 0) * (1 / (1 - _ZoomVisibilityTreshold));

			// Store the changes back
			_CloudImage.color = cloudColor;

			// Alpha is max(zoom - threshold, 0) / (1 - threshold). With a threshold of 0.8, a zoom
			// of 0.9 gives 0.5, a zoom of 1.0 gives 1, and any zoom of 0.8 or below gives 0.
			if(cloudColor.a == 0)
			{
				// The cached flag means enabled is written only when visibility changes, not on
				// every frame.
				if(_RendererEnabled)
				{
					_CloudImage.enabled = false;					// Perf-optimization: if we don't see the cloud when zoomed in, don't render it
					_RendererEnabled = false;
				}
			}
			else if(!_RendererEnabled)
			{
				_RendererEnabled = true;
				_CloudImage.enabled = true;
			}
		}
	} // class
}
