/*
 * Adapts the generic building skill tree to soldiers. It takes its data from the
 * SoldierBuildingScreenBase on the same object and previews a skill's effect through the
 * SoldierPropertyChangeIndicatorUI next to it. While the screen is open it redraws whenever the
 * hospital or arsenal changes level. Clicking a locked skill raises a warning that states the
 * level needed.
 */
using UnityEngine;

using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(SoldierPropertyChangeIndicatorUI))]
	[RequireComponent(typeof(SoldierBuildingScreenBase))]
	public class SoldierBuildingScreenSkillTreeUI : BuildingScreenSkillTreeUI
	{
		private const string TAG = "SoldierBuildingScreenSkillTreeUI: ";

		#region Instance data
		private SoldierBuildingScreenBase _SoldierBuildingScreen;
		private SoldierPropertyChangeIndicatorUI _SoldierPropertyChangeIndicatorUI;
		#endregion Instance data

		protected override bool CanSelectSkillWhenOpened()
		{
			// A skill is selected on opening only when the base allows it and the soldier's skill
			// tree lock is either open or can be unlocked now.
			ContentLockDataHandler skillTreeLockDataHandler = _SoldierBuildingScreen.SoldierData.SoldierBuildingDataHandler.SkillTreeLockDataHandler;
			return base.CanSelectSkillWhenOpened()
				&& (skillTreeLockDataHandler.IsUnlocked || skillTreeLockDataHandler.CanBeUnlocked());
		}

		protected override IGameDataWithSkillTree GetGameDataWithSkillTree()
		{
			// The screen is fetched here on demand, so this works even if it is called before
			// Awake assigns the field.
			if(_SoldierBuildingScreen == null)
				_SoldierBuildingScreen = this.GetComponent<SoldierBuildingScreenBase>();
			return _SoldierBuildingScreen.SoldierData;
		}

		protected override void OnIndicateSkillDataChange(SkillDataHandlerBase skillDataBase)
		{
			// A null skill clears the preview. Otherwise the soldier's properties are computed as
			// if the skill were active; a skill that is not a SoldierSkillDataHandlerBase reaches
			// that calculation as null through the as cast.
			if(skillDataBase == null)
			{
				_SoldierPropertyChangeIndicatorUI.ClearPropertyChange();
			}
			else
			{
				_SoldierPropertyChangeIndicatorUI.ShowPropertyChange(
					_SoldierBuildingScreen.SoldierData,
					_SoldierBuildingScreen.SoldierData.CalculateSoldierPropertiesForSkill(skillDataBase as SoldierSkillDataHandlerBase));
			}
		}

		#region UnityEngine
		protected override void OnScreenOpening()
		{
			base.OnScreenOpening();

			// Required for GUI rebuilding
			GameData.Get().HospitalDataHandler._OnBuildingLevelChanged += OnHospitalBuildingLevelChanged;
			GameData.Get().ArsenalBuildingDataHandler._OnBuildingLevelChanged += OnArsenalBuildingLevelChanged;
		}

		protected override void OnScreenClosed()
		{
			base.OnScreenClosed();

			// Required for GUI rebuilding
			GameData.Get().HospitalDataHandler._OnBuildingLevelChanged -= OnHospitalBuildingLevelChanged;
			GameData.Get().ArsenalBuildingDataHandler._OnBuildingLevelChanged -= OnArsenalBuildingLevelChanged;
		}

		protected override void OnSkillButtonClicked(BuildingScreenSelectableUpgradeButtonBase skillButton)
		{
			base.OnSkillButtonClicked(skillButton);

			// The warning passes the skill's minimum unlock level as the argument of the localised
			// message.
			if(this.SelectedSkillButton.SkillData.IsLocked())
			{
				SimpleMessagePopup.Get().ShowWarning(Localisation.Get().GetString("LOCKED_SKILL_REQUIRED_BUILDING_LEVEL_WARNING",
					this.SelectedSkillButton.SkillData._MinLevelToUnlock));
			}
		}

		protected void Awake()
		{
			base.Awake();

			_SoldierBuildingScreen = this.GetComponent<SoldierBuildingScreenBase>();
			_SoldierPropertyChangeIndicatorUI = this.GetComponent<SoldierPropertyChangeIndicatorUI>();
		}
		#endregion UnityEngine

		private void OnHospitalBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			this.UpdateGUI();
		}

		private void OnArsenalBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{
			this.UpdateGUI();
		}
	}
}
