using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Quanolix.Utility;

namespace Our.UI
{
	/// <summary>
	/// Class, which defines a <see cref="BaseUnityUIScreen"/> GUI responsible for selecting
	/// <see cref="GattleUnitData"/> for battle.
	/// </summary>
	public class UnitSelectionScreen : ItemSelectionScreenBase
	{
		#region Constants

		///<summary>
		/// Tag used to identify class' logs.
		///</summary>
		private const string TAG = "UnitSelectionScreen: ";

		#endregion

		#region Fields

		/// <summary>
		/// Shown when Next is pressed and no soldier is among the selected items.
		/// </summary>
		[SerializeField]
		private LocalisedString _NoSoldiersWarningString = new LocalisedString("POPUP_QUESTION_03");

		private static UnitSelectionScreen _Instance;

		#endregion

		#region Methods

		/// <summary>
		/// Gets the currently showing scene instance.
		/// </summary>
		/// <remarks>
		/// Instance is setup in Awake. Calling from other methods before instance is ready, returns the null.
		/// </remarks>
		/// <returns>The instance.</returns>
		public static UnitSelectionScreen Get()
		{
			return _Instance;
		}

		/// <summary>
		/// Gets the unit prefabs of units selected for battle.
		/// </summary>
		/// <returns>The selected units prefabs.</returns>
		public List<GameObject> GetSelectedUnitsPrefabs()
		{
			List<GameObject> selectedUnitsPrefabs = new List<GameObject>();
			// The foreach casts each item to IPlayerSpawnableUnit. This holds because
			// GetSelectableItems yields only that type.
			foreach (IPlayerSpawnableUnit selectedItem in GetSelectedItems())
			{
				selectedUnitsPrefabs.Add(selectedItem.GetSpawnableUnitPrefab());
			}

			return selectedUnitsPrefabs;
		}

		/// <inheritdoc />
		protected override IEnumerable<object> GetSelectableItems()
		{
			GameData gameData = GameData.Get();
			// Items appear in the order AllDataHandlers enumerates, with no sorting here. Only
			// available spawnable units are listed, in play mode and edit mode alike.
			foreach (KeyValuePair<string, GameDataHandlerBase> gameDataHandler in gameData.AllDataHandlers)
			{
				IPlayerSpawnableUnit spawnableUnit = gameDataHandler.Value as IPlayerSpawnableUnit;
				if (spawnableUnit != null && spawnableUnit.IsSpawnableUnitAvailable)
				{
					yield return spawnableUnit;
				}
			}
		}

		/// <inheritdoc />
		protected override void OnNextButtonClicked()
		{
			// Closing the screen requires at least one soldier. Otherwise a warning is shown and
			// the screen stays open.
			if (CanProgressToGame())
			{
				CombatSceneController.Get().OnSelectionScreenClose();	
			}
			else
			{
				MessageBoxScreen.ShowMessage(_NoSoldiersWarningString, MessageBoxScreen.MessageIconType.Warning);
			}
		}

		/// <inheritdoc />
		protected override void OnCloseButtonClicked()
		{
			// When a multiplayer controller exists, closing ends the mission with false instead of
			// leaving it.
			if (MultiplayerCombatSceneController.Get() != null)
			{
				ObjectiveManager.Get().MissionEnded(false);	
			}
			else
			{
				MissionController.Get().LeaveMission();	
			}
		}

		/// <inheritdoc />
		protected override int GetCurrentItemSourceLevel()
		{
			return GameData.Get().HeadquartersBuildingDataHandler.BuildingLevel;
		}

		/// <inheritdoc />
		protected override int GetMaxItemSourceLevel()
		{
			return GameData.Get().HeadquartersBuildingDataHandler.MaxBuildingLevel;
		}

		/// <inheritdoc />
		protected override int GetItemCountForLevel(int level)
		{
			GameData gameData = GameData.Get();
			return gameData.HeadquartersBuildingDataHandler.GetBuildingLevelData(level)._MaxUnitTypesInBattle;
		}

		/// <inheritdoc />
		protected override string GetBuildingName()
		{
			GameData gameData = GameData.Get();
			return gameData.HeadquartersBuildingDataHandler.BuildingName;
		}

		/// <inheritdoc />
		protected override void Awake()
		{
			// Setup instance.
			if (_Instance == null)
			{
				// Only the first instance registers. A later one logs an error and skips
				// base.Awake, so its buttons are never hooked up.
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}
            
			// Setup components.
			base.Awake();
		}

		/// <summary>
		/// Determines whether player can progress to the game. Eg. has selected at least one soldier.
		/// </summary>
		/// <returns>
		/// <c>true</c> if player can progress; otherwise, <c>false</c>.
		/// </returns>
		private bool CanProgressToGame()
		{
			// At least one selected item must be a SoldierDataHandlerBase. Other spawnable unit
			// types alone do not allow progress.
			return GetSelectedItems().Contains(item => item as SoldierDataHandlerBase != null);
		}
		#endregion
	}
}
