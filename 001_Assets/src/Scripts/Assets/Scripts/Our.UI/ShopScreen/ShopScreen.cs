namespace Our.UI
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Shop screen.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class ShopScreen : BaseUnityUIScreen, IRestrictiveScreen
	{
		/// <summary>
		/// The tag used for Debug.Log()
		/// </summary>
		private const string TAG = "ShopScreen: ";

		/// <summary>
		/// Cached reference.
		/// </summary>
		private static ShopScreen _Instance = null;

		/// <summary>
		/// List of close screen buttons.
		/// </summary>
		private List<Button> _CloseScreenButtons = null;
		/// <summary>
		/// Get a reference to the item buttons parent.
		/// </summary>
		private Transform _ItemButtonsParent = null;
		/// <summary>
		/// Get a reference to the category buttons parent.
		/// </summary>
		private Transform _CategoryButtonsParent = null;
		/// <summary>
		/// Get a reference to the scroll rect with items.
		/// </summary>
		private ScrollRect _ScrollRectWithItems = null;
		/// <summary>
		/// Component used to retrieve components with ID.
		/// </summary>
		private NewRequiredComponentsWithID _NewComponentsWithID = null;

		/// <summary>
		/// The Close Screen Button component id.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(Button), true)]
		protected string _CloseScreenButtonComponentID = "close_screen_button";
		/// <summary>
		/// The Item Buttons Parent component id.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(Transform), true)]
		protected string _ItemButtonsParentComponentID = "item_buttons_parent";
		/// <summary>
		/// The Category Buttons Parent component id.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(Transform), true)]
		protected string _CategoryButtonsParentComponentID = "category_buttons_parent";
		/// <summary>
		/// The Scroll Rect With Items component id.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(ScrollRect), true)]
		protected string _ScrollRectWithItemsComponentID = "scroll_rect_with_items";

		/// <summary>
		/// The money cost indicator prefab.
		/// </summary>
		[SerializeField]
		private ShopScreenMoneyCostIndicator _MoneyCostIndicatorPrefab = null;
		/// <summary>
		/// The hard currency cost indicator prefab.
		/// </summary>
		[SerializeField]
		private ShopScreenHardCurrencyCostIndicator _HardCurrencyCostIndicatorPrefab = null;

		/// <summary>
		/// The data for shop items using hard currency to be bought with real currency.
		/// </summary>
		[SerializeField]
		private List<ShopItemHCForMoney> _ItemDataHCForMoney = new List<ShopItemHCForMoney>();
		/// <summary>
		/// The data for shop items using soft currency to be bought with hard currency.
		/// </summary>
		[SerializeField]
		private List<ShopItemRelativeSCForHC> _ItemDataRelativeSCForHC = new List<ShopItemRelativeSCForHC>();
		/// <summary>
		/// List of all different shop item buttons.
		/// </summary>
		[SerializeField]
		private List<ShopScreenItemButtom> _ItemPrefabs = null;
		/// <summary>
		/// Symbol used for real currency.
		/// </summary>
		[SerializeField]
		private string _RealCurrencySymbol = "€";

		/// <summary>
		/// Prefab category button.
		/// </summary>
		[SerializeField]
		private ShopScreenCategoryButton _CategoryButtonPrefab = null;
		/// <summary>
		/// List of category buttons data.
		/// </summary>
		[SerializeField]
		private List<ShopScreenCategoryButton.Data> _ShopScreenCategoryButtonsData = new List<ShopScreenCategoryButton.Data>();
		/// <summary>
		/// The indicator buttons.
		/// </summary>
		[HideInInspector, SerializeField]
		private List<ShopScreenItemButtom> _ItemButtons = new List<ShopScreenItemButtom>();

		/// <summary>
		/// The category buttons.
		/// </summary>
		[SerializeField, HideInInspector]
		private List<ShopScreenCategoryButton> _CategoryButtons = new List<ShopScreenCategoryButton>();

		/// <summary>
		/// Current category.
		/// </summary>
		private ShopItemCategory _CurrentCategory;

		/// <summary>
		/// Get a reference to the new components with ID.
		/// </summary>
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				// Resolved lazily so that calls made before Awake, or from the editor context
				// menus, still get a reference. The result is cached after the first lookup.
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
			// This uses the plural lookup, so several buttons can share the close ID. Awake wires
			// every one of them to the close handler.
			this._CloseScreenButtons = this.NewComponentsWithID.GetRegisteredComponents<Button>(this._CloseScreenButtonComponentID);
			this._ItemButtonsParent = this.NewComponentsWithID.GetRegisteredComponent<Transform>(this._ItemButtonsParentComponentID);
			this._CategoryButtonsParent = this.NewComponentsWithID.GetRegisteredComponent<Transform>(this._CategoryButtonsParentComponentID);
			this._ScrollRectWithItems = this.NewComponentsWithID.GetRegisteredComponent<ScrollRect>(this._ScrollRectWithItemsComponentID);
		}

		/// <summary>
		/// Get money indicator prefab.
		/// </summary>
		public ShopScreenMoneyCostIndicator MoneyCostIndicatorPrefab
		{
			get
			{
				return _MoneyCostIndicatorPrefab;
			}
		}
		/// <summary>
		/// Get hard currency indicator prefab.
		/// </summary>
		public ShopScreenHardCurrencyCostIndicator HardCurrencyCostIndicatorPrefab
		{
			get
			{
				return _HardCurrencyCostIndicatorPrefab;
			}
		}
		/// <summary>
		/// Get symbol used for real currency.
		/// </summary>
		public string RealCurrencySymbol
		{
			get
			{
				return this._RealCurrencySymbol;
			}
		}

		/// <summary>
		/// Get a reference to the cached instance.
		/// </summary>
		/// <returns>The instance.</returns>
		public static ShopScreen Get()
		{
			return _Instance;
		}

		/// <summary>
		/// Update instances of item buttons. This method is also made in a way to be called from editor. e.g Creation of new button buttons or removal of old.
		/// </summary>
		[ContextMenu("Update Item Button Instances")]
		protected void UpdateItemButtonInstances()
		{
			// The army surplus item comes from GameData rather than from the serialized lists.
			// GameData must therefore be available whenever this runs, including from the context
			// menu.
			PurchaseDataHandler purchaseDataHandler = GameData.Get ().PurchaseDataHandler;

			// Remove buttons not present in sequence.
			this._ItemButtons.RemoveAll(i => i == null);

			// Update instances.
			int buttonIndex = 0;
			// Each item takes the next slot, so buttonIndex ends as the number of buttons in use.
			// For example, 3 HC-for-money items, 2 SC-for-HC items and the army surplus item fill
			// slots 0 to 5 and leave buttonIndex at 6. Any buttons from index 6 on are then
			// destroyed.
			for(int i = 0; i < this._ItemDataHCForMoney.Count; i++)
			{
				InitializeIndicatorButton(buttonIndex++, this._ItemDataHCForMoney[i]);
			}
			for(int i = 0; i < this._ItemDataRelativeSCForHC.Count; i++)
			{
				InitializeIndicatorButton(buttonIndex++, this._ItemDataRelativeSCForHC[i]);
			}

			InitializeIndicatorButton(buttonIndex++, purchaseDataHandler._ArmySurplusShopItemDataHandler);

			// Remove ununusable buttons.
			while(this._ItemButtons.Count > buttonIndex) 
			{
				// Destroy is deferred and cannot be used in edit mode, so the editor path uses
				// DestroyImmediate. The list entry is removed in both cases, so the count drops
				// even while a deferred object still exists.
				if(Application.isPlaying)
				{
					GameObject.Destroy(this._ItemButtons.Last().gameObject);
				}
				else
				{
					GameObject.DestroyImmediate(this._ItemButtons.Last().gameObject);
				}
				this._ItemButtons.RemoveLast();
			}

			// Sort
			this._ItemButtons.Sort(CompareShopItemButtons);

			// Update order.
			for(int i = 0; i < this._ItemButtons.Count ; i++)
			{
				// Sibling order is reapplied after sorting so the layout follows the list.
				// List.Sort is not stable, so buttons with equal priority may change places
				// between updates.
				this._ItemButtons[i].transform.SetSiblingIndex(i);
			}
		}

		/// <summary>
		/// Compare two indicator buttons. Returns -1 if lhs have higher priority, 0 if equal and 1 if rhs have higher priority.
		/// </summary>
		/// <param name="lhs">Lhs.</param>
		/// <param name="rhs">Rhs.</param>
		private static int CompareShopItemButtons(ShopScreenItemButtom lhs, ShopScreenItemButtom rhs)
		{
			// The negated difference sorts by descending SortPriority. For priorities 10 and 3
			// this gives -(10 - 3) = -7, so the button with 10 comes first.
			return -(lhs.Data.SortPriority - rhs.Data.SortPriority);
		}

		/// <summary>
		/// Initialize an indicator button.
		/// </summary>
		/// <param name="indicatorIndex">Index to initialize the indicator button.</param>
		/// <param name="shopScreenItem">Shop screen item to initialize with.</param>
		private void InitializeIndicatorButton(int indicatorIndex, IShopItem shopScreenItem)
		{
			ShopScreenItemButtom indicatorButton = null;

			// Find an existing one to reuse.
			for(int i = indicatorIndex; indicatorButton == null && i < this._ItemButtons.Count ; i++)
			{
				// The search starts at indicatorIndex, so buttons already claimed by earlier slots
				// are never taken again. A match means the button's gui accepts this kind of item,
				// not that it shows the same item.
				if(this._ItemButtons[i].GetComponent<ShopScreenItemDataGuiBase>().CheckDataValidity(shopScreenItem))
				{
					indicatorButton = this._ItemButtons[i];

					// Ensure indicator buttons are sorted. only first 'indicatorCount' buttons are used.
					if(i != indicatorIndex)
					{
						// Moving the match into this slot keeps the claimed buttons at the front
						// of the list. The removal loop in UpdateItemButtonInstances relies on
						// that when it trims the tail.
						this._ItemButtons.RemoveAt(i);
						this._ItemButtons.Insert(indicatorIndex, indicatorButton);
					}
				}
			}
			
			// Or create a new one.
			if(indicatorButton == null)
			{
				GameObject indicatorButtonPrefab = null;
				// The first prefab whose gui accepts the item is used, so the order of
				// _ItemPrefabs decides between prefabs that accept the same item type.
				for(int i = 0; indicatorButtonPrefab == null && i < this._ItemPrefabs.Count; i++)
				{
					if(this._ItemPrefabs[i].GetComponent<ShopScreenItemDataGuiBase>().CheckDataValidity(shopScreenItem))
					{
						indicatorButtonPrefab = this._ItemPrefabs[i].gameObject;
					}
				}

				GameObject indicatorButtonInst = OurPrefabUtils.Instatiate(indicatorButtonPrefab) as GameObject;
				indicatorButton = indicatorButtonInst.GetComponent<ShopScreenItemButtom>();
				// The new button is inserted, not appended. Unclaimed buttons shift past it and
				// can still be reused by later slots or trimmed.
				this._ItemButtons.Insert(indicatorIndex, indicatorButton);
			}
			
			// Setup.
			indicatorButton.transform.SetParent(this._ItemButtonsParent, false);
			// Keeps the child order in step with the list during the update. The final order is
			// applied after sorting.
			indicatorButton.transform.SetSiblingIndex(indicatorIndex);
			indicatorButton.Initialize(shopScreenItem);
		}

		/// <summary>
		/// Update instances of button buttons. This method is also made in a way to be called from editor. e.g Creation of new button buttons or removal of old.
		/// </summary>
		[ContextMenu("Update Category Button Instances")]
		protected void UpdateCategoryButtonInstances()
		{
			// Remove buttons not present in sequence.
			this._CategoryButtons.RemoveAll(i => i == null);

			// Update instances.
			for(int i = 0; i < this._ShopScreenCategoryButtonsData.Count; i++)
			{
				// Buttons are matched to data by position only. Data entry i always goes to button
				// i, and a button is created when the list is too short.
				if(this._CategoryButtons.Count <= i)
				{
					GameObject go = OurPrefabUtils.Instatiate(this._CategoryButtonPrefab.gameObject) as GameObject;
					ShopScreenCategoryButton component = go.GetComponent<ShopScreenCategoryButton>();
					this._CategoryButtons.Insert(i, component);
				}

				ShopScreenCategoryButton button = this._CategoryButtons[i];
				button.transform.SetParent(this._CategoryButtonsParent, false);
				button.transform.SetSiblingIndex(i);
				button.Initialize(this._ShopScreenCategoryButtonsData[i]);

				// Removing before adding leaves exactly one subscription. This matters when this
				// method runs again on existing buttons, for example from the context menu after
				// Awake.
				button._OnButtonClicked -= this.OnCategoryButtonClicked;
				button._OnButtonClicked += this.OnCategoryButtonClicked;
			}

			// Remove ununusable buttons.
			while(this._CategoryButtons.Count > this._ShopScreenCategoryButtonsData.Count) 
			{
				if(Application.isPlaying)
				{
					GameObject.Destroy(this._CategoryButtons.Last().gameObject);
				}
				else
				{
					GameObject.DestroyImmediate(this._CategoryButtons.Last().gameObject);
				}
				this._CategoryButtons.RemoveLast();
			}	
		}

		/// <summary>
		/// Called on awake.
		/// </summary>
		protected override void Awake()
		{
			// Set / validate instance reference.
			if(_Instance == null)
			{
				// The first instance wins. A duplicate logs an error and returns before
				// base.Awake, so it gets no component references and no buttons.
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + this.gameObject.name);
				return;
			}

			// References are resolved first because the close buttons and both button parents are
			// used by the steps below.
			this.UpdateComponentsWithID();

			base.Awake();

			// Setup close button.
			this._CloseScreenButtons.ForEach(b => b.onClick.AddListener(this.OnCloseScreenButtonClicked));

			// Setup item buttons.
			this.UpdateItemButtonInstances();

			// Setup category buttons.
			this.UpdateCategoryButtonInstances();
		}

		/// <summary>
		/// Called when becoming visible.
		/// </summary>
		protected override void OnBecameVisible()
		{
			// Items are rebuilt every time the screen is shown, then Resources is selected. The
			// new-item counts are taken after the rebuild so they reflect the current buttons.
			base.OnBecameVisible();
			this.UpdateItemButtonInstances();
			this.SwitchCategory(ShopItemCategory.Resources);
			this.UpdateNewItemsCounts();

			// This subscription is removed in OnBecameInvisible. Shown and hidden calls must stay
			// paired, or the handler runs once per extra subscription.
			GameData.Get().PurchaseDataHandler._OnPurchaseExecuted += this.OnPurchaseExecuted;
		}

		/// <summary>
		/// Called when becoming invisible.
		/// </summary>
		protected override void OnBecameInvisible()
		{
			base.OnBecameInvisible();
			GameData.Get().PurchaseDataHandler._OnPurchaseExecuted -= this.OnPurchaseExecuted;
		}

		/// <summary>
		/// Switch category.
		/// </summary>
		/// <param name="category">Category.</param>
		protected void SwitchCategory(ShopItemCategory category)
		{
			this._CurrentCategory = category;
			this.UpdateButtonVisibility();

			// Scroll to 0.
			this._ScrollRectWithItems.StopMovement();
			// Movement is stopped first so scroll inertia cannot carry the view away from the left
			// edge after the reset.
			this._ScrollRectWithItems.horizontalNormalizedPosition = 0f;

			// Inform buttons.
			for(int i = 0; i < this._CategoryButtons.Count; i++)
			{
				this._CategoryButtons[i].OnSelectedCategory(category);
			}
		}

		/// <summary>
		/// Updates the button visibility.
		/// </summary>
		protected void UpdateButtonVisibility()
		{
			for(int i = 0; i < this._ItemButtons.Count; i++)
			{
				// A button is shown only when its category is the current one and its item is not
				// hidden.
				this._ItemButtons[i].gameObject.SetActive(this._ItemButtons[i].Data.ItemCategory == this._CurrentCategory && !this._ItemButtons[i].Data.ShouldHide());
			}
		}

		/// <summary>
		/// Updates new items count.
		/// </summary>
		protected void UpdateNewItemsCounts()
		{
			for(int i = 0; i < this._CategoryButtons.Count; i++)
			{
				// This counts every item button, including those ShouldHide would hide, because
				// only IsItemNew and the category are checked.
				int newItemsInCategory = this._ItemButtons.CalculateCount(itemButton => 	itemButton.Data.IsItemNew && 
				                                                         				itemButton.Data.ItemCategory == this._CategoryButtons[i].ButtonData._Category);
				this._CategoryButtons[i].SetNewItemsCount(newItemsInCategory);
			}
		}

		/// <summary>
		/// Event handler for a close screen button being clicked.
		/// </summary>
		private void OnCloseScreenButtonClicked()
		{
			this.CloseScreen();
		}

		/// <summary>
		/// Event handler for a category button being clicked.
		/// </summary>
		/// <param name="button">Category button that was clicked.</param>
		private void OnCategoryButtonClicked(ShopScreenCategoryButton button)
		{
			this.SwitchCategory(button.ButtonData._Category);
		}

		/// <summary>
		/// Called when purchase is executed.
		/// </summary>
		private void OnPurchaseExecuted()
		{
			// After a purchase only visibility is refreshed. Sort order and new-item counts are
			// updated the next time the screen is shown.
			UpdateButtonVisibility();
		}

		/// <summary>
		/// Cost indicator.
		/// </summary>
		public interface ICostIndicator
		{
			/// <summary>
			/// GameObject of the indicator button.
			/// </summary>
			GameObject gameObject{get;}
			/// <summary>
			/// Set the value.
			/// </summary>
			/// <param name="value">Value.</param>
			void SetValue(string value);
		}
	}
}
