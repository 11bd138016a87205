namespace Our.UI
{
	using System;
	using UnityEngine;
	
	/// <summary>
	/// Provides association between ui component and a shop item.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class ShopScreenItemButtom : MonoBehaviour
	{
		/// <summary>
		/// Delegate called when a purchase is executed.
		/// </summary>
		public delegate void OnPurchaseExecutedDelegate();

		/// <summary>
		/// The tag used for Debug.Log()
		/// </summary>
		private const string TAG = "ShopScreenItemButtom: ";

		/// <summary>
		/// Component used to retrieve components with ID.
		/// </summary>
		private NewRequiredComponentsWithID _NewComponentsWithID = null;
		/// <summary>
		/// The shop screen item data.
		/// </summary>
		private ShopScreenItemDataGuiBase _ShopScreenItemDataGui = null;

		/// <summary>
		/// Get a reference to the new components with ID.
		/// </summary>
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if(this._NewComponentsWithID == null)
				{
					this._NewComponentsWithID = this.gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return this._NewComponentsWithID;
			}
		}
		
		/// <summary>
		/// Update new components with ID.
		/// </summary>
		private void UpdateComponentsWithID()
		{
		}

		/// <summary>
		/// Get shop item data.
		/// </summary>
		public IShopItem Data
		{
			get
			{
				// This needs a ShopScreenItemDataGuiBase on the same GameObject and a prior Awake
				// or Initialize, which sets the reference.
				return this._ShopScreenItemDataGui.ShopItemData;
			}
		}

		/// <summary>
		/// Initialize the specified indicator.
		/// </summary>
		/// <param name="itemData">Item data.</param>
		public void Initialize(IShopItem itemData)
		{
			// Set data and gui.
			this.UpdateRefences();
			// References are refreshed first because Initialize can run before Awake, for example
			// when the shop rebuilds buttons in edit mode.
			this._ShopScreenItemDataGui.SetData(itemData);

			// Register item button click handler.
			this._ShopScreenItemDataGui._OnItemButtonClicked -= this.OnItemButtonClicked;
			// Removing before adding keeps a single subscription when the shop reuses this button
			// for another item.
			this._ShopScreenItemDataGui._OnItemButtonClicked += this.OnItemButtonClicked;
		}

		/// <summary>
		/// Called on awake.
		/// </summary>
		protected void Awake()
		{
			this.UpdateRefences();
		}

		/// <summary>
		/// Called to update references.
		/// </summary>
		private void UpdateRefences()
		{
			this.UpdateComponentsWithID();
			// This is the same component the shop queries through CheckDataValidity when it picks
			// this button or prefab.
			this._ShopScreenItemDataGui = this.GetComponent<ShopScreenItemDataGuiBase>();
		}

		/// <summary>
		/// Called when item button is clicked.
		/// </summary>
		private void OnItemButtonClicked()
		{
			// The purchase uses whatever item the gui holds at click time, which can change when
			// the shop reuses the button.
			GameData.Get().PurchaseDataHandler.MakePurchase(this._ShopScreenItemDataGui.ShopItemData);
		}
	}
}
