/*
 * Shows the player's level on one indicator registered under a fixed ID: Start writes the stored
 * level and skips its animation, and each level-change event writes the new level.
 */
using UnityEngine;

namespace Our.UI
{
	public class CurrentLevelIndicatorUI : AdditionalRequiredComponentsWithIDSource
	{
		private const string TAG = "CurrentLevelIndicatorUI: ";

		private const string _LevelIndicatorComponentID = "level_indicator";

		/// <summary>
		/// Looks the indicator up in the registry on every access instead of caching it.
		/// </summary>
		private StatusBarIntegerValueIndicatorUI ValueIndicatorUI {
			get {
				return _ComponentsWithID.GetRegisteredComponent<StatusBarIntegerValueIndicatorUI>(_LevelIndicatorComponentID);
			}
		}

		/// <summary>
		/// Registers the fixed ID so that ValueIndicatorUI can find the indicator through
		/// _ComponentsWithID.
		/// </summary>
		protected override void OnRegisterComponentsWithID()
		{
			_ComponentsWithID.RegisterComponent<StatusBarIntegerValueIndicatorUI>(_LevelIndicatorComponentID);
		}

		protected new void Start()
		{
			GameData.Get().PlayerDataHandler._OnLevelChanged += OnLevelChanged;
			UpdateLevelUI(GameData.Get().PlayerDataHandler.Level);
			if (ValueIndicatorUI != null)
			{
				ValueIndicatorUI.FastForwardAnimation();
			}
		}

		protected void OnDestroy()
		{
			GameData.Get().PlayerDataHandler._OnLevelChanged -= OnLevelChanged;
		}

		private void OnLevelChanged(int newLevel, int oldLevel)
		{
			UpdateLevelUI(newLevel);
		}

		private void UpdateLevelUI(int newLevel)
		{
			if (ValueIndicatorUI != null)
			{
				ValueIndicatorUI.Value = newLevel;
			}
		}
	}
}
