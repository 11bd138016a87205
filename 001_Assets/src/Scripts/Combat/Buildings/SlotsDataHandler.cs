/*
 * Tracks how many premium slots have been bought for an object with level-based slots, and adds
 * them to the slot count for its level. Initialize must run first. It stores the slot data source,
 * the premium slot limits, the save key base and a change callback, then loads the saved count
 * from GameSaveController under "<base>/PremiumSlots", defaulting to 0. A purchase is handed to
 * GamePurchaseManager with the cost for the current count. ExecutePurchasePremiumSlot is passed as
 * the callback: it checks the limit again, raises and saves the count, invokes the change callback
 * and logs the event.
 */
using UnityEngine;

namespace Our
{
  public class SlotsDataHandler
  {
    public delegate void OnUnlockedPremiumSlotsChangedDelegate();

    private const string TAG = "SlotsDataHandler: ";

    public SlotsDataHandler.OnUnlockedPremiumSlotsChangedDelegate _OnUnlockedPremiumSlotsChanged;

    private BuildingDataHandlerBase.PremiumSlotData _PremiumSlotData;

    private string _SaveKeyBase;

    public int UnlockedPremiumSlots
    {
      get;
      private set;
    }

    public IGameDataWithSlots GameDataWithSlots
    {
      get;
      private set;
    }

    public void Initialize(IGameDataWithSlots gameDataWithSlots, BuildingDataHandlerBase.PremiumSlotData premiumSlotData, string saveKeyBase, SlotsDataHandler.OnUnlockedPremiumSlotsChangedDelegate onUnlockedPremiumSlotsChanged)
    {
      this.GameDataWithSlots = gameDataWithSlots;
      this._PremiumSlotData = premiumSlotData;
      this._SaveKeyBase = saveKeyBase;
      this._OnUnlockedPremiumSlotsChanged = onUnlockedPremiumSlotsChanged;
      this.UnlockedPremiumSlots = GameSaveController.Get().GetInt(this.GetUnlockedPremiumSlotsSaveKey(), 0);
    }

    public int GetRemainingPremiumSlotsForPurchase()
    {
      // Example: 3 premium slots in total with 1 unlocked leaves 2 to buy.
      return this._PremiumSlotData.PremiumSlotCount - this.UnlockedPremiumSlots;
    }

    public int GetSlotsCountForLevel(int level)
    {
      // Premium slots stack on top of any level's base count: a level giving 4 slots with 2
      // premium slots unlocked yields 6.
      return this.GameDataWithSlots.GetNumberOfSlotsForLevel(level) + this.UnlockedPremiumSlots;
    }

    public int GetEffectiveLevelForSlotCount()
    {
      return this.GameDataWithSlots.CurrentLevel;
    }

    public int GetCurrentSlotCount()
    {
      return this.GameDataWithSlots.GetNumberOfSlotsForLevel(this.GetEffectiveLevelForSlotCount()) + this.UnlockedPremiumSlots;
    }

    public int GetPurchasePremiumSlotCost()
    {
      // The cost lookup is given the number of slots already unlocked, so each purchase can be
      // priced differently.
      return this._PremiumSlotData.GetPremiumSlotCostHC(this.UnlockedPremiumSlots);
    }

    public bool CanPurchasePremiumSlot()
    {
      return this.UnlockedPremiumSlots < this._PremiumSlotData.PremiumSlotCount;
    }

    public void PurchasePremiumSlot(GamePurchaseManager.PurchaseForHardCurrencyConfiguration purchasePremiumSlotConfiguration)
    {
      // Returning early means no hard-currency purchase starts once every premium slot is
      // unlocked.
      if (!this.CanPurchasePremiumSlot())
      {
        return;
      }
      GamePurchaseManager.Get().PurchaseForHardCurrency(purchasePremiumSlotConfiguration, new BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration(this.GetPurchasePremiumSlotCost()), new GamePurchaseManager.ExecutePurchaseDelegate(this.ExecutePurchasePremiumSlot));
    }

    public void PurchasePremiumSlot()
    {
      this.PurchasePremiumSlot(this.GameDataWithSlots.PurchasePremiumSlotConfiguration);
    }

    private bool ExecutePurchasePremiumSlot()
    {
      // The limit is checked again because this runs as the callback handed to the purchase
      // manager; returning false reports that nothing was executed.
      bool flag = this.CanPurchasePremiumSlot();
      if (flag)
      {
        this.UnlockedPremiumSlots++;
        // Saved immediately under the same key Initialize reads, so the count survives a reload.
        GameSaveController.Get().SetInt(this.GetUnlockedPremiumSlotsSaveKey(), this.UnlockedPremiumSlots);
        if (this._OnUnlockedPremiumSlotsChanged != null)
        {
          this._OnUnlockedPremiumSlotsChanged();
        }
        GameplayEventLogger.Get().SendPremiumSlotPurchased();
      }
      return flag;
    }

    private string GetUnlockedPremiumSlotsSaveKey()
    {
      return "{0}/PremiumSlots".Format_(this._SaveKeyBase);
    }
  }
}
