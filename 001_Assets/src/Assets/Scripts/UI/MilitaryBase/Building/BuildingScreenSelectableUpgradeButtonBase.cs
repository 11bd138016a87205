/*
 * Base for selectable upgrade buttons on the building screen. A UI Button click is forwarded to a
 * click delegate and then to the selection callback, while the four Set methods drive an Animator
 * through bool parameters plus a shared state-changed trigger. Derived classes supply the
 * AnimatorConfig, whose parameter names are hashed once in Awake, so Set calls rely on Awake
 * having run. Each Set call does nothing while the object is inactive in the hierarchy, so callers
 * must re-apply state once it is active again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace Our.UI
{
	public abstract class BuildingScreenSelectableUpgradeButtonBase : MonoBehaviour, ISelectableUI
	{
		public delegate void OnClickedDelegate(BuildingScreenSelectableUpgradeButtonBase upgradeButton);
		private const string TAG = "BuildingScreenSelectableUpgradeButtonBase: ";
		public BuildingScreenSelectableUpgradeButtonBase.OnClickedDelegate _OnClicked;
		[SerializeField]
		protected Animator _Animator;
		[SerializeField]
		protected Button _Button;
		/// <summary>
		/// Derived classes must return the same instance on every access, because Awake writes the
		/// hashes into it and the Set methods read them back.
		/// </summary>
		protected abstract BuildingScreenSelectableUpgradeButtonBase.AnimatorConfigBase AnimatorConfig
		{
			get;
		}
		public OnSetSelectedUIDelegate OnSetSelectedUI
		{
			get;
			set;
		}
		public virtual void SetSelected(bool selected)
		{
			// Animator parameters are not touched on an inactive object, so a hidden button does
			// not keep this change.
			if (!base.gameObject.activeInHierarchy)
			{
				return;
			}
			this._Animator.SetBool(this.AnimatorConfig._SelectedBoolNameHash, selected);
			// Setting the trigger after the bool makes the Animator react to the new value. The
			// other Set methods follow the same bool-then-trigger order.
			this._Animator.SetTrigger(this.AnimatorConfig._StateChangedTriggerNameHash);
		}
		public void SetUpgradeActive(bool active)
		{
			if (!base.gameObject.activeInHierarchy)
			{
				return;
			}
			this._Animator.SetBool(this.AnimatorConfig._ActiveBoolNameHash, active);
			this._Animator.SetTrigger(this.AnimatorConfig._StateChangedTriggerNameHash);
		}
		public void SetUpgradeAvailable(bool available)
		{
			if (!base.gameObject.activeInHierarchy)
			{
				return;
			}
			this._Animator.SetBool(this.AnimatorConfig._AvailableBoolNameHash, available);
			this._Animator.SetTrigger(this.AnimatorConfig._StateChangedTriggerNameHash);
		}
		public void SetUpgradeLocked(bool locked)
		{
			if (!base.gameObject.activeInHierarchy)
			{
				return;
			}
			this._Animator.SetBool(this.AnimatorConfig._LockedBoolNameHash, locked);
			this._Animator.SetTrigger(this.AnimatorConfig._StateChangedTriggerNameHash);
		}
		protected void Awake()
		{
			this.AnimatorConfig._StateChangedTriggerNameHash = Animator.StringToHash(this.AnimatorConfig._StateChangedTriggerName);
			this.AnimatorConfig._ActiveBoolNameHash = Animator.StringToHash(this.AnimatorConfig._ActiveBoolName);
			this.AnimatorConfig._AvailableBoolNameHash = Animator.StringToHash(this.AnimatorConfig._AvailableBoolName);
			this.AnimatorConfig._SelectedBoolNameHash = Animator.StringToHash(this.AnimatorConfig._SelectedBoolName);
			this.AnimatorConfig._LockedBoolNameHash = Animator.StringToHash(this.AnimatorConfig._LockedBoolName);
			// References assigned in the inspector take priority. Only unassigned ones fall back
			// to components on this same GameObject.
			if (this._Animator == null)
			{
				this._Animator = base.GetComponent<Animator>();
			}
			if (this._Button == null)
			{
				this._Button = base.GetComponent<Button>();
			}
			this._Button.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnButtonClicked));
		}
		protected virtual void OnButtonClicked()
		{
			// The click delegate runs first, then the selection callback, which is passed true to
			// select this button.
			if (this._OnClicked != null)
			{
				this._OnClicked(this);
			}
			if (this.OnSetSelectedUI != null)
			{
				this.OnSetSelectedUI(this, true);
			}
		}
		[Serializable]
		protected class AnimatorConfigBase
		{
			/// <summary>
			/// These hashes are not serialized; Awake fills them at runtime from the serialized
			/// names below, so renaming an Animator parameter only needs the string changed.
			/// </summary>
			[NonSerialized]
			public int _StateChangedTriggerNameHash;
			[NonSerialized]
			public int _ActiveBoolNameHash;
			[NonSerialized]
			public int _AvailableBoolNameHash;
			[NonSerialized]
			public int _SelectedBoolNameHash;
			[NonSerialized]
			public int _LockedBoolNameHash;
			[TooltipAttribute("Triggered when state of button is change.")]
			[SerializeField]
			public string _StateChangedTriggerName = "Normal";
			[SerializeField]
			[TooltipAttribute("Set to true, if given upgrade is active - it's purchased and affects soldier, cover etc.")]
			public string _ActiveBoolName = "upgrade_active";
			[TooltipAttribute("Set to true if given upgrade is available - can be purchased.")]
			[SerializeField]
			public string _AvailableBoolName = "upgrade_available";
			[TooltipAttribute("Set to true, if given upgrade is selected.")]
			[SerializeField]
			public string _SelectedBoolName = "upgrade_selected";
			[SerializeField]
			[TooltipAttribute("Set to true if given upgrade is unlocked.")]
			public string _LockedBoolName = "upgrade_locked";
		}
	}
}
