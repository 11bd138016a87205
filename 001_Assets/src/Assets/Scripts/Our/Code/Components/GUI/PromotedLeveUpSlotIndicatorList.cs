/*
 * Builds and recycles slot-indicator objects under a parent transform. It creates one level-up
 * indicator for each slot gained at every level above the current one up to maxLevel, plus one
 * premium indicator for each premium slot still available to buy. The public Configure overloads
 * both lead to the private Configure. The handler overload keeps the SlotsDataHandler so premium
 * indicators can show a cost and trigger purchases; the other overload drops the handler and asks
 * for zero premium slots. Indicators are pooled in two lists: they are reused by position,
 * instantiated from prefabs when the list is short, and destroyed from the end when there are too
 * many. Sibling order is then rebuilt from a given start index.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Our.UI
{
	[Serializable]
	public class PromotedLevelUpSlotIndicatorList
	{
		private const string TAG = "PromotedLevelUpSlotIndicatorList: ";

		[SerializeField][Tooltip("Prefab for indicators of slots which will be unlocked by leveling up.")] 
		private PromotedLevelUpSlotIndicator _PromotedLevelUpSlotIndicatorPrefab;

		[SerializeField][Tooltip("Prefab for indicators of slots which can be purchased by hard currency.")]
		private PromotedPremiumSlotIndicator _PromotedPremiumSlotIndicatorPrefab;

		[Tooltip("If checkecked, first premium slot will be moved to first position of all promoted slots.")]
		[SerializeField] private bool _MoveFirstPremiumSlotAtBeginning;
		[SerializeField][Tooltip("If checkecked, all premium slots will be moved to first position of all promoted slots.")] 
		private bool _MoveAllPremiumSlotAtBeginning;

		private SlotsDataHandler _SlotsDataHandler;

		private List<PromotedLevelUpSlotIndicator> _FutureSlotIndicators = new List<PromotedLevelUpSlotIndicator>();
		private List<PromotedPremiumSlotIndicator> _PremiumSlotIndicators = new List<PromotedPremiumSlotIndicator>();

		#region members

		/// <summary>
		/// Reads every input from the handler and keeps the handler for cost lookup and purchase
		/// clicks.
		/// </summary>
		public void Configure(SlotsDataHandler slotsDataHandler, Transform slotIndicatorParent, int firstSlotIndicatorSiblingIndex)
		{
			_SlotsDataHandler = slotsDataHandler;
			Configure(slotsDataHandler.GetEffectiveLevelForSlotCount(), slotsDataHandler.GameDataWithSlots.MaxLevel, slotsDataHandler.GetRemainingPremiumSlotsForPurchase(), slotsDataHandler.GameDataWithSlots.GetNumberOfSlotsForLevel, slotIndicatorParent, firstSlotIndicatorSiblingIndex, slotsDataHandler.GameDataWithSlots.BuildingName);
		}

		/// <summary>
		/// Without a handler the premium count is zero. Any existing premium indicators are
		/// destroyed when the premium prefab is set, and none can show a cost.
		/// </summary>
		public void Configure(int currentLevel, int maxLevel, GetNumberOfSlotsForLevelDelegte getNumberOfSlotsForLevel, Transform slotIndicatorParent, int firstSlotIndicatorSiblingIndex, string buildingName)
		{
			_SlotsDataHandler = null;
			Configure(currentLevel, maxLevel, 0, getNumberOfSlotsForLevel, slotIndicatorParent, firstSlotIndicatorSiblingIndex, buildingName);
		}

		private void Configure(int currentLevel, int maxLevel, int premiumSlotsCount, GetNumberOfSlotsForLevelDelegte getNumberOfSlotsForLevel, Transform slotIndicatorParent, int firstSlotIndicatorSiblingIndex, string buildingName)
		{
			while (_FutureSlotIndicators.Remove(null)) ;
			while (_PremiumSlotIndicators.Remove(null)) ;
			
			// Level-up indicators are rebuilt only when their prefab is assigned; otherwise the
			// list is left as it is.
			if (_PromotedLevelUpSlotIndicatorPrefab != null)
			{
				// Start from the slot count at the current level; a level below 1 counts as zero
				// slots. Example: current level 2 with slot counts 3, 3, 5 and 6 for levels 2 to 5
				// and max level 5. Level 3 adds nothing, level 4 adds two indicators with Level 4,
				// and level 5 adds one with Level 5, so the total is 3.
				int numberOfSlots = (currentLevel < 1) ? 0 : getNumberOfSlotsForLevel(currentLevel);
				int totalSlotsCount = 0;

				_FutureSlotIndicators.RemoveAll((PromotedLevelUpSlotIndicator o) => o == null);

				for (int level = currentLevel + 1; level <= maxLevel; level++)
				{
					int levelSlots = getNumberOfSlotsForLevel(level);
					// Only a rise in slot count creates indicators; a level with fewer slots
					// leaves the baseline unchanged.
					if (levelSlots > numberOfSlots)
					{
						for (int j = numberOfSlots; j < levelSlots; j++)
						{
							// Indicators are requested at consecutive positions, so an existing
							// pooled entry at that position is reused before a new one is made.
							int indicatorIndex = totalSlotsCount;
							var slotIndicator = GetNewSlotIndicator(indicatorIndex);
							totalSlotsCount++;
							slotIndicator.transform.SetParent(slotIndicatorParent, false);
							slotIndicator.Level = level;
						}

						numberOfSlots = levelSlots;
					}
				}

				// Indicators left over from an earlier, larger configuration are destroyed from
				// the end of the list.
				while (_FutureSlotIndicators.Count > totalSlotsCount)
				{
					GameObject.Destroy(_FutureSlotIndicators.Last().gameObject);
					_FutureSlotIndicators.RemoveLast();
				}
			}

			if (_PromotedPremiumSlotIndicatorPrefab != null)
			{
				// GetNewPremiumSlotIndicator appends to the list itself, which is what ends this
				// loop.
				while (premiumSlotsCount > _PremiumSlotIndicators.Count)
				{
					var premiumSlotIndicator = GetNewPremiumSlotIndicator();
					premiumSlotIndicator.transform.SetParent(slotIndicatorParent, false);
				}
			
				while (_PremiumSlotIndicators.Count > premiumSlotsCount)
				{
					GameObject.Destroy(_PremiumSlotIndicators.Last().gameObject);
					_PremiumSlotIndicators.RemoveLast();
				}
			}
		
			// Indicators take consecutive sibling indices from the start value, level-up ones
			// first. For example, a start of 2 with three level-up and two premium indicators
			// gives 2, 3, 4 and then 5, 6.
			int siblingIndex = firstSlotIndicatorSiblingIndex;
			for (int i = 0; i < _FutureSlotIndicators.Count; i++)
			{
				// Level-up indicators always hide their purchase part and show a cost of 0.
				bool visible = false;
				int purchaseCost = 0;

				_FutureSlotIndicators[i].Configure(visible, purchaseCost, buildingName);
				
				_FutureSlotIndicators[i].transform.SetSiblingIndex(siblingIndex++);
			}
		
			for (int i = 0; i < _PremiumSlotIndicators.Count; i++)
			{
				// Only the first premium indicator shows its purchase part and the current cost,
				// and only when a handler is present.
				bool visible = i == 0 && _SlotsDataHandler != null;
				int purchaseCost = visible ? _SlotsDataHandler.GetPurchasePremiumSlotCost() : 0;

				_PremiumSlotIndicators[i].Configure(visible, purchaseCost);

				_PremiumSlotIndicators[i].transform.SetSiblingIndex(siblingIndex++);
			}

			// Moving all premium indicators takes priority over moving only the first. It puts
			// them at sibling indices 0 to n-1, ahead of every other child of the parent.
			if (_MoveAllPremiumSlotAtBeginning)
			{
				for (int i = 0; i < _PremiumSlotIndicators.Count; i++)
					_PremiumSlotIndicators[i].transform.SetSiblingIndex(i);
			}
			else if (_MoveFirstPremiumSlotAtBeginning)
			{
				// The first premium indicator takes the first level-up indicator's position, which
				// shifts the level-up indicators back by one. Both lists must be non-empty.
				if (_FutureSlotIndicators.Count > 0 && _PremiumSlotIndicators.Count > 0)
					_PremiumSlotIndicators[0].transform.SetSiblingIndex(_FutureSlotIndicators[0].transform.GetSiblingIndex());
			}
		}

		/// <summary>
		/// Destroys and forgets only the level-up indicators; premium indicators stay in place.
		/// </summary>
		public void Clear()
		{
			for (int i = 0; i < _FutureSlotIndicators.Count; i++)
				GameObject.Destroy(_FutureSlotIndicators[i].gameObject);

			_FutureSlotIndicators.Clear();
		}

		/// <summary>
		/// Returns the pooled indicator at the index, or instantiates the prefab and appends the
		/// copy. Because indices arrive in order, the new copy lands at the requested position.
		/// </summary>
		private PromotedLevelUpSlotIndicator GetNewSlotIndicator(int freeSlotIndicatorIndex)
		{
			PromotedLevelUpSlotIndicator promotedLevelUpSlotIndicator = null;
		
			if (_FutureSlotIndicators.IsValidIndex(freeSlotIndicatorIndex))
				promotedLevelUpSlotIndicator = _FutureSlotIndicators[freeSlotIndicatorIndex];
		
			if (promotedLevelUpSlotIndicator == null)
			{
				var newIndicator = GameObject.Instantiate(_PromotedLevelUpSlotIndicatorPrefab.gameObject);
				promotedLevelUpSlotIndicator = newIndicator.GetOrAddComponent<PromotedLevelUpSlotIndicator>();
			
				_FutureSlotIndicators.Add(promotedLevelUpSlotIndicator);
			}
		
			return promotedLevelUpSlotIndicator;
		}
		
		/// <summary>
		/// Always instantiates a new premium indicator and subscribes to its purchase click.
		/// </summary>
		private PromotedPremiumSlotIndicator GetNewPremiumSlotIndicator()
		{
			var newIndicator = GameObject.Instantiate(_PromotedPremiumSlotIndicatorPrefab.gameObject);
			var premiumSlotIndicator = newIndicator.GetOrAddComponent<PromotedPremiumSlotIndicator>();

			_PremiumSlotIndicators.Add(premiumSlotIndicator);

			premiumSlotIndicator._OnPurchaseSlotButtonClicked += OnPurchasePremiumSlotButtonClicked;

			return premiumSlotIndicator;
		}

		private void OnPurchasePremiumSlotButtonClicked()
		{
			_SlotsDataHandler.PurchasePremiumSlot();
		}

		/// <summary>
		/// Maps a building level to the total number of slots available at that level.
		/// </summary>
		public delegate int GetNumberOfSlotsForLevelDelegte(int level);

		#endregion
	}
}
