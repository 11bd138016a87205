/*
 * Indicator for a slot that unlocks at a higher building level. It adds a level label, an optional
 * animator and an optional unlock-info button to the purchase parts in PromotedSlotIndicatorBase.
 * Assigning Level updates the label. Configure forwards to the base, stores the building name and
 * sets the animator's purchase-button flag. Clicking the info button shows a localized warning
 * built from the stored building name and the level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	public class PromotedLevelUpSlotIndicator : PromotedSlotIndicatorBase
	{
		#region members

		private const string TAG = "PromotedLevelUpSlotIndicator: ";

		/// <summary>
		/// These IDs are resolved in Awake. An empty animator or button ID skips that lookup, but
		/// the label is always looked up.
		/// </summary>
		[SerializeField] [RequiredComponentIDAttribute(typeof(Animator), true)] protected string _AnimatorComponentID = "animator";
		[SerializeField][RequiredComponentIDAttribute(typeof(Text), true)] protected string _LevelLabelComponentID = "level_label";
		[SerializeField][RequiredComponentIDAttribute(typeof(Button), true)] protected string _UnlockInfoButtonComponentID = "unlock_info_button";
		private Animator _Animator;  
		private Text _LevelLabel;
		private Button _UnlockInfoButton;    

		[SerializeField] private AnimatorController _AnimatorController = new AnimatorController();
		/// <summary>
		/// Registers a single animator bool, "display_purchase_button", which Configure sets to the
		/// visible flag.
		/// </summary>
		[Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
		{
			public GUIAnimatorBoolProperty _DisplayPurchaseButton = new GUIAnimatorBoolProperty("display_purchase_button");

			protected override void RegisterProperties()
			{
				AddProperty(_DisplayPurchaseButton);
			}
		}

		private int _Level;

		private string _BuildingName;
		
		#endregion

		private void UpdateComponentsWithID()
		{
			if (!String.IsNullOrEmpty(_AnimatorComponentID))
				_Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
			_LevelLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_LevelLabelComponentID);
			if (!String.IsNullOrEmpty(_UnlockInfoButtonComponentID))
				_UnlockInfoButton = NewComponentsWithID.GetRegisteredComponent<Button>(_UnlockInfoButtonComponentID);
		}

		#region public interface

		public int Level { get { return _Level; } set { SetLevel(value); } }

		public void Configure(bool visible, int purchaseCost, string buildingName)
		{
			base.Configure(visible, purchaseCost);

			_BuildingName = buildingName;

			if (_Animator != null)
				_AnimatorController._DisplayPurchaseButton.SetValue(visible);
		}

		#endregion

		#region universal plugin functions

		/// <summary>
		/// Resolves its own components before base.Awake resolves the purchase parts. The animator
		/// controller is initialized, and the button listener added, only when the component was
		/// found.
		/// </summary>
		protected void Awake()
		{
			UpdateComponentsWithID();

			base.Awake();

			if (_Animator != null)
				_AnimatorController.Initialize(_Animator);

			if (_UnlockInfoButton != null)
			{
				_UnlockInfoButton.onClick.AddListener(OnUnlockInfoButtonClicked);
			}
		}

		/// <summary>
		/// The level is always stored; the label is written only if it was resolved.
		/// </summary>
		private void SetLevel(int level)
		{
			_Level = level;
			
			if (_LevelLabel != null)
				_LevelLabel.text = Level.ToString();
		}

		/// <summary>
		/// Uses the building name from the latest Configure call, so the name is empty until
		/// Configure has run.
		/// </summary>
		private void OnUnlockInfoButtonClicked()
		{
			SimpleMessagePopup.Get().ShowWarning(Localisation.Get().GetString("BUILDING_LEVEL_REQUIRED_FOR_SLOR", _BuildingName, Level));
		}

		#endregion
	}
}
