/*
 * Shows the player's command points from HeadquartersBuildingDataHandler on one registered
 * indicator. Start sets the indicator to the current amount without animation and subscribes to
 * headquarters level changes. Each change re-reads CurrentPlayerCommandPoints, because the level
 * event does not carry a point count.
 */
using UnityEngine;

namespace Our.UI
{
	public class CommandPointsIndicatorUI : AdditionalRequiredComponentsWithIDSource
	{
		private const string TAG = "CommandPointsIndicatorUI: ";

		private const string _CommandPointsIndicatorComponentID = "command_points_indicator";

		/// <summary>
		/// Resolved through the registry on every access; every caller checks it for null before
		/// use.
		/// </summary>
		private StatusBarIntegerValueIndicatorUI CommandPointsIndicator {
			get {
				return _ComponentsWithID.GetRegisteredComponent<StatusBarIntegerValueIndicatorUI>(_CommandPointsIndicatorComponentID);
			}
		}

		protected override void OnRegisterComponentsWithID()
		{
			_ComponentsWithID.RegisterComponent<StatusBarIntegerValueIndicatorUI>(_CommandPointsIndicatorComponentID);
		}

		protected new void Start()
		{			
			GameData.Get().HeadquartersBuildingDataHandler._OnBuildingLevelChanged += OnHeadquartersBuildingLevelChanged;

			if (CommandPointsIndicator != null)
			{
				// Assigns the value and then fast-forwards, unlike UpdateCommandPointsUI, so the
				// first value appears without animation.
				CommandPointsIndicator.Value = GameData.Get().HeadquartersBuildingDataHandler.CurrentPlayerCommandPoints;
				CommandPointsIndicator.FastForwardAnimation();
			}
		}

		protected void OnDestroy()
		{
			GameData.Get().HeadquartersBuildingDataHandler._OnBuildingLevelChanged -= OnHeadquartersBuildingLevelChanged;
		}

		private void OnHeadquartersBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			UpdateCommandPointsUI();
		}

		private void OnLevelValueAnimationFinished(StatusBarIntegerValueIndicatorUI valueIndicator)
		{
			UpdateCommandPointsUI();
		}

		private void UpdateCommandPointsUI()
		{
			if (CommandPointsIndicator != null)
			{
				CommandPointsIndicator.Value = GameData.Get().HeadquartersBuildingDataHandler.CurrentPlayerCommandPoints;
			}
		}
	}
}
