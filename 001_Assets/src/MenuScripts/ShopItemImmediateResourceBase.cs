/*
 * Abstract, serializable base for shop items that give a resource as soon as they are bought. It
 * holds the display data set in the inspector (name, icon, background, category, new flag and sort
 * priority) and exposes it through IShopItem. Subclasses supply the cost and cost type, the reward
 * amount and type, the hide rule and the purchase itself.
 */
using System;
using UnityEngine;

namespace Our
{
  [Serializable]
  public abstract class ShopItemImmediateResourceBase: IShopItem
  {
    private const string TAG = "ShopItemImediateResourceBase: ";
    /// <summary>
    /// The kind of resource a subclass grants; each member has an explicit number.
    /// </summary>
    public enum ResourceRewardType
    {
      HardCurrency = 0,
      Coins = 1,
      Scrap = 2
    }

    [SerializeField]
    private string _ItemName = string.Empty;
    [SerializeField]
    private Sprite _ItemIcon;
    [SerializeField]
    private Sprite _ItemBackground;
    [SerializeField]
    private ShopItemCategory _Category;
    [SerializeField]
    private bool _IsNew;
    [SerializeField]
    private int _SortPriority;

    
    /// <summary>
    /// Defaults to empty; subclasses bound to a store SKU override it.
    /// </summary>
    public virtual string SkuGameCode
    {
      get
      {
        return string.Empty;
      }
    }

    public string ItemName
    {
      get
      {
        return _ItemName;
      }
    }

    public Sprite ItemIcon
    {
      get
      {
        return _ItemIcon;
      }
    }

    public Sprite ItemBackground
    {
      get
      {
        return _ItemBackground;
      }
    }

    public ShopItemCategory ItemCategory
    {
      get
      {
        return _Category;
      }
    }

    public bool IsItemNew
    {
      get
      {
        return _IsNew;
      }
    }

    public abstract float ItemCost
    {
      get;
    }
    
    public abstract ShopItemCostType ItemCostType
    {
      get;
    }
  
    public virtual int BonusPercentage
    {
      get
      {
        return 0;
      }
    }
    
    public abstract float Reward
    {
      get;
    }
    
    public abstract ResourceRewardType RewardType
    {
      get;
    }
    
    /// <summary>
    /// Always null for every item of this base type.
    /// </summary>
    public string OverridePurchaseQuestion
    {
      get
      {
        return null;
      }
    }

    public int SortPriority
    {
      get
      {
        return _SortPriority;
      }
    }


    public abstract bool ShouldHide();
    public abstract bool ExecutePurchase();
  }
}
