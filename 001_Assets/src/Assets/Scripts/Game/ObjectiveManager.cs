/*
 * Counts the objectives required for mission success per team and ends the mission on the first
 * decisive outcome. Each registered objective reports to OnCompleted. Required successes count
 * down, while a single required failure decides the mission at once. Update also ends the mission
 * as lost whenever the scene controller says it can no longer be won. MissionEnded acts only once,
 * then either schedules a return to base during defense evaluation or hands the result to the
 * ActionCentral on this object.
 */
using UnityEngine;
using System.Collections.Generic;
using Quanolix.Utility;

namespace Our
{
	public class ObjectiveManager : GameObjectManager<Objective,ObjectiveManager>
	{
		public List<Objective> AllObjectives { get { return ObjectList; } }
		
		int NumRequiredFriendlyObjectives;
		int NumRequiredEnemyObjectives;

		bool _MissionEnded = false;

		protected override void Awake()
		{
			base.Awake();

			GameObjectTag = "Objective";
		}
		
		private void Update()
		{
			if( CombatSceneController.Get().CanWinMission() == false )
			{
				MissionEnded(false);
			}
		}

		public override bool Register( Objective objective ) 
		{
			base.Register(objective);

			objective.OnCompleted += OnCompleted;
			
			if( objective._RequiredForMissionSuccess == true )
			{
				if( objective._ForTeam == Team.Enemy )
					NumRequiredEnemyObjectives += 1;
				else
					NumRequiredFriendlyObjectives += 1;
			}

			return true;
		}

		/// <summary>
		/// For example, with two required friendly objectives, the first success leaves 1 and the
		/// second reaches 0 and wins. A required enemy objective failing wins outright, and a
		/// required friendly one failing loses; optional objectives never end the mission.
		/// </summary>
		private void OnCompleted( Objective objective )
		{
			if( objective._RequiredForMissionSuccess )
			{
				if( objective.Succeeded() )
				{
					if( objective._ForTeam == Team.Enemy )
					{
						NumRequiredEnemyObjectives -= 1;
						
						if( NumRequiredEnemyObjectives == 0 )
							MissionEnded(false);
					}
					else
					{
						NumRequiredFriendlyObjectives -= 1;
						if( NumRequiredFriendlyObjectives == 0 )
							MissionEnded(true);
					}
				}
				else
				{
					if( objective._ForTeam == Team.Enemy )
						MissionEnded(true);
					else
						MissionEnded(false);
				}
			}
		}

		protected void LoadMilitaryBase()
		{
			MissionController.Get().LeaveMission();
		}

		public void MissionEnded( bool success )
		{
			// Guards against repeat calls, so the per-frame Update check and the completion
			// callbacks end the mission only once.
			if( _MissionEnded == true )
				return;

			_MissionEnded = true;

			// for defense evaluation: skip the action central, it's not yet setup.
			if( MultiplayerCombatSceneController.IsDefenseEvaluation() )
			{
				// Invoke finds the method by its string name, so this string must match
				// LoadMilitaryBase exactly.
				Invoke( "LoadMilitaryBase", 5.0f );	// we can't use MissionController.Get().LeaveMission() because
													// the controller is a singleton and will be gone after the missionController change level, 
													// so it will be destroyed...
				return;
			}

			EndGameResult endGameResult = new EndGameResult();

			if( success )
			{
				endGameResult.EndState = EndGameResult.EndGameState.PlayerWon;
			}
			else
			{
				endGameResult.EndState = EndGameResult.EndGameState.PlayerLost;
			}

			ActionCentral actionCentral = GetComponent<ActionCentral>();
			if( actionCentral != null )
				actionCentral.DoAction( MissionEndAction.Create( endGameResult ) );
			else
				Debug.LogError( TAG() + "ActionCentral is missing on: " + gameObject.name );
		}
	}
}
