/*
 * Keeps a world-space health bar in step with the DestructableObjective on this object or its
 * parents, filling it in Start and setting Health / MaxHealth, clamped to 0..1, each frame; a
 * missing objective logs a warning every frame.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Component that updates the objective HUD health bar.
	/// </summary>
	[RequireComponent(typeof(HUDWorldSpaceAnchor))]
	public class HUDObjectiveHealth : MonoBehaviour
	{
		const string TAG = "HUDObjectiveHealth: ";
		ProgressBarHUDComponent _CachedHealthBar;

		void Start()
		{
			_CachedHealthBar = GetComponent<HUDWorldSpaceAnchor>().UIPrefabInstance.GetComponentInChildren<ProgressBarHUDComponent>();
			_CachedHealthBar.SetRelativeProgress (1);
		}

		void Update()
		{
			DestructableObjective obj = this.GetComponentOrInParents<DestructableObjective>();
			
			if (obj != null)
			{
				_CachedHealthBar.SetRelativeProgress(Mathf.Clamp01(obj.Health / obj.MaxHealth));
			}
			else
			{
				Debug.LogWarning(TAG + "Objective component not found on parents.");
			}
		}
	}
}
