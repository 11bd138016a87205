/*
 * Repairs covers in an area. OnExecute spawns optional particles at the centre of the affected
 * cells and starts a coroutine on a copy of the cell list. After _EffectDelay, the coroutine
 * collects each distinct cover on those cells, adds the configured hitpoints to it once, and
 * removes the ability.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	public class CommanderAbilityFieldRepairs : CommanderSpecialAbilityBase
	{
		private const string TAG = "CommanderAbilityFieldRepairs: ";

		#region Editor Serialized Fields
		[SerializeField]
		private GameObject _ParticlesPrefab;
		[SerializeField]
		private float _EffectDelay;
		#endregion

		protected override string CommanderAbilityDataHandlerGameDataID
		{
			get
			{
				return GameData.Get().ArsenalBuildingDataHandler._CommanderAbilitiesData._FieldRepairs.GameDataID;
			}
		}

		protected CommanderAbilityDataFieldRepairs.AbilityProperties FieldRepairsProperties
		{
			get { return CommanderAbilityProperties as CommanderAbilityDataFieldRepairs.AbilityProperties; }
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

			// The list is copied so that later changes to the caller's list do not affect the
			// cells used after the delay.
			StartCoroutine(Process(new List<GridCell>(affectedCells)));
		}

		private IEnumerator Process(List<GridCell> affectedCells)
		{
			yield return new WaitForSeconds(_EffectDelay);

			#region Find all covers
			List<Cover> covers = new List<Cover>();
			for (int i = 0; i < affectedCells.Count; ++i)
			{
				GridCell cell = affectedCells[i];
				if (cell.HasCover())
				{
					// One cover can span several cells, so removing duplicates keeps it from being
					// repaired once per cell.
					covers.AddWithoutDuplicate(cell.CoverLayer.GetActiveOccupier());
				}
			}
			#endregion

			#region Apply effects
			covers.ForEach(ApplyEffect);
			#endregion

			RemoveFromScene();
		}

		private void ApplyEffect(Cover target)
		{
			// AddHealth does nothing for destroyed covers and caps health at MaxHealth.
			target.AddHealth(FieldRepairsProperties._AmountOfRepairedHitpoints);
		}
	}
}
