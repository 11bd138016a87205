/*
 * Shop item that sells a share of the player's soft-currency capacity for hard currency. The
 * reward is the configured fraction of the maximum for one currency type, rounded and capped at
 * the room left below that maximum. The hard-currency price is the converted value of that capped
 * reward, and a purchase adds the same amount. Everything is recomputed from the player data on
 * each call.
 */
using System;
using UnityEngine;

namespace Our
{
  [Serializable]
  public class ShopItemRelativeSCForHC: ShopItemImmediateResourceBase
  {
    private const string TAG = "ShopItemRelativeSCForHC: ";
    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float _RelativeReward;
    [SerializeField]
    private SoftCurrencyType _RewardType;
    [SerializeField]
    public bool _HideWhenRewardIsGreaterThanCapacity;


    public ShopItemRelativeSCForHC(float relativeReweard, SoftCurrencyType rewardType)
    {
      _RelativeReward = relativeReweard;
      _RewardType = rewardType;
    }


    public override float ItemCost
    {
      get
      {
        return GameData.Get().PlayerDataHandler.CalcSoftCurrencyToHardCurrency(CalcSoftCurrencyReward());
      }
    }
    
    public override ShopItemCostType ItemCostType
    {
      get
      {
        return ShopItemCostType.HardCurrency;
      }
    }
  
    public override float Reward
    {
      get
      {
        return CalcReward();
      }
    }
    
    public override ResourceRewardType RewardType
    {
      get
      {
        switch(_RewardType)
        {
          case SoftCurrencyType.Coins:
            return ResourceRewardType.Coins;

          case SoftCurrencyType.Resources:
            return ResourceRewardType.Scrap;

          default:
            // A currency type not mapped above is logged and yields -1, which matches no
            // ResourceRewardType member.
            Debug.LogError("ASSERT; unknown reward type: {0}!".Format_(_RewardType));
            return (ResourceRewardType)(-1);
        }
      }
    }
    
    /// <summary>
    /// Hidden when the capped reward is zero, as when the player already holds the maximum. When
    /// the flag is set, it is also hidden when the uncapped share would not fit in the remaining
    /// room.
    /// </summary>
    public override bool ShouldHide()
    {
      return (CalcReward() == 0) || ((_HideWhenRewardIsGreaterThanCapacity) && (CalcBaseReward() > GetMaxPossibleReward()));
    }

    
    public override bool ExecutePurchase()
    {
      GameData.Get().PlayerDataHandler.AddSoftCurrency(CalcSoftCurrencyReward());
      return true;
    }


    /// <summary>
    /// Example: a maximum of 1000 and a fraction of 0.25 give 250. With 900 already held, the room
    /// is 100, so CalcReward returns 100 and the price is for 100.
    /// </summary>
    private int CalcBaseReward()
    {
      return Mathf.RoundToInt(GameData.Get().PlayerDataHandler.MaxSoftCurrency[_RewardType] * _RelativeReward);
    }


    private int CalcReward()
    {
      return Mathf.Min(CalcBaseReward(), GetMaxPossibleReward());
    }


    private SoftCurrency CalcSoftCurrencyReward()
    {
      SoftCurrency sc = new SoftCurrency();
      sc[_RewardType] = CalcReward();
      return sc;
    }


    private int GetMaxPossibleReward()
    {
      PlayerDataHandler playerData = GameData.Get().PlayerDataHandler;
      SoftCurrency maxSoftCurrency = playerData.MaxSoftCurrency;
      return maxSoftCurrency[_RewardType] - playerData.CurrentSoftCurrency[_RewardType];
    }
  }
}
