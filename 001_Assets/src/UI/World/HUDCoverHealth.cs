/*
 * Keeps a world-space health bar in step with the Cover on this object or its parents: Start
 * caches the bar, searching inactive children too, and fills it, and Update sets it each frame to
 * Health / MaxHealth clamped to 0..1.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Component that updates the cover HUD health bar.
	/// </summary>
	[RequireComponent(typeof(HUDWorldSpaceAnchor))]
	public class HUDCoverHealth : MonoBehaviour
	{
		const string TAG = "HUDCoverHealth: ";
		ProgressBarHUDComponent _CachedHealthBar;

		void Start()
		{
			_CachedHealthBar = GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance.GetComponentInChildren<ProgressBarHUDComponent>(true);
			_CachedHealthBar.SetRelativeProgress (1);
		}

		void Update()
		{
			Cover cover = this.GetComponentOrInParents<Cover>();
			
			if (cover != null)
			{
				_CachedHealthBar.SetRelativeProgress(Mathf.Clamp01(cover.Health / cover.MaxHealth));
			}
			else
			{
				Debug.LogWarning(TAG + "Cover component not found on parents.");
			}
		}
	}
}
