/*
 * Awake fetches the item button by its component ID and forwards its clicks to the public
 * _OnItemButtonClicked delegate. RebuildGUI redraws the view from Data when it is an IShopItem.
 * Each rebuild destroys the previous cost indicator and creates a new one from the ShopScreen
 * prefab that matches the cost type. The new indicator is placed under the cost indicator parent
 * and given the formatted cost. Subclasses such as the immediate resource gui extend Awake and
 * RebuildGUI and call the base versions.
 */
namespace Our.UI
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Gui of one shop item: name, cost indicator (hard currency or real money) and the item button.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public abstract class ShopScreenItemDataGuiBase : GuiDataComponentBase
	{
		private const string TAG = "ShopScreenItemDataGuiBase: ";

		public delegate void OnItemButtonClickedDelegate();

		[SerializeField, RequiredComponentID(typeof(Button))]
		protected string _ItemButtonComponentID = "item_button";
		[SerializeField, RequiredComponentID(typeof(Text), true)]
		protected string _ItemNameTextComponentID = "item_name_text";
		[SerializeField, RequiredComponentID(typeof(Transform))]
		protected string _CostIndicatorParentComponentID = "cost_indicator_parent";

		public OnItemButtonClickedDelegate _OnItemButtonClicked;

		private Button _ItemButton = null;
		private ShopScreen.ICostIndicator _CostIndicator = null;

		/// <summary>
		/// Null when Data is not an IShopItem, which RebuildGUI treats as nothing to draw.
		/// </summary>
		public IShopItem ShopItemData
		{
			get
			{
				return this.Data as IShopItem;
			}
		}

		protected void SetButtonEnabled(bool enabled)
		{
			this._ItemButton.interactable = enabled;
		}

		protected override void Awake()
		{
			base.Awake();

			this._ItemButton = this.NewComponentsWithID.GetRegisteredComponent<Button>(this._ItemButtonComponentID);
			this._ItemButton.onClick.AddListener(this.OnItemButtonClicked);
		}

		protected override void RebuildGUI()
		{
			IShopItem item = this.ShopItemData;
			if(item == null)
			{
				return;
			}

			Text itemNameText = this.NewComponentsWithID.GetRegisteredComponent<Text>(this._ItemNameTextComponentID);
			// The null check lets a view without a name text still build its cost indicator.
			if(itemNameText != null)
			{
				itemNameText.text = item.ItemName;
			}

			// Destroying the old indicator first keeps one indicator per item across rebuilds
			// instead of stacking copies under the parent.
			if(this._CostIndicator != null)
			{
				Object.Destroy(this._CostIndicator.gameObject);
			}

			ShopScreen shopScreen = ShopScreen.Get();
			// Every cost type other than HardCurrency uses the money prefab.
			Component prefab = (item.ItemCostType == ShopItemCostType.HardCurrency) ? (Component)shopScreen.HardCurrencyCostIndicatorPrefab : shopScreen.MoneyCostIndicatorPrefab;
			GameObject indicator = Object.Instantiate(prefab.gameObject);
			indicator.transform.SetParent(this.NewComponentsWithID.GetRegisteredComponent<Transform>(this._CostIndicatorParentComponentID), false);

			this._CostIndicator = indicator.GetComponent<ShopScreen.ICostIndicator>();
			// Hard currency shows the plain number, such as 50, while money shows two decimals
			// followed by the symbol, so 4.99 with a symbol of $ gives 4.99$.
			this._CostIndicator.SetValue((item.ItemCostType == ShopItemCostType.HardCurrency) ? item.ItemCost.ToString() : item.ItemCost.ToString("0.00") + shopScreen.RealCurrencySymbol);
		}

		private void OnItemButtonClicked()
		{
			if(this._OnItemButtonClicked != null)
			{
				this._OnItemButtonClicked();
			}
		}
	}
}
