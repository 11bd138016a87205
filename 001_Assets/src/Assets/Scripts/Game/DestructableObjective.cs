/*
 * An objective that succeeds once its health drops to zero. Max health is chosen at Start, either
 * from multiplayer gate data or from the current mission. Damage arrives through the
 * damage-receiver methods, is subtracted straight from Health and kicks the optional wobble
 * animation. Completion spawns the destruction particle effect.
 */
using UnityEngine;
using System.Collections;

namespace Our
{
	// basic objective - when the health reaches 0, the objective is destroyed
	[RequireComponent(typeof(DamageHandlerComponent))]
	public class DestructableObjective : Objective, IDamageReceiver
	{
		private const string TAG = "DestructableObjective: ";

		private WobbleScaleAnimation _WobbleScaleAnimation;

		public GameObject	_DestructionParticlePrefab;
		
		public float Health
		{
			get; 
			private set;
		}

		public float MaxHealth
		{
			get; 
			private set;
		}

		public bool IsAlive()
		{
			return (Health > 0.0f);
		}

		private void Awake()
		{
			_WobbleScaleAnimation = GetComponent<WobbleScaleAnimation>();
		}

		protected void Start()
		{
			// Max health comes from one of three sources. Defense evaluation uses the current
			// player's own gate. A multiplayer match uses the gate data for the matchmaking
			// player's workshop building level. Any other scene uses the mission's objective
			// health.
			MultiplayerCombatSceneController cssController = 
				CombatSceneController.Get() as MultiplayerCombatSceneController;

			if( cssController != null )
			{
				if( cssController.IsEvaluationOnly )
				{
					MaxHealth = GameData.Get().GateDataHandler.CurrentPlayerGateProperties._Health;
				}
				else
				{
					if( GameController.Get().CurrentMatchmakingPlayer == null )
					{
						Debug.LogError(TAG + "Matchmaking player is null while not evaluating defenses!");
						MaxHealth = GameData.Get().GateDataHandler.CurrentPlayerGateProperties._Health;
					}
					else
					{
						int buildingLevel = GameController.Get().CurrentMatchmakingPlayer.WorkshopBuildingLevel;
						GateDataHandler.GateLevelData gateProperties = GameData.Get().GateDataHandler.GetDataForLevel(buildingLevel);

						MaxHealth = gateProperties._Health;
					}
				}
			}
			else
			{
				MaxHealth = MissionController.Get().CurrentMissionData.ObjectiveHealth;
			}

			Health = MaxHealth;
		}

		public ActionCentral GetActionCentral()
		{
			return GetComponent<ActionCentral>();
		}

		public void TakeRawDamage( float damage )
		{
			// Not clamped, so Health can go below zero; Succeeded only checks for <= 0.
			Health -= damage;

			if( _WobbleScaleAnimation != null )
				_WobbleScaleAnimation.AddImpulse();
		}

		public float TakeDamage( float damage )
		{
			TakeRawDamage(damage);

			// The full amount is reported back as dealt, with no reduction.
			return damage;
		}

		public void ShowDamage( float damage )
		{
		}

		public float GetRelativeHealth()
		{
			// Clamped for display: 40 of 100 gives 0.4, and an overkill down to -10 gives 0.
			return Mathf.Clamp01( Health / MaxHealth );
		}

		public override bool Succeeded()
		{
			return (Health <= 0.0f);
		}

		public override bool Failed ()
		{
			return false;
		}

		protected override IEnumerator HandleCompleted ()
		{
			EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_DestructionParticlePrefab,
													  gameObject	  );

			yield return null;
		}

		public float GetDamageOverDistance(MonoBehaviour target)
		{
			return 0;
		}

		public float GetDamageOverDistance(int distance)
		{
			return 0;
		}
	}
}
