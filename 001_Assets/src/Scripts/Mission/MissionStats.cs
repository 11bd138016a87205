/*
 * Serializable progress for one mission: the finished flag, the best fractions for the second and
 * third stars, the high score, and the SC and XP still unpaid for those two stars.
 */
using UnityEngine;

namespace Our
{
	[System.Serializable]
	public class MissionStats
	{
		private const string TAG = "MissionStats: ";

		public MissionStats()
		{
			Load();
		}

		public bool Completed
		{
			get
			{
				// Completion requires the mission to be finished and both star fractions to be at
				// least 1.
				return _Finished && _SecondStarFraction >= 1f && _ThirdStarFraction >= 1f;
			}
		}

		
		void Load ()
		{
		}

		public void Save ()
		{
		}

		public bool UpdateHighScore(int newScore)
		{
			// Only a strictly higher score replaces the record, and the return value tells the
			// caller whether anything changed.
			if(newScore > _HighScore)
			{
				_HighScore = newScore;
				return true;
			}

			return false;
		}

		/******************************************************/

		public bool _Finished = false;
		
		public float _SecondStarFraction;

		public float _ThirdStarFraction;

		public int _HighScore;

		public int _SecondXpLeftover;

		public int _SecondScLeftover;

		public int _ThirdXpLeftover;

		public int _ThirdScLeftover;
	}
}
