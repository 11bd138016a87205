/*
 * Runs a real-money shop item that pays hard currency once per day over a fixed number of days.
 * ArmySurplusShopItemData holds the tuning values, and the handler reads them after
 * PurchaseDataHandler passes them to Initialize. A purchase places a start time on the server
 * clock. CalculateCurrentDay turns that start time into a 1-based day number, and CanCollectReward
 * and CollectReward compare the day number with the last day already paid. The start time and the
 * last collected day live in fields and are mirrored into GameSaveController, so the state
 * survives restarts. ClearEffect zeroes both once the last day is past or has been paid.
 */
using System;
using System.Linq;

using UnityEngine;
using Newtonsoft.Json;

using Random = UnityEngine.Random;

namespace Our 
{
    /// <summary>
    /// Tuning values for the item. Unity serializes them, and Newtonsoft JSON serializes only the
    /// members marked JsonProperty because of OptIn. The handler only reads these values and never
    /// writes them.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [Serializable]
    public class ArmySurplusShopItemData
    {
        /// <summary>
        /// Offset in seconds that ExecuteEffect adds to the midnight value from
        /// TimeUtils.CalcUTCMiddnight. It sets the time of day at which each reward day begins.
        /// </summary>
        [TimeAttribute(TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Hours)]
        [JsonProperty]
        [SerializeField]
        public int _TimeForNewReward;

        /// <summary>
        /// Used as the key for the IAPManager price lookup, for the server bonus lookup and for the
        /// IAPManager.Purchase call in PurchaseDataHandler.
        /// </summary>
        [SerializeField]
        [JsonProperty]
        public string _SkuGameCode = "daily_rations_for_30_days";

        /// <summary>
        /// Base reward per collected day, before the server bonus is applied. FormerlySerializedAs
        /// lets Unity data stored under the older field name still load into this field.
        /// </summary>
        [JsonProperty]
        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("_HCGainPerDay")]
        public int _HCRewardPerDay = 135;

