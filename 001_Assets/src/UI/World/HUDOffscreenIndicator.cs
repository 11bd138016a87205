using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// An offscreen indicator. Rotates towards off-screen locations.
	/// </summary>
	[RequireComponent(typeof(HUDWorldSpaceAnchor))]
	public class HUDOffscreenIndicator : MonoBehaviour
	{
		const string TAG = "HUDOffscreenIndicator: ";
		/// <summary>
		/// The visibility state during the last update
		/// </summary>
		bool _LastVisible;
		/// <summary>
		/// The cached image.
		/// </summary>
		Image _CachedImage;
		[SerializeField]
		protected Renderer _RendererToIndicate;

		void Start()
		{
			//Disable the whole indicator if the combat camera controller does not exist - it is null in single
			if (CombatCameraController.Get() == null)
			{
				gameObject.SetActive(false);
			}

			_CachedImage = HUDWorldSpaceAnchor.GetHudComponent<Image>(gameObject);
			// reset forces the current state to be applied regardless of _LastVisible.
			UpdateIndicatorVisibility(true);

			if (_RendererToIndicate == null)
			{
				Debug.LogError(TAG + "Renderer to indicate offscreen is not set on: " + gameObject.name);
			}
		}

		void Update()
		{
			UpdateIndicatorVisibility(false);
		}

		void UpdateIndicatorVisibility(bool reset)
		{
			// _LastVisible is true while the indicator image is shown, which is when the renderer
			// is off screen.
			if (IsVisible())
			{
				if (_LastVisible || reset)
				{
					_CachedImage.gameObject.SetActive(false);
					_LastVisible = false;
				}
			}
			else
			{
				if (!_LastVisible || reset)
				{
					// The rotation is computed only when the indicator turns on, so it does not
					// follow the target while it stays off screen.
					PrepareIndicator();
					_CachedImage.gameObject.SetActive(true);
					_LastVisible = true;
				}
			}
		}

		protected void PrepareIndicator()
		{
			Vector2 dir = Camera.main.WorldToViewportPoint(transform.position);
			//Make the vector originate from the center, rather than the lower left screen corner
			dir = dir - new Vector2(0.5f, 0.5f);
			dir.Normalize();

			//Calculate the signed angle between the right vector (1.0f, 0.0f) and the direction,
			//using both components so that directions below the center get negative angles.
			//Finally, convert from radians to degrees.

			float zAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

			_CachedImage.transform.localEulerAngles = new Vector3(0, 0, zAngle);
		}

		public bool IsVisible()
		{
			// Any overlap of the renderer's bounding box with the frustum counts as visible.
			return GeometryUtility.TestPlanesAABB(CameraControllerBase.Get().FrustumPlanes, _RendererToIndicate.bounds);
		}
	}
}
