/*
 * Scene singleton that fronts a daily quests data handler and caches summary flags for the UI. The
 * first instance to Awake becomes the global one and attaches a server data handler.
 * SetDataHandler swaps handlers: it unsubscribes and deinitializes the old one, subscribes and
 * initializes the new one, then refreshes. Each handler update reruns UpdateData, which recomputes
 * the finished and claimed flags, the claimed-final-rewards bitmask and the available rewards
 * count, then raises _OnDailyQuestsUpdate. Claim calls and double-reward enabling are forwarded to
 * the handler; the cached values change only through UpdateData.
 */
using System;
using UnityEngine;
using Our.UI;

namespace Our
{
	using Action = System.Action;
	public class DailyQuests : MonoBehaviour
	{
		private const string TAG = "DailyQuests: ";

		//================================
		// Exported properties

		[SerializeField] private Sprite _DoubleFinalRewardPopupSprite;

		//================================
		// Member variables

		private static DailyQuests _Instance = null;

		private DailyQuestsDataHandlerBase _DataHandler = null;

		public Action _OnDailyQuestsUpdate;

		//================================

		private short _ClaimedFinalRewardsMask = 0;

		//================================

		public bool FinishedAllQuests { get; private set; }
		public bool ClaimedAllQuestRewards { get; private set; }
		/// <summary>
		/// Each bit of the mask marks one claimed final reward; UpdateData keeps only the low two
		/// bits.
		/// </summary>
		public bool ClaimedAtLeastOneFinalReward { get { return _ClaimedFinalRewardsMask != 0; } }
		public bool ClaimedAllFinalRewards { get; private set; }
		public bool DoubleFinalRewardEnabled { get; private set; }

		public int AvailableRewardsCount { get; private set; }

		//================================
		// Getters

		static public DailyQuests Get()
		{
			return _Instance;
		}

		//================================

		public void SetDataHandler(DailyQuestsDataHandlerBase dataHandler)
		{
			// Passing the handler already in use does nothing, so it is not initialized twice.
			if (_DataHandler != dataHandler)
			{
				if (_DataHandler != null)
				{
					_DataHandler._OnDailyQuestsUpdate -= OnDailyQuestsUpdate;
					_DataHandler.Deinitialize();
				}

				_DataHandler = dataHandler;

				if (_DataHandler != null)
				{
					_DataHandler._OnDailyQuestsUpdate += OnDailyQuestsUpdate;
					_DataHandler.Initialize();

					// Refreshing at once makes the flags reflect the new handler without waiting
					// for its first update event.
					UpdateData();
				}
			}
		}

		public bool IsDailyQuestDataAvailable()
		{
			return GetDailyQuestsData() != null;
		}

		public DailyQuestsData GetDailyQuestsData()
		{
			// In case something wrong with the data handler then we should try to behave gracefully and just return null,
			// in order to run through null checks instead of crashing.
			return _DataHandler != null ? _DataHandler.DailyQuestsData : null;
		}

		public bool IsUsingDataHandler(DailyQuestsDataHandlerBase dataHandler)
		{
			return (dataHandler == _DataHandler);
		}

		//================================

		public SoftCurrency ClaimQuestReward(int questID)
		{
			// These forward to the handler without calling UpdateData; the cached flags follow
			// only when the handler raises its update event.
			return _DataHandler.ClaimQuestReward(questID);
		}

		public int ClaimFinalReward(DailyQuestsData.FinalRewardIndex finalRewardIndex)
		{
			return _DataHandler.ClaimFinalReward(finalRewardIndex);
		}

		public bool ClaimedFinalReward(DailyQuestsData.FinalRewardIndex finalRewardIndex)
		{
			// Tests the bit at position finalRewardIndex. Because the mask is cut to two bits, an
			// index of 2 or more never reads as claimed.
			return (_ClaimedFinalRewardsMask & (1 << (int)finalRewardIndex)) != 0;
		}

		public bool CanEnableDoubleFinalReward()
		{
			// Allowed only while double reward is not yet enabled.
			return !DoubleFinalRewardEnabled;
		}

		public void EnableDoubleFinalReward()
		{
			if (CanEnableDoubleFinalReward())
			{
				if (AdsPlayer.Get().IsAdAvailable())
				{
					// The handler is told only through the ad callback; with no ad available, a
					// warning is shown and nothing changes.
					AdsPlayer.Get().OpenAd(ExecuteEnableDoubleFinalReward, _DoubleFinalRewardPopupSprite);
				}
				else
				{
					AdsPlayer.Get().ShowWarningAboutNoAvailableAds(_DoubleFinalRewardPopupSprite);
				}
			}
		}

		//================================
		// Calls

		protected void Awake()
		{
			// A second instance logs an error and skips Initialize. Its OnDestroy then calls
			// SetDataHandler(null) with no handler set, which does nothing.
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			Initialize();
		}

		protected void OnDestroy()
		{
			// Releasing the handler unsubscribes and deinitializes it.
			SetDataHandler(null);
		}

		//================================

		private void Initialize()
		{
			SetDataHandler(new DailyQuestsServerDataHander());
		}

		private void ExecuteEnableDoubleFinalReward()
		{
			_DataHandler.EnableDoubleFinalReward();
		}

		private void UpdateData()
		{
			if (_DataHandler == null || _DataHandler.DailyQuestsData == null)
			{
				// With no data, everything is treated as done: mask 3 marks both final rewards
				// claimed. The branch below then yields count 0 and ClaimedAllFinalRewards true,
				// so there is nothing to claim.
				FinishedAllQuests = true;
				ClaimedAllQuestRewards = true;
				_ClaimedFinalRewardsMask = 3;
				DoubleFinalRewardEnabled = false;
			}
			else
			{
				DailyQuestsData dailyQuestsData = _DataHandler.DailyQuestsData;
				FinishedAllQuests = dailyQuestsData.FinishedAllQuests();
				ClaimedAllQuestRewards = dailyQuestsData.ClaimedAllQuestRewards();
				_ClaimedFinalRewardsMask = (short)(dailyQuestsData._ClaimedFinalRewardsMask & 3);
				DoubleFinalRewardEnabled = dailyQuestsData._IsDoubleFinalRewardEnabled;
			}

			if (!ClaimedAllQuestRewards)
			{
				// DailyQuestsData is known non-null here, because the no-data case above forces
				// ClaimedAllQuestRewards to true.
				AvailableRewardsCount = _DataHandler.DailyQuestsData.CalculateAvialableQuestRewards();
				ClaimedAllFinalRewards = false;
			}
			else
			{
				AvailableRewardsCount = 0;

				// Example: all quest rewards claimed, First final reward claimed, double enabled,
				// Second not claimed. The count is 1, so ClaimedAllFinalRewards is false. Without
				// double enabled, the Second reward is never counted.
				if (!ClaimedFinalReward(DailyQuestsData.FinalRewardIndex.First))
				{
					++AvailableRewardsCount;
				}

				if (DoubleFinalRewardEnabled && !ClaimedFinalReward(DailyQuestsData.FinalRewardIndex.Second))
				{
					++AvailableRewardsCount;
				}

				ClaimedAllFinalRewards = (AvailableRewardsCount == 0);
			}

			// Listeners get no arguments and are expected to read the cached properties.
			if (_OnDailyQuestsUpdate != null)
			{
				_OnDailyQuestsUpdate();
			}
		}

		//================================
		// Events

		private void OnDailyQuestsUpdate(DailyQuestsData dailyQuestsData)
		{
			UpdateData();
		}
	}
}