        /// <summary>
        /// Length of the effect in days. Day numbers above this value make CalculateCurrentDay
        /// reset the effect.
        /// </summary>
        [JsonProperty]
        [SerializeField]
        public int _DaysToCollect = 30;
    }

    // ============================================================================================

    [Serializable]
    public class ArmySurplusShopItemDataHandler : IShopItem
    {
        // ----------------------------------------------------------------------------------------

        private const string _EffectStartTimeSaveKey = "ArmySurplusEffect/StartTime";
        /// <summary>
        /// These keys persist the effect across sessions. A stored start time of 0 means no effect
        /// is running.
        /// </summary>
        private const string _EffectLastCollectedDaySaveKey = "ArmySurplusEffect/LastCollectedDay";

        // ----------------------------------------------------------------------------------------
        
        [SerializeField]
        public ShopItemCategory _ItemCategory;

		[SerializeField]
        private LocalisedString _ItemName = new LocalisedString("ARMY_SURPLUS_SHOP_ITEM_NAME");

		[SerializeField]
        private LocalisedString _PurchaseQuestion = new LocalisedString();
        
        [SerializeField]
        private int _SortPriority = 0;
        
        // ----------------------------------------------------------------------------------------
        
        public string SkuGameCode
        {
            get
            {
                // This property and every other member that reads _ArmySurplusData needs
                // Initialize to have run first, or the field is null.
                return _ArmySurplusData._SkuGameCode;
            }
        }
        
        public string ItemName
        {
            get
            {
                // The localised name is formatted with the day count, so changing _DaysToCollect
                // also changes the displayed name.
                return _ItemName.Format(DaysToCollect);
            }
        }
        
       
        public ShopItemCategory ItemCategory
        {
            get
            {
                return _ItemCategory;
            }
        }

        // ----------------------------------------------------------------------------------------
        
        public bool IsItemNew { get { return false; } }       // new items mean having a sticker on them telling the player "hurry up getzum before someone else does" the timed items won't have it
        
        public float ItemCost
        {
            get
            {
                // The price comes from the IAP SKU data, not from this class.
                IAPManager.SKUItemData skuData = IAPManager.Get().SkuData.GetSKUItem(SkuGameCode);
                return skuData._DefaultRealMoneyCost;
            }
        }

        public ShopItemCostType ItemCostType
        {
            get { return ShopItemCostType.RealMoney; }            // timed items (right now) are being sold for real money only
        }

        // ----------------------------------------------------------------------------------------

        private ArmySurplusShopItemData _ArmySurplusData;
        
        public int BonusPercentage
        {
            get
            {
                return GameData.Get().DynamicServerDataHandler.GetBonusPercentageForSKU(_ArmySurplusData._SkuGameCode);
            }
        }

        public int HCRewardPerDay
        {
            get
            {
                // The bonus is a server-side percentage. With a bonus of 10, the modifier is 1.1,
                // so 135 * 1.1 = 148.5 is floored to 148 in the next line.
                float bonusModifier = 1 + GameData.Get().DynamicServerDataHandler.GetBonusPercentageForSKU(_ArmySurplusData._SkuGameCode) * 0.01f;

                return Mathf.FloorToInt(_ArmySurplusData._HCRewardPerDay * bonusModifier);
            }
        }

        public int DaysToCollect
        {
            get
            {
                return _ArmySurplusData._DaysToCollect;
            }
        }

        // ----------------------------------------------------------------------------------------
        
        // Overriden question for dialog-box that appears when the player attempts to purchase this.
        // If null or empty, default question will be used.
        public string OverridePurchaseQuestion
        {
            get
            {
                return _PurchaseQuestion;
            }
        }
        
        // ----------------------------------------------------------------------------------------
        
        // Lower number means higher priority for displaying.
        public int SortPriority
        {
            get
            {
                return _SortPriority;
            }
        }

        // ========================================================================================
        // Effect methods
        // ========================================================================================

        private long _CurrentStartTime = 0;
        /// <summary>
        /// Highest day number already paid out, or 0 when none has been paid. _CurrentStartTime
        /// holds the start in server seconds and is 0 when the effect is not running.
        /// </summary>
        private int _LastCollectedDay = 0;

        public void Initialize(ArmySurplusShopItemData itemData)
        {
            _ArmySurplusData = itemData;

            // Saved state is loaded, and an expired effect cleared, only in play mode.
            if (Application.isPlaying)
            {
                Initialize_Effect();
            }
        }

        // ----------------------------------------------------------------------------------------

        public bool ShouldHide()
        {
            return false;
        }

        // ----------------------------------------------------------------------------------------

        public bool ExecutePurchase()
        {
            // A second purchase is refused while an effect is running, so an active run can never
            // be restarted or extended.
            bool success = !IsRunning();
            if (success)
            {
                success = ExecuteEffect();
            }
            return success;
        }

        // ----------------------------------------------------------------------------------------

        private void Initialize_Effect()
        {
            // The start time is stored as a double and truncated back to whole seconds here.
            _CurrentStartTime = (long)GameSaveController.Get().GetDouble(_EffectStartTimeSaveKey, 0);
            _LastCollectedDay = GameSaveController.Get().GetInt(_EffectLastCollectedDaySaveKey, 0);
            // Clears an effect that has expired or been fully collected while the game was closed.
            UpdateEffect();
        }
        // ----------------------------------------------------------------------------------------

        public bool IsRunning()
        {
            return _CurrentStartTime > 0;
        }

        // ----------------------------------------------------------------------------------------

        // Day number 0 means the the effect isn't running.
        // This day number corresponds with CanCollectReward and CollectReward.
        public int CalculateCurrentDay()
        {
            int currentDay = 0;
            if (IsRunning())
            {
                long currentTime = (long)GameDataTimer.GetServerTimestamp();
                // Whole days elapsed plus one. With a start time S and a current time of S +
                // 90000, 90000 / 86400 = 1, so the result is day 2.
                currentDay = (int)((currentTime - _CurrentStartTime) / 86400) + 1;

                if (currentDay > DaysToCollect)
                {
                    // Reset shop item
                    ClearEffect();

                    // ClearEffect has just zeroed the start time, so this call sees IsRunning
                    // false and returns 0.
                    currentDay = CalculateCurrentDay();
                }
            }
            return currentDay;
        }

        // ----------------------------------------------------------------------------------------

        // This specifies which days of the given range that the player can collect a reward.
        public bool CanCollectReward()
        {
            int currentDay = CalculateCurrentDay();
            // Called before IsRunning, because CalculateCurrentDay may clear an expired effect
            // first. On day 3 with _LastCollectedDay 2, the result is true. After collecting on
            // day 3, the result is false until day 4 begins.
            return IsRunning() && currentDay > _LastCollectedDay && currentDay <= DaysToCollect;
        }

        // ----------------------------------------------------------------------------------------

        public int TimeToNextCollect()
        {
            int timeToCollectInSeconds = 0;
            // Returns 0 both when nothing is running and when a reward is already waiting.
            if (IsRunning() && !CanCollectReward())
            {
                // Day n begins at start + (n - 1) * 86400, so after day 2 was collected the next
                // collection opens at start + 172800, the beginning of day 3.
                long nextCollectTime = _CurrentStartTime + _LastCollectedDay * 86400;
                timeToCollectInSeconds = Mathf.Max(0, (int)(nextCollectTime - GameDataTimer.GetServerTimestamp()));
            }
            return timeToCollectInSeconds;
        }

        // ----------------------------------------------------------------------------------------

        public int CollectReward(Transform indicator)
        {
            int reward = 0;
            if (CanCollectReward())
            {
                // The reward is read before the saves change. The server bonus is applied at the
                // moment of collection, not at the moment of purchase.
                reward = HCRewardPerDay;

                // Update saves
                GameData.Get().PlayerDataHandler.AddHardCurrency(reward);
                // The last collected day jumps to today, so missed days are not paid later.
                // Collecting on day 5 after day 2 pays one reward, and days 3 and 4 are lost.
                _LastCollectedDay = CalculateCurrentDay();
                GameSaveController.Get().SetDouble(_EffectLastCollectedDaySaveKey, _LastCollectedDay);

                // After a collection on the final day this clears the effect, so the item can be
                // bought again.
                UpdateEffect();

                Our.UI.GainedCurrencyAnimScreen.Get().AnimateHardCurrency(reward, indicator);
            }
            return reward;
        }
        
        // ========================================================================================

        private void UpdateEffect()
        {
            if (IsRunning())
            {
                int currentDay = CalculateCurrentDay();
                // With 30 days, the effect is cleared on day 31, or on day 30 once day 30 has been
                // collected.
                if (currentDay > DaysToCollect || (currentDay == DaysToCollect && _LastCollectedDay >= currentDay))
                {
                    ClearEffect();
                }
            }
        }

        // ----------------------------------------------------------------------------------------

        private void ClearEffect()
        {
            // Resets both the fields and both save keys. Without the saves, Initialize_Effect
            // would reload the old run.
            _CurrentStartTime = 0;
            _LastCollectedDay = 0;
            GameSaveController.Get().SetDouble(_EffectStartTimeSaveKey, 0);
            GameSaveController.Get().SetDouble(_EffectLastCollectedDaySaveKey, 0);
        }

        // ----------------------------------------------------------------------------------------

        private bool ExecuteEffect()
        {
            bool success = !IsRunning();
            if (success)
            {
                // First we fetch the current time.
                long currentTime = (long)GameDataTimer.GetServerTimestamp();

                // Then we calculate todays cooldown time by fetching the start of todays human day and adding the time for new reward.
                long cooldownTime = TimeUtils.CalcUTCMiddnight(currentTime) + _ArmySurplusData._TimeForNewReward;

                // If this cooldown time is in the future, then we just take away a day.
                if (cooldownTime >= currentTime)
                {
                    // This keeps the start time in the past. With a 10-hour offset, a purchase at
                    // 08:00 gives a start at 10:00 of the previous day, so day 1 is available at
                    // once and day 2 opens at 10:00 today. A purchase at 12:00 gives a start at
                    // 10:00 today.
                    cooldownTime -= 1 * 24 * 60 * 60;
                }

                // Then we initialize the effect with this time as the starting point.
                _CurrentStartTime = cooldownTime;
                // A fresh run has nothing collected yet, so CanCollectReward is immediately true
                // for day 1.
                _LastCollectedDay = 0;
                GameSaveController.Get().SetDouble(_EffectStartTimeSaveKey, cooldownTime);
                GameSaveController.Get().SetDouble(_EffectLastCollectedDaySaveKey, 0);
            }
            return success;
        }

        // ----------------------------------------------------------------------------------------
        
    }
}
