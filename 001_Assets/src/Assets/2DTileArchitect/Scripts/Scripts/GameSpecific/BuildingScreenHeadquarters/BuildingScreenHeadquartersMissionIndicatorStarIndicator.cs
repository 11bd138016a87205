using UnityEngine;

namespace Our.UI
{

/// <summary>
/// Signal Star Indicator when enabled to trigger its animation.
/// </summary>
public class BuildingScreenHeadquartersMissionIndicatorStarIndicator : MonoBehaviour 
{
	private const string TAG = "BuildingScreenHeadquartersMissionIndicatorStarIndicator: ";

	public delegate void OnUpdateStarAnimatorDelegate();
	public OnUpdateStarAnimatorDelegate _OnUpdateStarAnimator;

	/// <summary>
	/// Runs on every enable, including the first, so each activation replays the animator update.
	/// </summary>
	public void OnEnable()
	{
		// when star indicator gameObject is SetActive(true), OnEnable is called
		if (_OnUpdateStarAnimator != null)
		{
			_OnUpdateStarAnimator();
		}
	}
}

}
