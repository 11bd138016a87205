using UnityEngine;
using System.Collections.Generic;

namespace Our
{
	public class AchievementMap : ScriptableObject
	{
		private const string TAG = "AchievementMap: ";

		[System.Serializable]
		public class AchievementData
		{
			public AchievementType _Type;
			// The achievement's id on the platform (Play Games / Game Center)
			public string _ID;
			// The counter value that unlocks it
			public int _Threshold;
			public int _HardCurrencyReward;
		}

		[SerializeField]
		protected List<AchievementData> _Achievements = new List<AchievementData>();

		public List<AchievementData> Achievements
		{ get { return _Achievements; } }

		public AchievementData GetAchievementData(string achievementID)
		{
			return _Achievements.Find(x => x._ID == achievementID);
		}
	}
}
