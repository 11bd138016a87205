/*
 * Base component for slot indicators. In Awake it resolves the purchase button, the cost label and
 * the purchase-part parent by ID, then hooks the button click. Configure shows or hides the
 * purchase part and writes the cost. Clicks are passed on through the public
 * _OnPurchaseSlotButtonClicked delegate, which the indicator list subscribes to. Subclasses
 * resolve their own components first and then call this Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(DynamicScreenComponent))]
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class PromotedSlotIndicatorBase : ScreenComponentBase
	{
		#region members
		private const string TAG = "PromotedSlotIndicatorBase: ";

		/// <summary>
		/// Each ID is optional: an empty string leaves its field null, and the matching Configure
		/// or Awake step is skipped.
		/// </summary>
		[SerializeField][RequiredComponentIDAttribute(typeof(Button), true)] protected string _PurchaseSlotButtonComponentID = "purchase_slot_button";
		[SerializeField][RequiredComponentIDAttribute(typeof(Text), true)] protected string _PurchaseSlotCostHCLabelComponentID = "purchase_slot_cost_hc_label";
		[SerializeField][RequiredComponentIDAttribute(typeof(Transform), true)] protected string _PurchaseSlotParentComponentID = "purchase_slot_parent";
		private Button _PurchaseSlotButton;
		private Text _PurchaseSlotCostHCLabel;
		private Transform _PurchaseSlotParent;

		public OnPurchaseSlotButtonClickedDelegate _OnPurchaseSlotButtonClicked;
		
		#endregion

		private void UpdateComponentsWithID()
		{
			if (!String.IsNullOrEmpty(_PurchaseSlotButtonComponentID))
				_PurchaseSlotButton = NewComponentsWithID.GetRegisteredComponent<Button>(_PurchaseSlotButtonComponentID);
			if (!String.IsNullOrEmpty(_PurchaseSlotCostHCLabelComponentID))
				_PurchaseSlotCostHCLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_PurchaseSlotCostHCLabelComponentID);
			if (!String.IsNullOrEmpty(_PurchaseSlotParentComponentID))
				_PurchaseSlotParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_PurchaseSlotParentComponentID);
		}

		#region public interface

		/// <summary>
		/// The cost text is written even when the purchase part is hidden, so hidden indicators
		/// keep whatever cost they last received.
		/// </summary>
		protected virtual void Configure(bool visible, int purchaseCost)
		{
			if (_PurchaseSlotParent != null)
				_PurchaseSlotParent.gameObject.SetActive(visible);

			if (_PurchaseSlotCostHCLabel != null)
				_PurchaseSlotCostHCLabel.text = purchaseCost.ToString();
		}
		
		#endregion



		#region universal plugin functions

		protected void Awake()
		{
			UpdateComponentsWithID();

			base.Awake();

			if (_PurchaseSlotButton != null)
				_PurchaseSlotButton.onClick.AddListener(OnPurchaseSlotButtonClicked);
		}

		/// <summary>
		/// With no subscriber, a click does nothing.
		/// </summary>
		private void OnPurchaseSlotButtonClicked()
		{
			if (_OnPurchaseSlotButtonClicked != null)
				_OnPurchaseSlotButtonClicked();
		}

		#endregion

		#region delegates

		public delegate void OnPurchaseSlotButtonClickedDelegate();

		#endregion
	}
}
