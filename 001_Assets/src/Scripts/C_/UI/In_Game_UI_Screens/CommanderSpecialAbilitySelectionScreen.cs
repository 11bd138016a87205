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
	/// <see cref="CommanderAbilityDataHandler"/> for battle.
	/// </summary>
	public class CommanderSpecialAbilitySelectionScreen : ItemSelectionScreenBase
	{
		#region Constants

		///<summary>
		/// Tag used to identify class' logs.
		///</summary>
		private const string TAG = "CommanderSpecialAbilitySelectionScreen: ";

		#endregion
		
		#region Fields

		/// <summary>
		/// Single live instance, set in Awake and returned by Get.
		/// </summary>
		private static CommanderSpecialAbilitySelectionScreen _Instance;

		#endregion
		
		#region Properties

		/// <summary>
		/// Resolved through GameData.Get() on every access, so it always reflects the current game
		/// data.
		/// </summary>
		private ArsenalBuildingDataHandler ArsenalBuildingDataHandler { get { return GameData.Get().ArsenalBuildingDataHandler; } }

		#endregion

		#region Methods

		/// <summary>
		/// Gets the currently showing scene instance.
		/// </summary>
		/// <remarks>
		/// Instance is setup in Awake. Calling from other methods before instance is ready, returns the null.
		/// </remarks>
		/// <returns>The instance.</returns>
		public static CommanderSpecialAbilitySelectionScreen Get()
		{
			return _Instance;
		}

		/// <inheritdoc />
		protected override IEnumerable<object> GetSelectableItems()
		{
			for (int abilityIndex = 0; abilityIndex < ArsenalBuildingDataHandler.GetCommanderAbilityHandlerCount(); abilityIndex++)
			{
				CommanderAbilityDataHandler abilityDataHandler = ArsenalBuildingDataHandler.GetCommanderAbilityHandler(abilityIndex);
				// Outside play mode, such as a rebuild from the editor context menu, every ability
				// is listed so all indicators can be laid out. In play mode only available
				// abilities are listed.
				if (!Application.isPlaying || abilityDataHandler.IsAvailable)
				{
					yield return abilityDataHandler;
				}
			}
		}

		/// <summary>
		/// Gets the special ability prefabs of abilities selected for battle.
		/// </summary>
		/// <returns>The selected abilities prefabs.</returns>
		protected List<GameObject> GetSelectedCommanderAbilityPrefabs()
		{
			List<GameObject> selectedCommanderAbilityPrefabs = new List<GameObject>();
			foreach (CommanderAbilityDataHandler selectedItem in GetSelectedItems())
			{
				// The foreach casts each selected item to CommanderAbilityDataHandler. This holds
				// because GetSelectableItems yields only that type.
				selectedCommanderAbilityPrefabs.Add(selectedItem.CommanderSpecialAbilityPrefab.gameObject);
			}

			return selectedCommanderAbilityPrefabs;
		}

		/// <inheritdoc />
		protected override void OnNextButtonClicked()
		{
			// Ability buttons are reset with the chosen prefabs before the scene controller is
			// told the screen has closed.
			GameplayScreen.Get().ResetAbilityButtons(GetSelectedCommanderAbilityPrefabs());
			CombatSceneController.Get().OnCommanderSpecialAbilitySelectionScreenClose();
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
			return GameData.Get().ArsenalBuildingDataHandler.BuildingLevel;
		}

		/// <inheritdoc />
		protected override int GetMaxItemSourceLevel()
		{
			return GameData.Get().ArsenalBuildingDataHandler.MaxBuildingLevel;
		}

		/// <inheritdoc />
		protected override int GetItemCountForLevel(int level)
		{
			GameData gameData = GameData.Get();
			return gameData.ArsenalBuildingDataHandler.GetBuildingLevelData(level)._MaxAbilityTypesInBattle;
		}

		/// <inheritdoc />
		protected override string GetBuildingName()
		{
			GameData gameData = GameData.Get();
			return gameData.ArsenalBuildingDataHandler.BuildingName;
		}

		/// <inheritdoc />
		protected override void Awake()
		{
			// Setup instance.
			if (_Instance == null)
			{
				// Only the first instance registers. A later one logs an error and returns before
				// base.Awake, so its buttons and scroll listener are never hooked up.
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
		#endregion
	}
}
