/*
 * Runs the client side of multiplayer matches as a singleton state machine held in _Status.
 * StartGame accepts only Idle and EndGame accepts only Playing, so a match runs StartGame then
 * EndGame, with FindOpponents supplying the opponent. Each of these checks the status, sends a
 * CloudGameMessage and moves the status on when the server answers, or rejects the call at once
 * with an error code. When GameSaveController reports an offline save, no messages are sent:
 * opponents are built from debug save files in Resources, and the status moves straight between
 * Idle and Playing. The class also clears defense history on the server and defines the shapes of
 * battle results and defense entries.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	public class CloudMultiplayer
	{
		private const string TAG = "CloudMultiplayer: ";
		/// <summary>
		/// Created lazily by Get; the public constructor still allows other instances, each with
		/// its own status.
		/// </summary>
		private static CloudMultiplayer _Instance;

		public delegate void FindOpponentsResponseDelegate(DalviVex.GCRetCode code, List<CloudMatchmakingPlayer> players);
		/// <summary>
		/// Replaced on every FindOpponents call and invoked later by ProcessMatchmakingResponse
		/// when the server answers.
		/// </summary>
		private FindOpponentsResponseDelegate FindOpponentsResponse;

		public enum Status
		{
			Idle,
			Matchmaking,
			StartGame,
			Playing,
			FinishGame,
			Finished
		}

		/// <summary>
		/// Starts at Idle, the default enum value. Online the moves are Idle to Matchmaking to
		/// Idle, Idle to StartGame to Playing or back to Idle, and Playing to FinishGame to Idle.
		/// </summary>
		private Status _Status;

		public enum Result
		{
			Win,
			Loss,
			/// <summary>
			/// Lost is an alias with the same value as Loss, so both send finish=false from
			/// EndGame.
			/// </summary>
			Lost = Loss
		}

		public CloudMultiplayer()
		{}

		public static CloudMultiplayer Get()
		{
			if (_Instance == null)
			{
				_Instance = new CloudMultiplayer();
			}

			return _Instance;
		}

		//****************** MATCHMAKING BEGIN **************************

		public void FindOpponents(FindOpponentsResponseDelegate callback)
		{
			// A null callback becomes a no-op, so later calls need no null checks. Because it is
			// stored before the status check, a call rejected during matchmaking still replaces
			// the callback that the pending response will reach.
			this.FindOpponentsResponse = callback != null ? callback : (DalviVex.GCRetCode code, List<CloudMatchmakingPlayer> players) => {};

			if (_Status != Status.Idle)
			{
				this.FindOpponentsResponse(DalviVex.GCRetCode.AsyncRequestInProgress, null);
				return;
			}

			// Offline the answer is synchronous and _Status stays Idle.
			if (GameSaveController.Get().UseOfflineSave)
			{
				var debugOpponents = this.FindDebugMatchmakingOpponents();
				if (debugOpponents != null && debugOpponents.Count > 0)
				{
					this.FindOpponentsResponse(DalviVex.GCRetCode.Ok, debugOpponents);
				}
				else
				{
					this.FindOpponentsResponse((DalviVex.GCRetCode)(-100), null);
				}
			}
			else
			{
				var msg = new CloudGameMessage(CloudGameMessage.Type.StartMatchmaking, this.ProcessMatchmakingResponse);
				msg.Send();
				// ProcessMatchmakingResponse sets the status back to Idle whatever the result.
				_Status = Status.Matchmaking;
			}
		}
			

		public void StartGame(CloudMatchmakingPlayer opponent, Action<DalviVex.GCRetCode> OnStarted)
		{
			OnStarted = OnStarted != null ? OnStarted : (DalviVex.GCRetCode code) => {};
			if (_Status != Status.Idle)
			{
				OnStarted((DalviVex.GCRetCode)(-100));
				return;
			}

			if (opponent == null)
			{
				OnStarted((DalviVex.GCRetCode)(-100));
				return;
			}


			// Offline there is no server handshake, so the match starts at once.
			if (GameSaveController.Get().UseOfflineSave)
			{
				_Status = Status.Playing;
				OnStarted(DalviVex.GCRetCode.Ok);
			}
			else
			{	
				_Status = Status.StartGame;
				// The opponent is identified to the server by UserID under the "start" key; only
				// the response code decides between Playing and Idle.
				var startGameData = new JObject(new JProperty("start", opponent.UserID));
				var msg = new CloudGameMessage(CloudGameMessage.Type.MatchData, startGameData,
					(type, code, data) =>
					{
						_Status = code == DalviVex.GCRetCode.Ok ? Status.Playing : Status.Idle;
						OnStarted(code);
					});
				
				msg.Send();
			}
		}

		public void EndGame(Result result, object resultData, Action<DalviVex.GCRetCode, object> OnFinished)
		{
			OnFinished = OnFinished != null ? OnFinished : (DalviVex.GCRetCode code, object data) => {};
			if (_Status != Status.Playing)
			{
				OnFinished((DalviVex.GCRetCode)(-100), null);
				return;
			}

			if (GameSaveController.Get().UseOfflineSave)
			{
				_Status = Status.Idle;
				OnFinished(DalviVex.GCRetCode.Ok, null);
			}
			else
			{
				_Status = Status.FinishGame;
				// finish is true only for Win; the caller's resultData is put into the payload
				// under "data".
				var finishGameData = new JObject(
					new JProperty("finish", result == Result.Win ? true : false),
					new JProperty("data", resultData)
				);

				var msg = new CloudGameMessage(CloudGameMessage.Type.MatchData, finishGameData, 
					(type, code, data) =>
					{
						// The status returns to Idle whatever the code, so a failed finish does
						// not block the next match.
						_Status =  Status.Idle;
						JObject dataJson = null;
						// The reply goes on as a JObject. A failed call, a non-string reply or
						// text that does not parse all give null, which
						// BattleResult.CreateFromJSON turns into null.
						if (code == DalviVex.GCRetCode.Ok && data is string)
						{
							try
							{
								dataJson = JObject.Parse((string)data);
							}
							catch (System.Exception)
							{
								dataJson = null;
							}
						}

						OnFinished(code, dataJson);
					});

				msg.Send();
			}
		}

		#region Battle Status

		public class BattleResult
		{
			public int stars;
			public int coins;
			public int scrap;
			public int limit2;
			public int limit3;
			public int max;
			public int vpoints;

			[JsonConstructor]
			private BattleResult () {}

			/// <summary>
			/// JSON keys must match the lowercase public fields. The private constructor marked
			/// JsonConstructor lets Newtonsoft build instances while other code cannot.
			/// </summary>
			public static BattleResult CreateFromJSON(JObject jsonData)
			{
				if (jsonData == null)
				{
					return null;
				}

				return jsonData.ToObject<BattleResult>();
			}

		}

		private class MatchInfo
		{
			public string AttackerUID = string.Empty;
			public string DefenderUID = string.Empty;
			public string StartTime = string.Empty;
			public string Status = string.Empty;
		}

		#endregion

		#region Battle Defense history
		/// <summary>
		/// Short wire field names are kept for JSON and exposed through readable properties.
		/// </summary>
		public class BattleDefenseInfo
		{
			public int id;
			public int a; 
			public string name = string.Empty;

			public bool v; // is victory
			public int vp; // victory points
			public int lc; // lost coins
			public int ls; // lost scrap
			public long time;

			public int attacker {get{return a;}}
			/// <summary>
			/// Falls back to the numeric id; for example id 42 with an empty name gives "ID:42".
			/// </summary>
			public string attackerName {get {return string.IsNullOrEmpty(name) ? "ID:" + id : name;}}
			public bool victory {get {return v;}}
			public int victoryPoints {get {return vp;}}
			public int lostCoins {get {return lc;}}
			public int lostScrap {get {return ls;}}

		}

		public void ClearAllDefenseHistory ()
		{
			int key = (int)CloudGameMessage.Type.ClearMatchHistory;

			// The literal "all" is sent in place of an id array to clear every entry.
			string data = "all";

			// Failures are only logged, and the caller gets no result.
			CloudGameMessage.GameMessageResponseDelegate  response = 
				(CloudGameMessage.Type type, DalviVex.GCRetCode code, object responseData) => 
				{
					if(code != DalviVex.GCRetCode.Ok)
						Debug.Log ("Can't clear defense history");
				};

			CloudGameMessage msg = new CloudGameMessage(
				(CloudGameMessage.Type)key, data, response);
			msg.Send();
		}

		public void ClearDefenseHistory (int[] idList)
		{
			// A null or empty list is dropped here without sending any request.
			if (idList == null || idList.Length == 0)
			{
				Debug.Log ("ClearDefenseHistory : empty list" );
				return;
			}

			int key = (int)CloudGameMessage.Type.ClearMatchHistory;
			// The ids go out as a JSON array, for example [3,7].
			JArray data = new JArray(idList);

			CloudGameMessage.GameMessageResponseDelegate  response = 
				(CloudGameMessage.Type type, DalviVex.GCRetCode code, object responseData) => 
				{
					if(code != DalviVex.GCRetCode.Ok)
						Debug.Log ("Can't clear defense history");
				};

			CloudGameMessage msg = new CloudGameMessage(
				(CloudGameMessage.Type)key, data, response);
			msg.Send();

		}
	
		#endregion
		
		//****************** MATCHMAKING END **************************
		private List<CloudMatchmakingPlayer> FindDebugMatchmakingOpponents()
		{
			var opponents = new List<CloudMatchmakingPlayer>();
			
			var debugSaveAssets = Resources.LoadAll<TextAsset>("DebugOpponents");
			
			// Returns null rather than an empty list; FindOpponents treats both as an error.
			if (debugSaveAssets.Length < 1)
			{
				Debug.LogWarning("CloudMultiplayer: No debug opponents found, check Resources/DebugOpponents folder.");
				return null;
			}
			
			TextAsset lastOpponent = null;
			
			// Five random draws, where a draw equal to the previous one is skipped. The list
			// therefore holds one to five opponents and may repeat a file non-consecutively.
			for (var i = 0; i < 5; ++i)
			{
				var opponentAsset = debugSaveAssets[UnityEngine.Random.Range(0, debugSaveAssets.Length)];
				
				if (opponentAsset == lastOpponent)
				{
					continue;
				}
				
				lastOpponent = opponentAsset;
				
				var saveData = new GameSaveJSONSerializer();
				saveData.FromJson(opponentAsset.text);
				
				// Every debug opponent gets the same uid and commander level; only the values read
				// from the save file differ.
				var uid = 10002;
				var onlineName = saveData.GetString("PlayerOnlineName", "COMMANDER");
				var softCurrency = saveData.GetInt("PlayerData/SoftCurrency", 0);
				var resources = saveData.GetInt("PlayerData/Resources", 0);
				var lastReceivedRewardLevel = saveData.GetInt("PlayerData/LastReceivedRewardsLevel", 0);
				var workshopLevel = saveData.GetInt(GameData.Get().WorkshopBuildingDataHandler.BuildingLevelSaveKey, 0);
				var commanderLevel = 20;
				var gridDataKey = saveData.GetString("DEFENSE_GRID_EMPLACEMENTS", string.Empty);
				
				var opponent = CloudMatchmakingPlayer.Create(uid, onlineName, lastReceivedRewardLevel, softCurrency, resources, workshopLevel, commanderLevel, 30, gridDataKey, new Dictionary<string, int>());
				opponents.Add(opponent);
			}
			return opponents;
		}
		
		
		private void ProcessMatchmakingResponse(CloudGameMessage.Type type, DalviVex.GCRetCode code, object data)
		{	
			// Reset first so the callback can start a new search or a game.
			_Status = Status.Idle;

			if (code != DalviVex.GCRetCode.Ok)
			{
				this.FindOpponentsResponse(code, null);
			}
			else
			{
				var opponents = new List<CloudMatchmakingPlayer> ();
				
				// The payload may be JSON text or an already parsed array. Anything that is not an
				// array leaves the list empty, yet the result is still Ok.
				var matchmakingData = data is string ? JToken.Parse((string)data) as JArray : data as JArray;
				if (matchmakingData != null)
				{
					for (var i = 0; i < matchmakingData.Count; ++i)
					{
						var playerData = matchmakingData[i] as JObject;
						var player = CloudMatchmakingPlayer.CreateFromJSON(playerData);
						
						// Entries for which CreateFromJSON returns null are skipped.
						if (player != null)
						{
							opponents.Add(player);
						}
					}
				}
				
				this.FindOpponentsResponse(DalviVex.GCRetCode.Ok,opponents);
			}
		}
	}
}
