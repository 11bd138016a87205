/*
 * Resolves serialized string IDs to mission configuration objects at runtime. MissionSetReference
 * stores a set ID and looks the set up in the MissionDatabaseHandler's set list from GameData,
 * keeping the result until the stored ID changes. MissionReference wraps one of these plus a
 * mission ID and searches that set's configuration list. Setting either property stores only the
 * ID and clears the cached object, so the next get repeats the lookup.
 */
using UnityEngine;
using System;

namespace Our
{
	[Serializable]
	public class MissionReference
	{
		public MissionConfigurationSet MissionSet
		{
			get
			{
				return _MissionSet.MissionSet;
			}

            set
            {
                _MissionSet.MissionSet = value;
            }
		}

		public MissionConfiguration MissionData
		{
			get
			{
				// The cache is rebuilt when it is empty or when the ID has changed since it was
				// filled; a failed search leaves it null, so each later get searches again.
				if (_MissionData == null || _MissionData.MissionID != _MissionID)
				{
					if(MissionSet == null)
					{
						_MissionData = null;
					}
					else
					{
						_MissionData = MissionSet._MissionConfigurationList.Find
						(
							(MissionConfiguration d) =>
							{
								return d != null && d.MissionID == _MissionID;
							}
						);
					}
				}

				return _MissionData;
			}
			set
			{
				_MissionID = value != null ? value.MissionID : string.Empty;
				_MissionData = null;

                if(value != null)
                {
				    // Finds the set whose list holds this exact configuration; if none does,
				    // MissionSet becomes null and MissionData then returns null.
				    MissionSet = GameData.Get().MissionDatabaseHandler._MissionSets.Find
				    (
					    (MissionConfigurationSet d) =>
					    {
						    return d != null && d._MissionConfigurationList.Contains
						    (
							    value
						    );
					    }
				    );
                }
                else
                {
                    MissionSet = null;
                }
			}
		}

		MissionConfiguration _MissionData;

		[SerializeField]
		MissionSetReference _MissionSet = new MissionSetReference();

		[SerializeField]
		string _MissionID = string.Empty;

		const string TAG = "MissionReference: ";
	}

	[Serializable]
	public class MissionSetReference
	{
		public MissionConfigurationSet MissionSet
		{
			get
			{
				if(_MissionSet == null || _MissionSet._MissionSetID != _MissionSetID)
				{
					_MissionSet = GameData.Get().MissionDatabaseHandler._MissionSets.Find
					(
						(MissionConfigurationSet d) =>
						{
							return d != null && d._MissionSetID == _MissionSetID;
						}
					);
				}
				return _MissionSet;
			}

            set
            {
				_MissionSetID = value != null ? value._MissionSetID : string.Empty;
                _MissionSet = null;
            }
		}

		MissionConfigurationSet _MissionSet;

		[SerializeField]
		string _MissionSetID = string.Empty;

		const string TAG = "MissionSetReference: ";
	}
}
