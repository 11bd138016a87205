/*
 * Drives a world-space health bar for the power generator on this object or its parents. The
 * generator is looked up once in Start rather than each frame, and Update sets the bar to Health /
 * MaxHealth clamped to 0..1.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Component that updates the power supply (generator) HUD health bar.
	/// </summary>
	[RequireComponent(typeof(HUDWorldSpaceAnchor))]
	public class HUDPowerSupplyHealth : MonoBehaviour
	{
		const string TAG = "HUDPowerSupplyHealth: ";
		ProgressBarHUDComponent _CachedHealthBar;
		PowerGeneratorBase _CachedGenerator;
		
		void Start()
		{
			_CachedHealthBar = GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance.GetComponentInChildren<ProgressBarHUDComponent>(true);
			_CachedHealthBar.SetRelativeProgress (1);

			_CachedGenerator = this.GetComponentOrInParents<PowerGeneratorBase>();
			if (_CachedGenerator == null)
			{
				Debug.LogWarning(TAG + "Generator component not found on parents.");
			}
		}
		
		void Update()
		{
			_CachedHealthBar.SetRelativeProgress(Mathf.Clamp01(_CachedGenerator.Health / _CachedGenerator.MaxHealth));
		}
	}
}
