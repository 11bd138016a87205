/*
 * Sets up the 1x2 cover building: a per-level table whose row count is the maximum level, and save
 * keys built from the type ID of the 1x2 cover handler in GameData. It adds no per-level fields
 * and no setup of its own beyond the base class.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	[JsonObject(MemberSerialization.OptIn)]
	public class Cover1x2BuildingDataHandler : BuildingDataHandlerBase, ICoverBuildingDataHandler
	{
		private const string TAG = "Cover1x2BuildingDataHandler: ";
		
		[SerializeField][JsonProperty]
		public List< BuildingLevelData > _BuildingLevelData = new List< BuildingLevelData >();
		
		public override string GameDataTypeID { get { return "Cover1x2Building"; } }
		
		/// <summary>
		/// The setter passes the new count to SetSize on the level list, so the level count and the
		/// table size are the same value.
		/// </summary>
		public override int MaxBuildingLevel 
		{ 
			get { return _BuildingLevelData.Count; } 
			set { _BuildingLevelData.SetSize( value ); }
		}
	
		public string CoverGameDataTypeID { get { return CoverDataHandler.GameDataTypeID; } }
		/// <summary>
		/// Looked up from the GameData singleton on each access.
		/// </summary>
		public CoverDataHandlerBase CoverDataHandler { get { return GameData.Get().Cover1x2DataHandler; } }
		
		public override string BuildingName { get { return Localisation.Get().GetString( "COVER_1x2_BUILDING_NAME" ); } }
		
		/// <summary>
		/// Both save keys come from the cover type ID through CoverBuildingDataHandlerUtils.
		/// </summary>
		public override string BuildingLevelSaveKey
		{ get { return CoverBuildingDataHandlerUtils.GetCoverBuildingLevelSaveKey( CoverGameDataTypeID ); } }
		
		protected override string BuildingTimerSaveKey 
		{ get { return CoverBuildingDataHandlerUtils.GetCoverBuildingUpgradeTimerSaveKey( CoverGameDataTypeID ); } }
		
		public override void Initialize()
		{
		   base.Initialize();
		}

		public override BuildingLevelDataBase GetBuildingLevelDataBase( int level )
		{ return GetBuildingLevelData( level ); }
		
		/// <summary>
		/// 1-based level: level 1 reads index 0, and out-of-range levels throw.
		/// </summary>
		public BuildingLevelData GetBuildingLevelData( int level )
		{ return _BuildingLevelData[ level - 1 ]; }

		[Serializable]
		public class BuildingLevelData : BuildingLevelDataBase {}
	}
}
