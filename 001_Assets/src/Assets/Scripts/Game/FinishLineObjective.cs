/*
 * An objective that completes once any soldier of its team is past the finish line along the x
 * axis. It succeeds for the friendly team and fails for the enemy team.
 */
using Quanolix.Utility;
using UnityEngine;
using System.Collections;

namespace Our
{
	// cross the finish line to succeed
	public class FinishLineObjective : Objective
	{
		private const string TAG = "FinishLineObjective: ";

		bool _CrossedFinishLine = false;

		protected override void UpdateInternal()
		{
			foreach( Soldier s in SoldierManager.Get().AllSoldiers )
			{
				if( s.Team == _ForTeam )
				{
					if( IsBehindFinishLine(s.gameObject) )
					{
						// Latched: once set it never clears, even if the soldier moves back.
						_CrossedFinishLine = true;
					}
				}
			}
		}

		private bool IsBehindFinishLine( GameObject o )
		{
			Vector2 a = new Vector2( o.transform.position.x, o.transform.position.z );
			Vector2 b = new Vector2( transform.position.x, transform.position.z );
			Vector2 toSoldier = a - b;

			Vector3 preferredSide = Vector3.right;
			if( _ForTeam == Team.Enemy)
				preferredSide = Vector3.left;
						
			// The dot product measures how far the soldier is past the line toward the team's
			// side. Positions are projected onto the XZ plane, and the side vector becomes (±1,
			// 0). For example, a friendly soldier at x=12 with the line at x=10 gives dot 2 and
			// counts as past the line. A soldier exactly on the line gives 0 and does not count.
			float dot = Vector2.Dot( toSoldier, preferredSide );
			if( (dot > 0) )
			{
				return true;
			}

			return false;
		}
		
		public override bool Succeeded()
		{
			return (_CrossedFinishLine && _ForTeam == Team.Friendly );
		}

		public override bool Failed ()
		{
			return (_CrossedFinishLine && _ForTeam == Team.Enemy );
		}

		protected override IEnumerator HandleCompleted ()
		{
			yield return null;
		}
	}
}
