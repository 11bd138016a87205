namespace Our.UI
{
	using UnityEngine;
	using UnityEngine.UI;
	
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	/// <summary>
	/// The immediate resource (hard currency, coins or scrap pack) data gui.
	/// </summary>
	public class ShopScreenImmediateResourceDataGui : ShopScreenItemDataGuiBase
	{
		/// <summary>
		/// The tag used for Debug.Log()
		/// </summary>
		private const string TAG = "ShopScreenImmediateResourceDataGui: ";
		
		/// <summary>
		/// The reward text component identifier.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(Text), true)]
		protected string _RewardTextComponentID = "reward_text";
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
		/// Update new components with ID.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			this._RewardText = this.NewComponentsWithID.GetRegisteredComponent<Text>(this._RewardTextComponentID);
			this._BonusIndicatorRoot = this.NewComponentsWithID.GetRegisteredComponent<RectTransform>(this._BonusIndicatorRootID);
			this._BonusIndicatorPercentageText = this.NewComponentsWithID.GetRegisteredComponent<Text>(this._BonusIndicatorPercentageTextID);
			this._BestValueIndicatorRoot = this.NewComponentsWithID.GetRegisteredComponent<RectTransform>(this._BestValueIndicatorRootID);
		}
		
		/// <summary>
		/// Get the data.
		/// </summary>
		public ShopItemImmediateResourceBase ImmediateResourceShopItem
		{
			get
			{
				return this.Data as ShopItemImmediateResourceBase;
			}
		}
		
		/// <summary>
		/// Check if data are valid for this gui component.
		/// </summary>
		/// <returns><c>true</c>, if data validity was checked, <c>false</c> otherwise.</returns>
		/// <param name="data">Data.</param>
		public override bool CheckDataValidity(object data)
		{
			return !(data as ShopItemImmediateResourceBase == null);
		}
		
		/// <summary>
		/// Rebuilds the gui.
		/// </summary>
		protected override void RebuildGUI()
		{
			base.RebuildGUI();
			
			if(Application.isPlaying)
			{	
				this._RewardText.text = ((int)this.ImmediateResourceShopItem.Reward).ToString();
				this.UpdateRewardBonusIndicator();

				bool isBestValue = GameData.Get().DynamicServerDataHandler.IsSKUMarkedAsBestValue(this.ShopItemData.SkuGameCode);
				this._BestValueIndicatorRoot.gameObject.SetActive(isBestValue);
			}
		}
		
		/// <summary>
		/// Called on awake.
		/// </summary>
		protected override void Awake()
		{
			this.UpdateComponentsWithID();
			
			base.Awake();
		}
		
		/// <summary>
		/// Updates the reward bonus indicator with the download bonus.
		/// </summary>
		private void UpdateRewardBonusIndicator()
		{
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
