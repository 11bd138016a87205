/*
 * Each update looks up the soldiers within the instigator's max range that are below full health,
 * and heals each by a fixed amount whenever a countdown runs out. It also keeps one looping
 * particle effect on the medic and one on each current heal target. Create reads the range from
 * the instigator's data handler. The tick amount and delay stay zero unless that handler is a
 * MedicDataHandler. The target effects are tracked in _HealedParticles: UpdateParticles first
 * spawns effects for new targets, then stops and drops those whose target is no longer in Targets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	public class SoldierHealAction : Action
	{
		const string TAG = "SoldierHealAction: ";

		private int _MaxRange;
		private int _HealingPerTick;
		private float _HealingTickDelaySecs;

		private MedicVfxParticles _ParticlePrefabs;
		private ParticleEffect _InstigatorParticles;

		/// <summary>
		/// Countdown in seconds; starting at 0 makes the first heal land on the first update that
		/// finds targets.
		/// </summary>
		private float _TimeToNextTick;

		/// <summary>
		/// Pairs a target with the looping effect spawned on it, so that effect can be stopped once
		/// the target leaves Targets.
		/// </summary>
		private struct HealedParticlesData
		{
			public MonoBehaviour _Target;
			public ParticleEffect _Particles;
		}
		private List<HealedParticlesData> _HealedParticles = new List<HealedParticlesData>();

		protected SoldierHealAction(Soldier creator) : base(creator) 
		{
			_ParticlePrefabs = creator.GetComponent<MedicVfxParticles>();

			_Unique = true;
		}

		public List<TargetSelector.TargetInfo> Targets {get; private set;}

		public static SoldierHealAction Create(Soldier instigator, List<TargetSelector.TargetInfo> targets)
		{
			SoldierHealAction action = new SoldierHealAction(instigator);
			action.Targets			 = targets;
			action._MaxRange         = instigator.SoldierDataHandler.CurrentSoldierProperties.MaxRange;
			action._TimeToNextTick   = 0;

			MedicDataHandler medicDataHandler = instigator.SoldierDataHandler as MedicDataHandler;
			if (medicDataHandler != null)
			{
				action._HealingPerTick       = medicDataHandler.CurrentMedicSoldierProperties._HealingPerTick;
				action._HealingTickDelaySecs = medicDataHandler.CurrentMedicSoldierProperties._HealingTickDelaySecs;
			}

			return action;
		}

		public override void Activate(object activator)
		{
			base.Activate(activator);

			// The medic's effect is only spawned if the base activation left the action active.
			if (Active == true && _ParticlePrefabs != null && _ParticlePrefabs._MedicHealingParticlesPrefab != null)
			{
				_InstigatorParticles = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_ParticlePrefabs._MedicHealingParticlesPrefab, Creator.gameObject);
				// The effect keeps running until ForceStop is called on it in Finish.
				_InstigatorParticles.SetDontStopMode();
			}
		}

		public override void Update()
		{
			base.Update();

			// Targets is replaced every frame and is null when no damaged soldier is in range; the
			// countdown is not advanced in that case.
			Targets = TargetSelector.FindHealTargets(Creator, _MaxRange);
			if (Targets.IsEmptyOrNull() == false)
			{
				UpdateParticles();

				_TimeToNextTick -= Time.deltaTime;
				if (_TimeToNextTick <= 0)
				{
					// Adding the delay instead of resetting keeps the overshoot, so ticks do not
					// drift with frame time: delay 1.0 and timer -0.02 give 0.98.
					_TimeToNextTick += _HealingTickDelaySecs;
					for (int i = 0; i < Targets.Count; i++)
					{
						TargetSelector.TargetInfo targeInfo = Targets[i];
						Soldier soldier = targeInfo._Target as Soldier;
						if (soldier != null)
						{
							soldier.AddHealth(_HealingPerTick);
						}
					}
				}
			}
		}

		public override void Finish(object finisher)
		{
			Targets = null;

			// With Targets null, SpawnHealedParticles does nothing and ClearHealedParticles treats
			// every entry as invalid, stopping all target effects.
			UpdateParticles();
			if (_InstigatorParticles != null)
			{
				_InstigatorParticles.ForceStop();
				_InstigatorParticles = null;
			}

			base.Finish(finisher);
		}


		private void UpdateParticles()
		{
			SpawnHealedParticles();
			ClearHealedParticles();
		}

		private void SpawnHealedParticles()
		{
			if (_ParticlePrefabs != null && _ParticlePrefabs._TargetHealingParticlesPrefab != null && Targets.IsEmptyOrNull() == false)
			{
				for (int i = 0; i < Targets.Count; i++)
				{
					MonoBehaviour target = Targets[i]._Target;
					// A target that already has an effect is skipped, so each target gets at most
					// one.
					int particlesIndex   = _HealedParticles.FindIndex(p => p._Target == target);
					if (particlesIndex.IsValidIndex() == false)
					{
						HealedParticlesData particles;
						particles._Target		= target;
						particles._Particles	= EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(_ParticlePrefabs._TargetHealingParticlesPrefab, target.gameObject);
						particles._Particles.SetDontStopMode();

						_HealedParticles.Add(particles);
					}
				}
			}
		}

		private void ClearHealedParticles()
		{
			// The index only advances when an entry is kept, because RemoveAt shifts the next
			// entry into slot i.
			for (int i = 0; i < _HealedParticles.Count; )
			{
				HealedParticlesData particleData	= _HealedParticles[i];

				bool targetIsValid					= false;
				if (Targets.IsEmptyOrNull() == false)
				{
					targetIsValid					= Targets.FindIndex(t => t._Target == particleData._Target).IsValidIndex();
				}

				if (targetIsValid == false)
				{
					particleData._Particles.ForceStop();

					_HealedParticles.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
		}
	}
}
