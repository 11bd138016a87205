/*
 * Groups the registered skills by _MinLevelToUnlock into ordered level pairs, links each pair and
 * gives it save keys, and stores the elite status. Initialize loads the elite status and then
 * calls RebuildSkillTree. That clears both lists and has the game data call RegisterSkillList from
 * OnRegisterSkillLists before grouping, so skills must be registered inside that callback. Skills
 * report back through OnSkillStartedActivating and OnSkillActivated, which forward to the game
 * data and listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The skills of a soldier or cover, in pairs by the level that unlocks them, and the elite status.
	/// </summary>
	public class SkillTree
	{
		private const string TAG = "SkillTree: ";
		private const string _EliteStatusSaveKey = "{0}/EliteStatus";

		public class LevelData
		{
			public int Level;
			public SkillDataHandlerBase _SkillA;
			public SkillDataHandlerBase _SkillB;
		}

		public SkillDataHandlerBase.OnSkillActivtedDelegate _OnSkillActivated;
		public SkillDataHandlerBase.OnSkillStartedActivatingDelegate _OnSkillStartedActivating;
		public System.Action _OnEliteStatusUnlocked;

		private List<SkillDataHandlerBase> _RegisteredSkills = new List<SkillDataHandlerBase>();
		private List<LevelData> _LevelSkillList = new List<LevelData>();
		private IGameDataWithSkillTree _GameData;
		private string _SaveKeyPrefix;

		public List<LevelData> LevelSkillList { get { return _LevelSkillList; } }

		public bool EliteStatusUnlocked { get; private set; }

		public void Initialize(string saveKeyPrefix, IGameDataWithSkillTree gameData)
		{
			_SaveKeyPrefix = saveKeyPrefix;
			EliteStatusUnlocked = GameSaveController.Get().GetInt(_EliteStatusSaveKey.Format_(_SaveKeyPrefix), 0) == 1;
			RebuildSkillTree(gameData);
		}

		public void RegisterSkillList<T>(List<T> skills) where T : SkillDataHandlerBase
		{
			// Null entries are dropped, and registrations add up until the next rebuild clears
			// them.
			_RegisteredSkills.AddRange(skills.Where(s => s != null).Cast<SkillDataHandlerBase>());
		}

		public void RebuildSkillTree(IGameDataWithSkillTree gameData)
		{
			_GameData = gameData;
			_RegisteredSkills.Clear();
			_LevelSkillList.Clear();
			gameData.OnRegisterSkillLists();

			// Groups come out ascending by level, and registration order within a level decides A
			// and B. Example: levels 5, 1, 5 give [1: A only] and [5: A, B]. A third skill on one
			// level is ignored.
			foreach (IGrouping<int, SkillDataHandlerBase> levelSkills in _RegisteredSkills.GroupBy(s => s._MinLevelToUnlock).OrderBy(g => g.Key))
			{
				LevelData levelData = new LevelData();
				levelData.Level = levelSkills.Key;
				levelData._SkillA = levelSkills.First();
				levelData._SkillB = levelSkills.Skip(1).FirstOrDefault();
				_LevelSkillList.Add(levelData);

				// Keys take the form prefix/level/A or /B, so the saved state follows a skill's
				// level and its position in the pair; changing the registration order swaps the
				// saved states.
				string levelKey = _SaveKeyPrefix + "/" + levelData.Level;
				levelData._SkillA.Initialize(gameData, levelData._SkillB, levelKey + "/A");
				if (levelData._SkillB != null)
				{
					levelData._SkillB.Initialize(gameData, levelData._SkillA, levelKey + "/B");
				}
			}
		}

		public int GetMinUnlockLevel()
		{
			// int.MaxValue for an empty tree makes CanUnlockEliteStatus fail.
			return (_LevelSkillList.Count > 0) ? _LevelSkillList[0].Level : int.MaxValue;
		}

		public int CalculateSkillPairCountForLevel(int level)
		{
			// Example: with pairs on levels 1, 3 and 5, level 4 gives 2.
			return _LevelSkillList.Count(l => l.Level <= level);
		}

		/// <summary>Combines the modifiers of the active skills into the given modifiers; with a skill given, that skill counts as active instead of its paired one.</summary>
		public object CombineSkillPropertyModifiers(object propertiesModifiers, SkillDataHandlerBase skillToActivate = null)
		{
			foreach (LevelData levelData in _LevelSkillList)
			{
				foreach (SkillDataHandlerBase skill in new[] { levelData._SkillA, levelData._SkillB })
				{
					if (skill == null || skill.IsLocked()) { continue; }

					// For the previewed skill and its pair, the given skill counts as active and
					// its pair does not, whatever is saved; all other pairs use their saved state.
					// A locked skill is skipped even when previewed.
					bool active = (skillToActivate != null && (skill == skillToActivate || skill.PairedSkill == skillToActivate))
						? skill == skillToActivate
						: skill.IsActivated;
					if (active)
					{
						skill.CombinePropertyModifiers(propertiesModifiers);
					}
				}
			}
			return propertiesModifiers;
		}

		public SoldierDataHandlerBase.SpecialAbilityDataBase GetModifiedSpecialAbilityData(SoldierDataHandlerBase.SpecialAbilityDataBase specialAbilityData)
		{
			SoldierDataHandlerBase.SpecialAbilityDataBase modifiedData = specialAbilityData.Copy();
			SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers modifiers = new SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers();
			// No skill is previewed here, so only the skills actually activated contribute.
			CombineSkillPropertyModifiers(modifiers);
			modifiers.ModifySpecialAbilityProperties(modifiedData);
			return modifiedData;
		}

		public bool CanUnlockEliteStatus()
		{
			// The data's level must reach the lowest pair's level, e.g. level 3 for pairs on
			// levels 3 and 5.
			return !EliteStatusUnlocked && _GameData != null && _GameData.CurrentLevel >= GetMinUnlockLevel();
		}

		public void UnlockEliteStatus()
		{
			if (!CanUnlockEliteStatus())
			{
				Debug.LogWarning(TAG + "Elite status cannot be unlocked now.");
				return;
			}

			GamePurchaseManager.Get().PurchaseForHardCurrency(_GameData.EliteStatusPurchaseConfig, _GameData.EliteStatusPurchaseCostConfig, ExecuteUnlockEliteStatus);
		}

		private bool ExecuteUnlockEliteStatus()
		{
			// The status is saved as 1 under the prefixed key, the same key Initialize reads.
			EliteStatusUnlocked = true;
			GameSaveController.Get().SetInt(_EliteStatusSaveKey.Format_(_SaveKeyPrefix), 1);

			_GameData.OnUnlockedEliteStatus();
			if (_OnEliteStatusUnlocked != null) { _OnEliteStatusUnlocked(); }
			return true;
		}

		public void OnSkillStartedActivating(SkillDataHandlerBase skill)
		{
			if (_OnSkillStartedActivating != null) { _OnSkillStartedActivating(skill); }
		}

		public void OnSkillActivated(SkillDataHandlerBase skill)
		{
			// The game data hears about the activation before the tree's listeners do.
			_GameData.OnSkillActivated(skill);
			if (_OnSkillActivated != null) { _OnSkillActivated(skill); }
		}
	}
}
