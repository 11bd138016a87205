/*
 * Saves and restores the player's defenses on a grid as text. Each turret, power generator or trap
 * on the active grid becomes its data handler ID plus its cell X and Y, and the text is stored
 * under one save key. Loading parses that text, clears the grid and spawns each entry through the
 * matching manager. Levels come from player data or a supplied dictionary, because the text holds
 * none. On Start, when a military base controller exists, the rightmost safe zone columns are
 * disabled, and spawning rejects those columns too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Our
{
	[RequireComponent(typeof(Grid))]
	public class DefenseGrid : MonoBehaviour
	{
		/// <summary>
		/// _Level is filled in only at load time; the text form does not carry it.
		/// </summary>
		public class DefenseGridEmplacement
		{
			public int _GridPosX;
			public int _GridPosY;
			public string _PlacementDataHandlerID;
			public int _Level;
		}

		public const string _DefenseGridEmplacementsSaveKey = "DEFENSE_GRID_EMPLACEMENTS";

		private const string TAG = "DefenseGrid: ";

		protected Grid _CachedGrid;

		private void Awake()
		{
			_CachedGrid = GetComponent<Grid>();
		}

		private void Start()
		{
			if (MilitaryBaseController.Get() != null)
			{
				LockoutSafeZoneCells();
			}
		}

		private void Update()
		{
		}

		private void OnDestroy()
		{
		}

		protected void LockoutSafeZoneCells()
		{
			int safeZoneCellsCount = GameData.Get().PlayerDataHandler.DefenseEditorSafeZoneCellsCount;
			// Covers the last safeZoneCellsCount columns over every row: a grid 10 wide with a
			// count of 3 passes x from 9 to 7 and y from 0 to GridSizeY - 1.
			_CachedGrid.DisableCells(this, _CachedGrid.GridSizeX - 1, 0, _CachedGrid.GridSizeX - safeZoneCellsCount, _CachedGrid.GridSizeY - 1);
		}

		public static void ClearGridEmplacements()
		{
			DefenseGrid defenseGrid = CombatSceneController.Get().ActiveGrid.GetComponent<DefenseGrid>();
			if (defenseGrid == null)
			{
				Debug.LogError("DefenseGrid: DefenseGrid not found!");
				return;
			}

			defenseGrid.ClearGridEmplacementsInternal();
		}

		public static string SerializeCurrentDefensesToString()
		{
			DefenseGrid defenseGrid = Grid.GetActiveGrid().GetComponent<DefenseGrid>();
			if (defenseGrid == null)
			{
				Debug.LogError("DefenseGrid: DefenseGrid not found!");
				return string.Empty;
			}

			return defenseGrid.SerializeDefensesToString();
		}

		protected string SerializeDefensesToString()
		{
			// Each emplacement adds an "ID X Y " chunk; an empty grid gives an empty string.
			string defensesDescription = string.Empty;
			List<DefenseGridEmplacement> allEmplacements = GetEmplacementsCurrentlyOnGrid();

			foreach (DefenseGridEmplacement dge in allEmplacements)
			{
				defensesDescription += SerializeGridEmplacementToString(dge);
			}

			return defensesDescription;
		}

		public static bool SavePlayerDefenses(out string saveString)
		{
			// The cloud upload's result is ignored, so true is returned whenever this point is
			// reached.
			saveString = Grid.GetActiveGrid().GetComponent<DefenseGrid>().SerializeDefensesToString();
			GameSaveController.Get().SetString(_DefenseGridEmplacementsSaveKey, saveString);
			GameSaveController.Get().SerializeToCloudStorage(result => { });
			return true;
		}

		public static bool LoadPlayerDefenses(out string loadString)
		{
			// A missing key reads as an empty string, which parses to no emplacements, so loading
			// then just clears the grid and returns true.
			loadString = GameSaveController.Get().GetString(_DefenseGridEmplacementsSaveKey, string.Empty);
			return LoadDefenses(loadString);
		}

		public static bool LoadPlayerDefenses()
		{
			string unused;
			return LoadPlayerDefenses(out unused);
		}

		public static bool LoadDefenses(string defensesSaveString, Dictionary<string, int> emplacementLevels = null)
		{
			DefenseGrid defenseGrid = CombatSceneController.Get().ActiveGrid.GetComponent<DefenseGrid>();
			if (defenseGrid == null)
			{
				Debug.LogError("DefenseGrid: DefenseGrid not found!");
				return false;
			}

			//Load defenses
			List<DefenseGridEmplacement> emplacements = DeserializeGridEmplacementsFromString(defensesSaveString);
			// Clearing comes after parsing, so a malformed string that throws while parsing leaves
			// the existing defenses in place, while an empty result still clears the grid.
			defenseGrid.ClearGridEmplacementsInternal();

			foreach (DefenseGridEmplacement emplacement in emplacements)
			{
				EmplacementDataHandlerBase dataHandler = GameData.Get().GetDataHandler<EmplacementDataHandlerBase>(emplacement._PlacementDataHandlerID);
				int level = 1;
				if (emplacementLevels == null)
				{
					level = dataHandler.PlayersEmplacementProperties._Level;
				}
				else
				{
					// With a dictionary, the level comes from the entry under the handler's
					// current level save key; on a miss TryGetValue writes 0 to level, so the
					// initial 1 is not what gets used.
					emplacementLevels.TryGetValue(dataHandler.GetCurrentLevelSaveKey(), out level);
				}

				emplacement._Level = level;
				defenseGrid.SpawnGridEmplacement(emplacement);
			}

			return true;
		}

		public static List<DefenseGridEmplacement> DeserializeGridEmplacementsFromString(string defensesDescription)
		{
			List<DefenseGridEmplacement> emplacements = new List<DefenseGridEmplacement>();
			// Splits "A 2 3 B 0 1 " into A, 2, 3, B, 0, 1 and a trailing empty word; fewer than
			// three words, as from an empty string, yields an empty list.
			string[] words = defensesDescription.Split(' ');
			if (words.Length < 3)
			{
				Debug.Log("DefenseGrid: Can't load defenses.");
				return emplacements;
			}

			int i = 0;
			while (i < words.Length)
			{
				// The empty word after the final space ends the loop; otherwise each pass takes
				// three words, so a stray word count runs past the array and throws, as a
				// non-numeric coordinate does in Convert.ToInt32.
				if (words[i] == string.Empty) return emplacements;
				DefenseGridEmplacement emplacement = new DefenseGridEmplacement();
				emplacement._PlacementDataHandlerID = words[i];
				i++;
				emplacement._GridPosX = Convert.ToInt32(words[i]);
				i++;
				emplacement._GridPosY = Convert.ToInt32(words[i]);
				i++;

				emplacements.Add(emplacement);
			}

			return emplacements;
		}

		protected static string SerializeGridEmplacementToString(DefenseGridEmplacement emplacement)
		{
			// IDs must not contain spaces, since the parser splits on them.
			string emplacementString = emplacement._PlacementDataHandlerID
									+ " "
									+ emplacement._GridPosX + " "
									+ emplacement._GridPosY + " ";
			return emplacementString;
		}

		protected virtual void ClearGridEmplacementsInternal()
		{
			List<GameObject> occupiers = _CachedGrid.GetAllOccupiers();
			foreach (GameObject occupier in occupiers)
			{
				DestroyValidGridOccupier(occupier);
			}
		}

		private bool DestroyValidGridOccupier(GameObject occupier)
		{
			TurretBase turret = occupier.GetComponent<TurretBase>();
			if (turret != null)
			{
				turret.DestroyTurretOnly();//Destroys only turret, keeps base, so that cell can be used again.
			}
			else
			{
				Destroy(occupier);
			}

			return true;
		}

		private GameObject SpawnGridEmplacement(DefenseGridEmplacement dge)
		{
			// The same ID is looked up as each of the three handler types; the first match in the
			// order turret, power generator, trap decides what is spawned, and no match returns
			// null.
			TurretDataHandlerBase turretData = GameData.Get().GetDataHandler<TurretDataHandlerBase>(dge._PlacementDataHandlerID);
			PowerGeneratorDataHandlerBase powerGenData = GameData.Get().GetDataHandler<PowerGeneratorDataHandlerBase>(dge._PlacementDataHandlerID);
			TrapDataHandlerBase trapData = GameData.Get().GetDataHandler<TrapDataHandlerBase>(dge._PlacementDataHandlerID);

			// Only upper bounds are checked: with a width of 10 and a safe zone of 3, x of 7 or
			// more is rejected while x of 6 is allowed, matching the columns covered in
			// LockoutSafeZoneCells.
			if (dge._GridPosX >= (_CachedGrid.GridSizeX - GameData.Get().PlayerDataHandler.DefenseEditorSafeZoneCellsCount) ||
					dge._GridPosY >= _CachedGrid.GridSizeY)
			{
				Debug.LogWarning("DefenseGrid: Can't spawn emplacement, Out Of Bounds.");
				return null;
			}

			GridCell closestCell = _CachedGrid.Cells[dge._GridPosX, dge._GridPosY];
			Vector3 closestCellWorldPos = closestCell.GetWorldPos();

			if (turretData != null)
			{
				return TurretManager.SpawnTurret(turretData, closestCellWorldPos, Quaternion.identity, dge._Level).gameObject;
			}
			else if (powerGenData != null)
			{
				return PowerGeneratorManager.SpawnPowerGenerator(powerGenData, closestCellWorldPos, Quaternion.identity, dge._Level).gameObject;
			}
			else if (trapData != null)
			{
				return TrapManager.SpawnTrap(trapData, closestCellWorldPos, Quaternion.identity, dge._Level).gameObject;
			}

			return null;
		}

		private List<DefenseGridEmplacement> GetEmplacementsCurrentlyOnGrid()
		{
			//Get current defenses
			List<DefenseGridEmplacement> emplacements = new List<DefenseGridEmplacement>();

			CombatSceneController combatController = CombatSceneController.Get();
			if (combatController == null || combatController.ActiveGrid == null)
			{
				Debug.LogError("DefenseGrid: CombatSceneController is required for defense grid to work properly!");
			}

			List<GameObject> gridOccupiers = combatController.ActiveGrid.GetAllOccupiers();

			foreach (GameObject emplacement in gridOccupiers)
			{
				// Occupiers without a turret, power generator or trap component give no ID and are
				// left out of the save.
				string dataHandlerID = GetDataHandlerIDFromEmplacement(emplacement);
				if (StringExtensions.IsEmptyOrNull(dataHandlerID))
				{
					continue;
				}

				GridCell cell = combatController.ActiveGrid.GetClosestCell(emplacement.transform.position);
				DefenseGridEmplacement de = new DefenseGridEmplacement();

				de._GridPosX = cell.CellIndexX;
				de._GridPosY = cell.CellIndexY;
				de._PlacementDataHandlerID = dataHandlerID;

				emplacements.Add(de);
			}

			return emplacements;
		}

		private string GetDataHandlerIDFromEmplacement(GameObject emplacement)
		{
			TurretBase turret = emplacement.GetComponent<TurretBase>();
			if (turret != null)
			{
				return turret.CachedDataHandler.GameDataTypeID;
			}

			PowerGeneratorBase pgen = emplacement.GetComponent<PowerGeneratorBase>();
			if (pgen != null)
			{
				return pgen.CachedDataHandler.GameDataTypeID;
			}

			TrapBase trap = emplacement.GetComponent<TrapBase>();
			if (trap != null)
			{
				return trap.CachedDataHandler.GameDataTypeID;
			}

			return null;
		}
	}
}
