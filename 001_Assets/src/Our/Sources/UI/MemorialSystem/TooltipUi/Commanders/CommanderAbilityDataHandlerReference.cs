/*
 * Holds a commander ability reference for serialization by storing only its game data ID. The
 * handler is looked up again whenever the cache is empty or its ID no longer matches the stored
 * one, so an edited ID takes effect on the next read.
 */
using System;
using UnityEngine;

namespace Our
{
	[Serializable]
	public class CommanderAbilityDataHandlerReference
	{
		private const string TAG = "CommanderAbilityDataHandlerReference: ";

		#region Editor Serialized Fields
		/// <summary>
		/// Without SerializeField this private cache is not serialized; only the ID below is saved.
		/// </summary>
		private CommanderAbilityDataHandler _CommanderAbilityDataHandler;
		[SerializeField]
		private string _CommanderAbilityGameDataID = String.Empty;
		#endregion

		#region Properties
		public CommanderAbilityDataHandler CommanderAbilityDataHandler
		{
			get
			{
				if (_CommanderAbilityDataHandler == null ||
					_CommanderAbilityDataHandler.CommanderAbilityGameDataID != _CommanderAbilityGameDataID)
				{
					_CommanderAbilityDataHandler
					  = GameData.Get().ArsenalBuildingDataHandler.GetCommanderAbilityHandler(_CommanderAbilityGameDataID);
				}
				return _CommanderAbilityDataHandler;
			}
			set
			{
				// The setter stores only the ID and clears the cache, so the getter resolves the
				// handler again; a null value clears the ID.
				_CommanderAbilityDataHandler = null;
				if (value == null)
				{
					_CommanderAbilityGameDataID = null;
				}
				else
				{
					_CommanderAbilityGameDataID = value.CommanderAbilityGameDataID;
				}
			}
		}

		#endregion
	}
}
