/*
 * Disables power supplies and turrets in an area. OnExecute spawns optional particles at the
 * centre of the affected cells and starts a coroutine on a copy of the cell list. After
 * _EffectDelay, the coroutine gives a static-shock effect over time to the power supply and turret
 * on each cell, then removes the ability.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	public class CommanderAbilitySabotage : CommanderSpecialAbilityBase
	{
		private const string TAG = "CommanderAbilitySabotage: ";

		#region Editor Serialized Fields
		[SerializeField]
		private GameObject _ParticlesPrefab;

		[SerializeField]
		public GameObject _ShockParticlesPrefab;

		[SerializeField]
		private float _EffectDelay;
		#endregion

		protected override string CommanderAbilityDataHandlerGameDataID
		{
			get
			{
				return GameData.Get().ArsenalBuildingDataHandler._CommanderAbilitiesData._Sabotage.GameDataID;
			}
		}

		protected CommanderAbilityDataSabotage.AbilityProperties SabotageProperties
		{
			get { return CommanderAbilityProperties as CommanderAbilityDataSabotage.AbilityProperties; }
		}

		protected override void OnExecute(List<GridCell> affectedCells)
		{
			#region Create particles instance
			if (_ParticlesPrefab != null)
			{
				ParticleEffect effectInstance = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(
					_ParticlesPrefab, null);
				effectInstance.transform.position = GridUtils.CalculateCenter(affectedCells);
			}
			#endregion

			// The list is copied so that changes to the caller's list do not alter the cells used
			// after the delay.
			StartCoroutine(Process(new List<GridCell>(affectedCells)));
		}

		private IEnumerator Process(List<GridCell> affectedCells)
		{
			yield return new WaitForSeconds(_EffectDelay);

			#region Apply effects
			// Unlike the field repairs, there is no duplicate filtering here, so an object
			// returned by several cells gets one effect per cell.
			for (int i = 0; i < affectedCells.Count; ++i)
			{
				GridCell cell = affectedCells[i];
				if (cell.HasPowerSupply())
				{
					ApplyEffect(cell.PowerSupplyLayer.GetActiveOccupier());
				}
				if (cell.HasTurret())
				{
					ApplyEffect(cell.TurretLayer.GetActiveOccupier());
				}
			}
			#endregion

			RemoveFromScene();
		}

		private void ApplyEffect(ISpecialAbilityTarget target)
		{
			// create and add effect over time
			target.ActionCentral.DoAction(EffectOverTimeStaticShock.Create(SabotageProperties._DisableDuration, target, _ShockParticlesPrefab));
		}
	}
}
