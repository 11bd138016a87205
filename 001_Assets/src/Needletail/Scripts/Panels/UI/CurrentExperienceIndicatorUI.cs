/*
 * Drives two status-bar indicators from PlayerDataHandler: one shows the player's level and one
 * shows experience within that level. Awake resolves both indicators by ID. Start subscribes to
 * experience changes and shows the current values without animation, and every refresh then goes
 * through UpdateExperiencesUI. The experience bar's range comes from the level currently shown
 * rather than the stored level. When the bar finishes animating at its maximum,
 * OnExperienceAnimationFinished moves the shown level up one step. FreezeExperiences and
 * UnfreezeExperiences let callers hide part of the experience for a time.
 */
using UnityEngine;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class CurrentExperienceIndicatorUI : MonoBehaviour
	{
		private const string TAG = "CurrentExperienceIndicatorUI: ";

		[RequiredComponentIDAttribute(typeof(StatusBarIntegerValueIndicatorUI), true)]
		[SerializeField]
		protected string _ExperienceIndicatorUIComponentId = "experience_value_indicator";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(StatusBarIntegerValueIndicatorUI), true)]
		protected string _LevelIndicatorUIComponentId = "level_value_indicator";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Transform), true)]
		protected string _LevelIconParentComponentID = "level_icon_parent";

		private StatusBarIntegerValueIndicatorUI _ExperienceIndicatorUI;
		private StatusBarIntegerValueIndicatorUI _LevelIndicatorUI;
		private Transform _LevelIconParent;
		private NewRequiredComponentsWithID _NewComponentsWithID;

		// Sometimes we should not show current experiences till the time according animation is finished. 
		// So it defines how much experiences should be hidden from actual count.
		// Each FreezeExperiences() should be paired with UnfreezeExperiences().
		private int _FrozenExperiences = 0;

		/// <summary>
		/// Fetches the ID registry component on first use, adding it if needed, and caches it;
		/// RequireComponent means it normally already exists.
		/// </summary>
		protected NewRequiredComponentsWithID NewComponentsWithID {
			get {
				if (_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		/// <summary>
		/// Runs from Awake, so Start and GetLevelIconParent see the resolved references; the null
		/// checks in Start, OnDestroy and UpdateExperiencesUI skip all bar logic when either
		/// indicator is missing.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			_ExperienceIndicatorUI = NewComponentsWithID.GetRegisteredComponent<StatusBarIntegerValueIndicatorUI>(_ExperienceIndicatorUIComponentId);
			_LevelIndicatorUI = NewComponentsWithID.GetRegisteredComponent<StatusBarIntegerValueIndicatorUI>(_LevelIndicatorUIComponentId);
			_LevelIconParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_LevelIconParentComponentID);
		}

		public Transform GetLevelIconParent()
		{
			return _LevelIconParent;
		}

		/// <summary>
		/// Amounts add up: freezing 30 and then 20 hides 50 until both are unfrozen. The bar
		/// refreshes at once either way.
		/// </summary>
		public void FreezeExperiences(int value)
		{
			_FrozenExperiences += value;

			UpdateExperiencesUI();
		}

		public void UnfreezeExperiences(int value)
		{
			_FrozenExperiences -= value;

			UpdateExperiencesUI();
		}

		protected void Awake()
		{
			UpdateComponentsWithID();
		}

		protected new void Start()
		{
			GameData.Get().PlayerDataHandler._OnExperienceChanged += OnExperiencesChanged;

			// The level must be set before UpdateExperiencesUI, which takes its range from the
			// shown level; fast-forwarding afterwards makes the first values appear without
			// animation.
			if ((_LevelIndicatorUI != null) && (_ExperienceIndicatorUI != null))
			{
				_ExperienceIndicatorUI._OnAnimationFinished	+= OnExperienceAnimationFinished;
				_LevelIndicatorUI.Value = GameData.Get().PlayerDataHandler.Level;
				UpdateExperiencesUI();
				_LevelIndicatorUI.FastForwardAnimation();
				_ExperienceIndicatorUI.FastForwardAnimation();
			}
		}

		protected void OnDestroy()
		{
			GameData.Get().PlayerDataHandler._OnExperienceChanged -= OnExperiencesChanged;

			if ((_LevelIndicatorUI != null) && (_ExperienceIndicatorUI != null))
			{
				_ExperienceIndicatorUI._OnAnimationFinished -= OnExperienceAnimationFinished;
			}
		}

		private void OnExperiencesChanged(int newExperience, int oldExperience, int newLevel, int oldLevel)
		{
			UpdateExperiencesUI();
		}

		private void UpdateExperiencesUI()
		{
			if ((_ExperienceIndicatorUI != null) && (_LevelIndicatorUI != null))
			{
				int characterLevel = _LevelIndicatorUI.Value;
				
				int minExperiencesInThisLevel;
				int maxExperiencesInThisLevel;
				// The range is for the displayed level, so the bar fills level by level. Example:
				// shown level 3 with range 100..250, stored experience 400 and nothing frozen
				// gives 400, which is clamped to 250, so the bar reads full.
				GameData.Get().PlayerDataHandler.GetLevelExperienceRange(_LevelIndicatorUI.Value, out minExperiencesInThisLevel, out maxExperiencesInThisLevel);

				int characterExperience = GameData.Get().PlayerDataHandler.Experience - _FrozenExperiences;
				// On the last level current experiences are shown even when they exceed maxExperiencesInThisLevel.
				if (!GameData.Get().PlayerDataHandler.IsLastLevel(characterLevel))
				{
					characterExperience = Mathf.Min(characterExperience, maxExperiencesInThisLevel);
				}

				_ExperienceIndicatorUI.Value = characterExperience;
				_ExperienceIndicatorUI.MinValue = minExperiencesInThisLevel;
				_ExperienceIndicatorUI.MaxValue = maxExperiencesInThisLevel;
			}
		}
		
		private void OnExperienceAnimationFinished(StatusBarIntegerValueIndicatorUI valueIndicator)
		{
			// Acts only once the bar sits at its maximum. If the stored level is ahead of the
			// shown one, it raises the shown level by one, zeroes the bar and recomputes the
			// range, so the next fill animates within the new level; otherwise the shown level is
			// set straight to the stored level.
			if (_ExperienceIndicatorUI.Value == _ExperienceIndicatorUI.MaxValue)
			{
				int level = GameData.Get().PlayerDataHandler.Level;
				if (level > _LevelIndicatorUI.Value)
				{
					if (_ExperienceIndicatorUI.Value >= _ExperienceIndicatorUI.MaxValue)
					{
						_LevelIndicatorUI.Value += 1;
						_ExperienceIndicatorUI.Value = 0;
						UpdateExperiencesUI();
					}
				}
				else
				{
					_LevelIndicatorUI.Value = level;
				}
			}
		}
	}
}
