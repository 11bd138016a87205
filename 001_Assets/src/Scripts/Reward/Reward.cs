/*
 * Base reward holding score, XP and SC amounts that subclasses set; the getters are virtual, so
 * subclasses may override them.
 */
using UnityEngine;

namespace Our
{
	public class Reward
	{
		public Reward()
		{
		}

		public virtual int Score { get { return _Score; } }

		public virtual int XP { get { return _XP; } }

		public virtual int SC { get { return _SC; } }


		public void UpdateTotalScore()
		{
		}

		private const string TAG = "Reward: ";

		protected int _Score;
		protected int _XP;
		protected int _SC;
	}
}
