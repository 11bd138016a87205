/*
 * ScriptableObject holding tunable combat numbers for an AI soldier: armor, base damage, shot
 * counts, idle, cover and retargeting time ranges, movement, health and a damage falloff list with
 * one entry per distance step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	public class AIData : ScriptableObject
	{
		private const string TAG = "AIData: ";

		/// <summary>
		/// Range equals the number of falloff entries, so adding an entry extends the reach by one
		/// step.
		/// </summary>
		public int MaxRange
		{
			get
			{
				return _DamageOverDistance.Count;
			}
		}
		
		public float GetDamageOverDistance(int distance)
		{
			// Distance is 1-based, so distance 1 reads entry 0. Example: base damage 4 and entry
			// 0.5 at distance 2 give 2. Distance 0 or beyond the list gives 0.
			if(distance <= 0 || distance > _DamageOverDistance.Count)
			{
				return 0f;
			}
			return _BaseDamagePerAttack * _DamageOverDistance[distance-1];
		}

		public float ArmorCoefficient
		{
			get
			{	// Armor 0 means 0% damage reduction, values higher by one mean 10 % points less damage taken. For example, armor 6 mean 40% damage taken.
				// Clamp01 makes armor 10 or more give 0 and negative armor give 1.
				return Mathf.Clamp01(1f - ((float)_Armor)*0.1f);
			}
		}

		/******************************************************/


		public int _Armor = 0;
		public float _BaseDamagePerAttack = 4f;
		public int _MinShotsPerAttack = 1;
		public int _MaxShotsPerAttack = 20;
		public float _MinTimeInIdleAfterEnteringIdle = 1f;
		public float _MaxTimeInIdleAfterEnteringIdle = 2f;
		public float _MinTimeInCoverAfterEnteringCover = 3f;
		public float _MaxTimeInCoverAfterEnteringCover = 4f;
		public float _MinRetargetingInterval = 3f;
		public float _MaxRetargetingInterval = 4f;
		public int _DamageTakenWhenMoving = 100;
		public float _MovementSpeed = 2f;
		public int _MaxHealth = 100;

		[SerializeField]
		private List<float> _DamageOverDistance = new List<float>();
	}
}
