/*
 * Shows the details of the selected upgrade or skill on the building screen and runs its upgrade
 * button. Awake finds the components by string ID through NewRequiredComponentsWithID, and Start
 * hooks the button click. Callers either select an ISelectableUI plainly or pass full details,
 * which fill the name, description, cost and button label and store the upgrade callback. Each new
 * selection first clears the panel, so no stale callback stays reachable. Listeners hear about
 * selection changes through _OnSelectionChanged, and the button animator gets one bool per
 * UpgradeState.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace Our.UI
{
	public class BuildingScreenSkillSelection : MonoBehaviour
	{
		public delegate void OnSelectionChangedDelegate(ISelectableUI selectedObject);
		public delegate void OnUpgradeDelegate();
		[Serializable]
		private class ButtonAnimatorControler : GUIAnimatorControllerBase
		{
			public GUIAnimatorBoolProperty _CannotUpgrade = new GUIAnimatorBoolProperty("cannot_upgrade");
			public GUIAnimatorBoolProperty _CanUpgrade = new GUIAnimatorBoolProperty("can_upgrade");
			public GUIAnimatorBoolProperty _AlreadyUpgraded = new GUIAnimatorBoolProperty("already_upgraded");
			public GUIAnimatorBoolProperty _IsUpgrading = new GUIAnimatorBoolProperty("is_upgrading");
			protected override void RegisterProperties()
			{
				base.AddProperty(this._CannotUpgrade);
				base.AddProperty(this._CanUpgrade);
				base.AddProperty(this._AlreadyUpgraded);
				base.AddProperty(this._IsUpgrading);
			}
		}
		/// <summary>
		/// UpdateConfiguration turns this into exactly one true animator bool. Only CanUpgrade
		/// makes the button interactable.
		/// </summary>
		public enum UpgradeState
		{
			CannotUpgrade,
			CanUpgrade,
			AlreadyUpgraded,
			IsUpgrading
		}
		private const string TAG = "BuildingScreenSkillSelection: ";
		private Animator _ButtonAnimator;
		private Text _SelectedSkillNameLabel;
		private Text _SelectedSkillDescriptionLabel;
		private Text _ChangeSkillButtonLabel;
		private Button _ChangeSkillButton;
		private Text _ChangeSkillCostLabel;
		private NewRequiredComponentsWithID _NewComponentsWithID;
		public BuildingScreenSkillSelection.OnSelectionChangedDelegate _OnSelectionChanged;
		private BuildingScreenSkillSelection.OnUpgradeDelegate _OnUpgrade;
		private ISelectableUI _SelectedObject;
		/// <summary>
		/// Each ID names a component registered on NewRequiredComponentsWithID. The button animator
		/// ID may be left empty to run without an animator.
		/// </summary>
		[RequiredComponentIDAttribute(typeof(Animator), true), SerializeField]
		private string _ButtonAnimatorComponentID = "button_animator";
		[RequiredComponentIDAttribute(typeof(Text), true), SerializeField]
		private string _SelectedSkillNameLabelComponentID = "selected_skill_name_label";
		[RequiredComponentIDAttribute(typeof(Text), true), SerializeField]
		private string _SelectedSkillDescriptionLabelComponentID = "selected_skill_description_label";
		[RequiredComponentIDAttribute(typeof(Text), true), SerializeField]
		private string _ChangeSkillButtonLabelComponentID = "change_skill_button_label";
		[RequiredComponentIDAttribute(typeof(Button), true), SerializeField]
		private string _ChangeSkillButtonComponentID = "change_skill_button";
		[RequiredComponentIDAttribute(typeof(Text), true), SerializeField]
		private string _ChangeSkillCostLabelComponentID = "change_skill_cost_label";
		[SerializeField]
		private BuildingScreenSkillSelection.ButtonAnimatorControler _ButtonAnimatorControler = new BuildingScreenSkillSelection.ButtonAnimatorControler();
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				// Created lazily on first access and added to this GameObject if it is not already
				// there.
				if (this._NewComponentsWithID == null)
				{
					this._NewComponentsWithID = base.gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return this._NewComponentsWithID;
			}
		}
		private void UpdateComponentsWithID()
		{
			// An empty or null ID leaves the animator null, which Awake and UpdateConfiguration
			// treat as having no animator. The other IDs are always looked up.
			if (this._ButtonAnimatorComponentID.IsEmptyOrNull())
			{
				this._ButtonAnimator = null;
			}
			else
			{
				this._ButtonAnimator = this.NewComponentsWithID.GetRegisteredComponent<Animator>(this._ButtonAnimatorComponentID);
			}
			this._SelectedSkillNameLabel = this.NewComponentsWithID.GetRegisteredComponent<Text>(this._SelectedSkillNameLabelComponentID);
			this._SelectedSkillDescriptionLabel = this.NewComponentsWithID.GetRegisteredComponent<Text>(this._SelectedSkillDescriptionLabelComponentID);
			this._ChangeSkillButtonLabel = this.NewComponentsWithID.GetRegisteredComponent<Text>(this._ChangeSkillButtonLabelComponentID);
			this._ChangeSkillButton = this.NewComponentsWithID.GetRegisteredComponent<Button>(this._ChangeSkillButtonComponentID);
			this._ChangeSkillCostLabel = this.NewComponentsWithID.GetRegisteredComponent<Text>(this._ChangeSkillCostLabelComponentID);
		}
		public ISelectableUI SelectedObject
		{
			get
			{
				return this._SelectedObject;
			}
			private set
			{
				// The previous object is deselected before the new one is selected, so at most one
				// ISelectableUI shows as selected. Assigning null only deselects.
				if (this._SelectedObject != null)
				{
					this._SelectedObject.SetSelected(false);
				}
				this._SelectedObject = value;
				if (this._SelectedObject != null)
				{
					this._SelectedObject.SetSelected(true);
				}
			}
		}
		public bool IsSelected
		{
			get
			{
				return this.SelectedObject != null;
			}
		}
		public void Select(ISelectableUI newSelectedObject)
		{
			this.Select(newSelectedObject, false);
		}
		private void Select(ISelectableUI newSelectedObject, bool forceUpdate)
		{
			// Selecting the current object again does nothing unless forced. Unselect with nothing
			// selected therefore fires no event.
			if (newSelectedObject != this.SelectedObject || forceUpdate)
			{
				this.ClearGUI();
				this.SelectedObject = newSelectedObject;
				this.OnSelectionChanged();
				return;
			}
		}
		public void Reselect()
		{
			// Forcing clears the panel, calls SetSelected(false) then SetSelected(true) on the
			// same object, and raises the change event even though the selection is unchanged.
			this.Select(this.SelectedObject, true);
		}
		public void Select(ISelectableUI newSelectedObject, string upgradeName, string upgadeDescription, SoftCurrency softCurrencyCost, BuildingScreenSkillSelection.UpgradeState upgradeState, BuildingScreenSkillSelection.OnUpgradeDelegate upgradeCallback, string upgradeButtonLabel)
		{
			// Captured before the setter runs. The panel is always cleared and refilled, but
			// listeners are told only when the selected object actually changed.
			bool flag = newSelectedObject != this.SelectedObject;
			this.ClearGUI();
			this.SelectedObject = newSelectedObject;
			this.UpdateConfiguration(newSelectedObject, upgradeName, upgadeDescription, softCurrencyCost, upgradeState, upgradeCallback, upgradeButtonLabel);
			if (flag)
			{
				this.OnSelectionChanged();
			}
		}
		public void Unselect()
		{
			this.Select(null);
		}
		public void UpdateConfiguration(ISelectableUI newSelectedObject, string upgradeName, string upgadeDescription, SoftCurrency softCurrencyCost, BuildingScreenSkillSelection.UpgradeState upgradeState, BuildingScreenSkillSelection.OnUpgradeDelegate upgradeCallback, string upgradeButtonLabel)
		{
			// Rejects updates meant for an object that is no longer selected, so a late caller
			// cannot overwrite the panel of a newer selection.
			if (newSelectedObject != this.SelectedObject)
			{
				Debug.LogError("BuildingScreenSkillSelection: Cannot update gui: selected object is different from expected object.", base.gameObject);
				return;
			}
			this._SelectedSkillNameLabel.text = upgradeName;
			this._SelectedSkillDescriptionLabel.text = upgadeDescription;
			// The button is interactable only in CanUpgrade with both a callback and a selection.
			// For example, AlreadyUpgraded with a callback still leaves it disabled.
			this._ChangeSkillButton.interactable = (upgradeState == BuildingScreenSkillSelection.UpgradeState.CanUpgrade && upgradeCallback != null && this.SelectedObject != null);
			this._ChangeSkillButtonLabel.text = upgradeButtonLabel;
			this._ChangeSkillCostLabel.text = softCurrencyCost._Coins.ToString();
			this._OnUpgrade = upgradeCallback;
			// Exactly one of the four bools becomes true. For example, IsUpgrading sets
			// _IsUpgrading true and the other three false.
			if (this._ButtonAnimator != null)
			{
				this._ButtonAnimatorControler._CannotUpgrade.SetValue(upgradeState == BuildingScreenSkillSelection.UpgradeState.CannotUpgrade);
				this._ButtonAnimatorControler._CanUpgrade.SetValue(upgradeState == BuildingScreenSkillSelection.UpgradeState.CanUpgrade);
				this._ButtonAnimatorControler._AlreadyUpgraded.SetValue(upgradeState == BuildingScreenSkillSelection.UpgradeState.AlreadyUpgraded);
				this._ButtonAnimatorControler._IsUpgrading.SetValue(upgradeState == BuildingScreenSkillSelection.UpgradeState.IsUpgrading);
			}
		}
		/// <summary>
		/// Convenience form that targets the current selection, so the object check in the full
		/// overload always passes.
		/// </summary>
		public void UpdateConfiguration(string upgradeName, string upgadeDescription, SoftCurrency softCurrencyCost, BuildingScreenSkillSelection.UpgradeState upgradeState, BuildingScreenSkillSelection.OnUpgradeDelegate upgradeCallback, string upgradeButtonLabel)
		{
			this.UpdateConfiguration(this.SelectedObject, upgradeName, upgadeDescription, softCurrencyCost, upgradeState, upgradeCallback, upgradeButtonLabel);
		}
		protected void Awake()
		{
			this.UpdateComponentsWithID();
			// The controller is initialized only when an animator was found, which matches the
			// null check made before its bools are set.
			if (this._ButtonAnimator != null)
			{
				this._ButtonAnimatorControler.Initialize(this._ButtonAnimator);
			}
		}
		protected void Start()
		{
			// Hooked in Start, after Awake has resolved _ChangeSkillButton. The listener reads
			// _OnUpgrade at click time, so it always uses the current callback.
			this._ChangeSkillButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnUpgradeButtonClicked));
		}
		private void ClearGUI()
		{
			this._SelectedSkillNameLabel.text = string.Empty;
			this._SelectedSkillDescriptionLabel.text = string.Empty;
			// Disabling the button and dropping the callback together means a click between
			// selections upgrades nothing.
			this._ChangeSkillButton.interactable = false;
			this._ChangeSkillButtonLabel.text = string.Empty;
			this._ChangeSkillCostLabel.text = 0.ToString();
			this._OnUpgrade = null;
		}
		private void OnSelectionChanged()
		{
			if (this._OnSelectionChanged != null)
			{
				this._OnSelectionChanged(this.SelectedObject);
			}
		}
		private void OnUpgradeButtonClicked()
		{
			if (this._OnUpgrade != null)
			{
				this._OnUpgrade();
			}
		}
	}
}
