/*
 * Wraps another objective in a countdown. It succeeds when the wrapped objective succeeds while
 * time remains, and it fails as soon as the time runs out. The clock starts only when the combat
 * scene signals the mission start. It counts unscaled time, so pausing through the time scale does
 * not stop it. A static instance gives other code access to the remaining time.
 */
using UnityEngine;
using System.Collections;
using Quanolix.Utility;

namespace Our
{
	// Keep track of remaining time
	public class TimedObjective : Objective
	{
		private const string TAG = "TimedObjective: ";

		private static TimedObjective _Instance = null;
		public float RemainingTime { get; private set; }

		[SerializeField]
		private Objective 		_TimedObjective = null;		// the actual objective which must be followed

		// override the default defense time only if needed (for example, in the editor)
		[SerializeField]
		private int 			_TimeOverride = 180;

		private bool _Running = false;

		public static TimedObjective Get()
		{
			return _Instance;
		}

		public override bool Succeeded()
		{
			// Failure depends on time alone, so once RemainingTime reaches zero the objective
			// fails even if the wrapped one never finished.
			return (_TimedObjective.Succeeded() && RemainingTime > 0.0f );
		}

		public override bool Failed ()
		{
			return ( RemainingTime <= 0.0f );
		}

		protected override IEnumerator HandleCompleted ()
		{
			yield return null;
		}

		protected override void UpdateInternal()
		{
			base.UpdateInternal();

			// For example, with 180 seconds, RemainingTime reaches 0 after 180 real seconds from
			// the mission start and Failed turns true. The value is not clamped, so it can go
			// slightly negative.
			if( _Running )
				RemainingTime -= Time.unscaledDeltaTime;
		}

		protected void Awake()
		{
			if( _Instance == null )
				_Instance = this;
			else
			{
				Debug.LogError( TAG + "Instance already exists on GameObject: " + gameObject.name );
				return;
			}

			_Running = false;

			// A nonzero override, 180 by default, wins over the game data; a value of 0 selects
			// the defense battle time from player data.
			if( _TimeOverride != 0 )
				RemainingTime = _TimeOverride;
			else
				RemainingTime = GameData.Get().PlayerDataHandler.DefenseBattleTimeSeconds;
		}

		protected void Start()
		{
			CombatSceneController.Get()._OnMissionStarted += OnMissionStarted;
		}

		private void OnMissionStarted()
		{
			_Running = true;
		}
	}
}
