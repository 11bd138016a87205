namespace Our.UI
{
	using UnityEngine;
	using UnityEngine.UI;
	
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	/// <summary>
	/// The army surplus data gui.
	/// </summary>
	public class ShopScreenArmySurplusDataGui : ShopScreenItemDataGuiBase
	{
		/// <summary>
		/// The tag used for Debug.Log()
		/// </summary>
		private const string TAG = "ShopScreenArmySurplusDataGui: ";
		
		/// <summary>
		/// Enable debugging to check for internal errors.
		/// </summary>
		private const bool CheckForErrors = true;
		
		/// <summary>
		/// The reward text component identifier.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(Text), true)]
		protected string _RewardTextComponentID = "reward_text";
		/// <summary>
		/// The enable when running parent component identifier.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(Transform), true)]
		protected string _EnableWhenRunningParentComponentID = "enable_when_running_parent";
		/// <summary>
		/// The collecting day text component identifier.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(Text), true)]
		protected string _CollectingDayTextComponentID = "collecting_day_text";
		/// <summary>
		/// The bonus indicator root identifier.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(RectTransform))]
		protected string _BonusIndicatorRootID = "bonus_indicator_root";
		/// <summary>
		/// The bonus indicator percentage text identifier.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(Text))]
		protected string _BonusIndicatorPercentageTextID = "bonus_indicator_percentage";
		/// <summary>
		/// The best value indicator root identifier.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(RectTransform))]
		protected string _BestValueIndicatorRootID = "best_value_indicator_root";
		
		/// <summary>
		/// Reward string.
		/// </summary>
		[SerializeField]
		private LocalisedString _RewardString = new LocalisedString("ARMY_SURPLUS_REWARD");
		/// <summary>
		/// Reward string.
		/// </summary>
		[SerializeField]
		private LocalisedString _CollectingDayString = new LocalisedString("ARMY_SURPLUS_COLLECTING_DAY");
		
		/// <summary>
		/// The root of top the bonus indicator;
		/// </summary>
		protected RectTransform _BonusIndicatorRoot = null;
		
		/// <summary>
		/// Bonus currency gui indicator reference.
		/// </summary>
		protected Text _BonusIndicatorPercentageText = null;
		
		/// <summary>
		/// The root of top the best value indicator;
		/// </summary>
		protected RectTransform _BestValueIndicatorRoot = null;

		/// <summary>
		/// Reward text.
		/// </summary>
		private Text _RewardText = null;
		/// <summary>
		/// Enable when running parent.
		/// </summary>
		private Transform _EnableWhenRunningParent = null;
		/// <summary>
		/// Collecting date text.
		/// </summary>
		private Text _CollectingDayText = null;
		/// <summary>
		/// Last known data state.
		/// </summary>
		private bool _LastIsRunning = false;
		
		/// <summary>
		/// Update new components with ID.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			this._RewardText = this.NewComponentsWithID.GetRegisteredComponent<Text>(this._RewardTextComponentID);
			this._EnableWhenRunningParent = this.NewComponentsWithID.GetRegisteredComponent<Transform>(this._EnableWhenRunningParentComponentID);
			this._CollectingDayText = this.NewComponentsWithID.GetRegisteredComponent<Text>(this._CollectingDayTextComponentID);
			this._BonusIndicatorRoot = this.NewComponentsWithID.GetRegisteredComponent<RectTransform>(this._BonusIndicatorRootID);
			this._BonusIndicatorPercentageText = this.NewComponentsWithID.GetRegisteredComponent<Text>(this._BonusIndicatorPercentageTextID);
			this._BestValueIndicatorRoot = this.NewComponentsWithID.GetRegisteredComponent<RectTransform>(this._BestValueIndicatorRootID);
		}
		
		/// <summary>
		/// Get the data.
		/// </summary>
		public ArmySurplusShopItemDataHandler ArmySurplusShopItemDataHandler
		{
			get
			{
				// This is null when the data is not an ArmySurplusShopItemDataHandler.
				return this.Data as ArmySurplusShopItemDataHandler;
			}
		}
		
		/// <summary>
		/// Check if data are valid for this gui component.
		/// </summary>
		/// <returns><c>true</c>, if data validity was checked, <c>false</c> otherwise.</returns>
		/// <param name="data">Data.</param>
		public override bool CheckDataValidity(object data)
		{
			// Accepts this handler type and any subclass of it. Null data and any other type
			// return false, so the shop uses a different gui for them.
			return !(data as ArmySurplusShopItemDataHandler == null);
		}
		
		/// <summary>
		/// Rebuilds the gui.
		/// </summary>
		protected override void RebuildGUI()
		{
			base.RebuildGUI();
			
			// The data-driven parts run only at play time. In edit mode, for example when rebuilt
			// from the shop screen's context menu, only the base rebuild runs.
			if(Application.isPlaying)
			{	
				this._RewardText.text = this._RewardString.Format(this.ArmySurplusShopItemDataHandler.HCRewardPerDay);
				this._EnableWhenRunningParent.gameObject.SetActive(this.ArmySurplusShopItemDataHandler.IsRunning());
				// The purchase button stays disabled while the item is running, so it cannot be
				// bought again until the run ends.
				this.SetButtonEnabled(!this.ArmySurplusShopItemDataHandler.IsRunning());
				this.UpdateRewardBonusIndicator();

				bool isBestValue = GameData.Get().DynamicServerDataHandler.IsSKUMarkedAsBestValue(this.ShopItemData.SkuGameCode);
				this._BestValueIndicatorRoot.gameObject.SetActive(isBestValue);
				
				// Calling Update here fills in the collecting-day text without waiting a frame. If
				// the running state has changed, Update rebuilds once more. That nested rebuild
				// finds the state already recorded and stops there.
				this.Update();
			}
		}
		
		/// <summary>
		/// Called on awake.
		/// </summary>
		protected void Awake()
		{
			this.UpdateComponentsWithID();
			
			base.Awake();
		}
		
		/// <summary>
		/// Called when updating.
		/// </summary>
		protected void Update()
		{
			bool isRunning = this.ArmySurplusShopItemDataHandler.IsRunning();
			// The gui is rebuilt only when the running state changes, not every frame.
			// _LastIsRunning starts false, so the first Update that sees a running item triggers a
			// rebuild.
			if(isRunning != this._LastIsRunning)
			{
				this._LastIsRunning = isRunning;
				this.RebuildGUI();
			}
			
			if(isRunning)
			{
				// While running, this text is refreshed every frame with the current day and the
				// total days to collect.
				this._CollectingDayText.text = this._CollectingDayString.Format(this.ArmySurplusShopItemDataHandler.CalculateCurrentDay(), this.ArmySurplusShopItemDataHandler.DaysToCollect);
			}
		}
		
		/// <summary>
		/// Updates the reward bonus indicator with the download bonus.
		/// </summary>
		private void UpdateRewardBonusIndicator()
		{
			// A zero or negative bonus hides the indicator. Only a positive value is written to
			// the text.
			if(this.ShopItemData.BonusPercentage > 0)
			{
				this._BonusIndicatorRoot.gameObject.SetActive(true);
				this._BonusIndicatorPercentageText.text = this.ShopItemData.BonusPercentage.ToString() ;
			}
			else
			{
				this._BonusIndicatorRoot.gameObject.SetActive(false);
			}
		}
	}
}
