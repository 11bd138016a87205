namespace Our.UI
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Button button.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class ShopScreenCategoryButton : MonoBehaviour
	{
		/// <summary>
		/// The animator controller.
		/// </summary>
		[Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
		{
			/// <summary>
			/// Selected property.
			/// </summary>
			public GUIAnimatorBoolProperty _Selected = new GUIAnimatorBoolProperty("selected");
			/// <summary>
			/// Has new items property.
			/// </summary>
			public GUIAnimatorBoolProperty _HasNewItems = new GUIAnimatorBoolProperty("has_new_items");

			/// <summary>
			/// Registers the animation properties.
			/// </summary>
			protected override void RegisterProperties()
			{
				this.AddProperty(this._Selected);
				this.AddProperty(this._HasNewItems);
			}
		}

		/// <summary>
		/// The tag used for Debug.Log()
		/// </summary>
		private const string TAG = "ShopScreenCategoryButton: ";

		/// <summary>
		/// The animator component identifier.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(Animator), true)]
		protected string _AnimatorComponentID = "animator";
		/// <summary>
		/// The image component identifier.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(Image), true)]
		protected string _ImageComponentID = "image";
		/// <summary>
		/// The text component identifier.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(Text), true)]
		protected string _NewItemsCountTextComponentID = "new_items_count_text";
		/// <summary>
		/// The button component identifier.
		/// </summary>
		[SerializeField, RequiredComponentID(typeof(Button), true)]
		protected string _ButtonComponentID = "button";

		/// <summary>
		/// Animator controller.
		/// </summary>
		[SerializeField]
		private AnimatorController _AnimatorController = new AnimatorController();

		/// <summary>
		/// Animator component.
		/// </summary>
		private Animator _Animator = null;
		/// <summary>
		/// Image component.
		/// </summary>
		private Image _Image = null;
		/// <summary>
		/// Component used to show amount of new items in category.
		/// </summary>
		private Text _NewItemsCountText = null;
		/// <summary>
		/// Button component.
		/// </summary>
		private Button _Button = null;
		/// <summary>
		/// Get a reference to the new components with ID.
		/// </summary>
		private NewRequiredComponentsWithID _NewComponentsWithID = null;

		/// <summary>
		/// Action called when the button button is clicked.
		/// </summary>
		public Action<ShopScreenCategoryButton> _OnButtonClicked = null;

		/// <summary>
		/// Data for the custom button.
		/// </summary>
		[Serializable]
		public class Data
		{
			/// <summary>
			/// Category.
			/// </summary>
			public ShopItemCategory _Category;
			/// <summary>
			/// Category sprite.
			/// </summary>
			public Sprite _Sprite;
			/// <summary>
			/// Show as enabled.
			/// </summary>
			public bool _Enabled = true;
		}

		/// <summary>
		/// Get a reference to the new components with ID.
		/// </summary>
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if(this._NewComponentsWithID == null)
				{
					// Resolved lazily so that a reference exists even when this runs before Awake.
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
			this._Animator = this.NewComponentsWithID.GetRegisteredComponent<Animator>(this._AnimatorComponentID);
			this._Image = this.NewComponentsWithID.GetRegisteredComponent<Image>(this._ImageComponentID);
			this._NewItemsCountText = this.NewComponentsWithID.GetRegisteredComponent<Text>(this._NewItemsCountTextComponentID);
			this._Button = this.NewComponentsWithID.GetRegisteredComponent<Button>(this._ButtonComponentID);
		}
		
		/// <summary>
		/// The button data.
		/// </summary>
		public Data ButtonData { get; private set; }
		
		/// <summary>
		/// Initialize the category button.
		/// </summary>
		/// <param name="buttonData">Button data.</param>
		public void Initialize(Data buttonData)
		{
			// The data object is kept by reference. The sprite and interactable state are copied
			// only here, so later edits to the data show only after the next Initialize.
			this.ButtonData = buttonData;
			this._Image.sprite = this.ButtonData._Sprite;
			// A disabled category is still shown, but it cannot be clicked.
			this._Button.interactable = this.ButtonData._Enabled;
		}
		
		/// <summary>
		/// Set the selection state of the category button.
		/// </summary>
		/// <param name="selected">If set to <c>true</c> set button as selected.</param>
		public void SetSelected(bool selected)
		{
			// A disabled category never changes its selected animation state, whichever category
			// is chosen.
			if(this.ButtonData._Enabled)
			{
				this._AnimatorController._Selected.SetValue(selected);
			}
		}

		/// <summary>
		/// Called when the category is selected.
		/// </summary>
		/// <param name="category">Selected category.</param>
		public void OnSelectedCategory(ShopItemCategory category)
		{
			// Every button whose category matches is selected. If the data list repeats a
			// category, several buttons light up together.
			this.SetSelected(category == this.ButtonData._Category);
		}

		/// <summary>
		/// Sets the amount of new items in category.
		/// </summary>
		/// <param name="newItemsCount">New items count.</param>
		public void SetNewItemsCount(int newItemsCount)
		{
			// Zero is still written out as "0". The has_new_items flag is what separates zero from
			// a positive count.
			this._NewItemsCountText.text = newItemsCount.ToString();
			this._AnimatorController._HasNewItems.SetValue(newItemsCount != 0);
		}

		/// <summary>
		/// Called on awake.
		/// </summary>
		protected void Awake()
		{
			// References must be resolved before the animator controller is initialized and the
			// click listener is added.
			this.UpdateComponentsWithID();

			// Setup animation controller.
			this._AnimatorController.Initialize(this._Animator);
			
			// Setup button handler.
			this._Button.onClick.AddListener(this.OnButtonClicked);
		}
		
		/// <summary>
		/// Called when the button is clicked. Relays to registered actions.
		/// </summary>
		private void OnButtonClicked()
		{
			// This is null until a listener, such as the shop screen, subscribes.
			if(this._OnButtonClicked != null)
			{
				this._OnButtonClicked(this);
			}
		}
	}
}
