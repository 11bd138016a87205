/*
 * Shop item sold for real money that grants hard currency. Cost, bonus percentage and reward are
 * read from the IAP SKU data for the serialized SKU code on every access. The item is never
 * hidden.
 */
using System;
using UnityEngine;

namespace Our
{
  [Serializable]
  public class ShopItemHCForMoney: ShopItemImmediateResourceBase
  {
    private const string TAG = "ShopItemHCForMoney: ";
    /// <summary>
    /// Key into IAPManager's SKU data; every SKU-based property looks up its entry by this code.
    /// </summary>
    [SerializeField]
    private string _SkuGameCode = string.Empty;


    public override string SkuGameCode
    {
      get
      {
        return _SkuGameCode;
      }
    }
    
    public override float ItemCost
    {
      get
      {
        return IAPManager.Get().SkuData.GetSKUItem(SkuGameCode)._DefaultRealMoneyCost;
      }
    }
    
    public override ShopItemCostType ItemCostType
    {
      get
      {
        return ShopItemCostType.RealMoney;
      }
    }
  
    public override int BonusPercentage
    {
      get
      {
        return IAPManager.Get().SkuData.GetSKUItem(SkuGameCode).BonusPercentage;
      }
    }
    
    public override float Reward
    {
      get
      {
          return IAPManager.Get().SkuData.GetSKUItem(SkuGameCode).FullHardCurrencyReward;
      }
    }
    
    public override ResourceRewardType RewardType
    {
      get
      {
        return ResourceRewardType.HardCurrency;
      }
    }


    public override bool ShouldHide()
    {
      return false;
    }

    
    public override bool ExecutePurchase()
    {
      // Reward is a float, and the int cast truncates it, so 120.9 becomes 120. The purchase
      // always reports success.
      GameData.Get().PlayerDataHandler.AddHardCurrency((int)Reward);
      return true;
    }
  }
}
