/*
 * Builds a matchmaking opponent with read-only properties, either from separate values or from a
 * JSON object. CreateFromJSON maps JSON keys through the private Data class onto the fields and
 * renames several of them: score becomes victory points, timeout becomes preview timeout, grid
 * becomes defense grid and levels becomes emplacement levels. Both factories set the gained coins
 * and scrap equal to the current amounts and set the gained victory points to 2. Because the
 * constructor is private, the two factories are the only way to create an instance.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Our
{
	public class CloudMatchmakingPlayer
	{
		/// <summary>
		/// ToObject binds JSON keys to these fields by name. Keys that are missing keep the initial
		/// values given here, so timeout stays 30 and levels stays null.
		/// </summary>
		private class Data
		{
			public int id = 0;
			public string name = string.Empty;
			public int level = 0;
			public int score = 0;
			public int coins = 0;
			public int scrap = 0;
			public int workshopBuildingLevel = 0;
			public int timeout = 30;
			public string grid = null;
			public Dictionary<string, int> levels;
		}

		private const string TAG = "CloudMatchmakingPlayer: ";
		/// <summary>
		/// Both factories assign every field, so the initial values given here never reach a
		/// created player.
		/// </summary>
		private int _UserID;
		private string _PlayerName = string.Empty;
		private int _PlayerLevel;
		private int _WorkshopBuildingLevel = 1;
		private int _Coins;
		private int _GainedCoins;
		private int _Scrap;
		private int _GainedScrap;
		private int _VictoryPoints;
		private int _GainedVictoryPoints = 2;
		private int _PreviewTimeOut = 30;
		private string _DefenseGrid = string.Empty;
		private Dictionary<string, int> _EmplacementLevels;
	
		private CloudMatchmakingPlayer()
		{
		}

		public int UserID { get { return _UserID; } }
		public string PlayerName { get { return _PlayerName; } }
		public int PlayerLevel { get { return _PlayerLevel; } }
		public int WorkshopBuildingLevel { get { return _WorkshopBuildingLevel; } }
		public int Coins { get { return _Coins; } }
		public int Scrap { get { return _Scrap; } }
		public int VictoryPoints { get { return _VictoryPoints; } }
		public string DefenseGrid { get { return _DefenseGrid; } }
		public int GainedCoins{ get { return _GainedCoins; } }
		public int GainedScrap{ get { return _GainedScrap; } }
		public int GainedVictoryPoints{ get { return _GainedVictoryPoints; } }
		public int PreviewTimeOut { get { return _PreviewTimeOut; } }
		public Dictionary<string, int> EmplacementLevels { get { return _EmplacementLevels; } }
		
		/// <summary>
		/// Values are stored as given, with no range or null checks, and the levels dictionary is
		/// stored directly without being copied. GainedCoins and GainedScrap take the values of
		/// coins and scrap.
		/// </summary>
		public static CloudMatchmakingPlayer Create(int userID, 
		                                            string playerName, 
		                                            int level, 
		                                            int coins, 
		                                            int scrap,
		                                            int workshopBuildingLevel, 
		                                            int victoryPoints, 
		                                            int previewTimeOut, 
		                                            string defenseGrid, 
		                                            Dictionary<string, int> levels)
		{
			var player = new CloudMatchmakingPlayer();
			player._UserID = userID;
			player._PlayerName = playerName;
			player._PlayerLevel = level;
			player._Coins = coins;
			player._Scrap = scrap;
			player._WorkshopBuildingLevel = workshopBuildingLevel;
			player._VictoryPoints = victoryPoints;
			player._PreviewTimeOut = previewTimeOut;
			player._DefenseGrid = defenseGrid;
			player._EmplacementLevels = levels;
			player._GainedCoins = player._Coins;
			player._GainedScrap = player._Scrap;
			player._GainedVictoryPoints = 2;
			return player;
		}
		
		/// <summary>
		/// Returns null when jsonData is null, when the conversion gives null, or when grid is
		/// missing or empty, so every player built here has a non-empty defense grid. An empty or
		/// missing name becomes "COMMANDER": an object with an id, a non-empty grid and no other
		/// keys gives PlayerName "COMMANDER", level 0 and PreviewTimeOut 30. Exceptions thrown by
		/// ToObject are not caught here and reach the caller.
		/// </summary>
		public static CloudMatchmakingPlayer CreateFromJSON(JObject jsonData)
		{
			if (jsonData != null)
			{
				var data = jsonData.ToObject<Data>();
				if (data != null && !string.IsNullOrEmpty(data.grid))
				{
					var player = new CloudMatchmakingPlayer();
					player._UserID = data.id;
					player._PlayerName = string.IsNullOrEmpty(data.name) ? "COMMANDER" : data.name;
					player._PlayerLevel = data.level;
					player._Coins = data.coins;
					player._Scrap = data.scrap;
					player._WorkshopBuildingLevel = data.workshopBuildingLevel;
					player._VictoryPoints = data.score;
					player._PreviewTimeOut = data.timeout;
					player._DefenseGrid = data.grid;
					player._EmplacementLevels = data.levels;
					player._GainedCoins = player._Coins;
					player._GainedScrap = player._Scrap;
					player._GainedVictoryPoints = 2;
					return player;
				}
			}
			return null;
		}
	}
}
