using UnityEngine;
using System.Collections;
using Quanolix.Utility;

namespace Our
{
	public abstract class Objective : MonoBehaviour
	{
		// use for optional objectives/rewards (enemy objective is 'failed' value is Team.Enemy, friendly objective 'failed' = Team.Friendly
		public Team _ForTeam;

		public Reward _Reward = new Reward();

		public bool _RequiredForMissionSuccess;

		// when an objective is completed and if a gameobject is assigned as instigator
		protected GameObject Instigator { get { return _Instigator; } set { _Instigator = value; } }

		public delegate void OnCompletedDelegate( Objective objective );
		public OnCompletedDelegate OnCompleted;

		// keep track of who instigated this objective, if it's failed or succeeded, these will be the ones awarded
		private GameObject _Instigator;

		private bool _Completed = false;

		[System.Serializable]
		public class Reward
		{
			public float _Health = 0.0f;
			public int	 _CommandPoints = 0;

			public void Award( 
				GameObject instigator,
				Team forTeam
			)
			{
				if( _Health > 0.0f )
				{	
					// With no instigator, every living soldier of the team is healed. Otherwise
					// only the instigator is healed, and only if it is a Soldier.
					if( instigator == null )
					{
						foreach( Soldier s in SoldierManager.Get().AllSoldiers )
						{
							if( s.IsAlive() && s.Team == forTeam )
							{
								s.AddHealth( _Health );
							}
						}
					}
					else
					{
						Soldier s = instigator.GetComponent<Soldier>();
						if( s != null )
						{
							s.AddHealth( _Health );
						}
					}
				}

				// Command points are granted regardless of the instigator, and zero or negative
				// values grant nothing.
				if( _CommandPoints > 0 )
				{
					CombatSceneController.Get().IncreaseCommandPoints( _CommandPoints );
				}
			}
		}

		public abstract bool Succeeded();
		public abstract bool Failed();

		protected abstract IEnumerator HandleCompleted();

		public bool Completed
		{
			get { return _Completed; }
		}

		protected virtual void UpdateInternal()
		{}

		private void Update()
		{
			// evaluate & notify only once
			if( _Completed == true )
				return;

			// The coroutine sets _Completed before its first yield, so completion starts only
			// once.
			UpdateInternal();

			if( Succeeded() || Failed() )
				StartCoroutine( "HandleCompletedInternal" );
		}

		private IEnumerator HandleCompletedInternal()
		{
			_Completed = true;

			// Started by name, so renaming HandleCompleted or HandleCompletedInternal breaks
			// completion.
			yield return StartCoroutine("HandleCompleted");

			// Re-checked after HandleCompleted. The reward goes only on success, while OnCompleted
			// fires for both outcomes.
			if( Succeeded() ) 
				_Reward.Award( Instigator, _ForTeam );

			if( OnCompleted != null )
				OnCompleted( this );

			yield return null;
		}
	}
}
