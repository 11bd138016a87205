/*
 * Skill button on the building screen. Initialize binds it to a skill data handler and a timer
 * indicator manager, and UpdateState maps the skill's activated, affordable, timer and locked
 * status onto the inherited animator flags. While enabled, the button listens to the skill's
 * activation events and to the player's soft currency changes, and each of these triggers a
 * refresh. OnEnable subscribes only when SkillData is already set, so the button must be
 * initialized before it is enabled for updates to flow.
 */
using UnityEngine;
namespace Our.UI
{
	public class BuildingScreenSkillButton : BuildingScreenSelectableUpgradeButtonBase
	{
		private const string TAG = "BuildingScreenSkillButton: ";
		[SerializeField]
		private UnityEngine.UI.Image _SkillIcon;
		[SerializeField]
		private Transform _TimerParent;
		private TimerIndicatorUIManager _TimerIndicatorManager;
		/// <summary>
		/// This flag lets UpdateState re-apply the selection, because the base SetSelected drops
		/// the change while the object is inactive.
		/// </summary>
		private bool _IsSelected;
		[SerializeField]
		private BuildingScreenSelectableUpgradeButtonBase.AnimatorConfigBase _AnimatorConfig = new BuildingScreenSelectableUpgradeButtonBase.AnimatorConfigBase();
		protected override BuildingScreenSelectableUpgradeButtonBase.AnimatorConfigBase AnimatorConfig
		{
			get
			{
				return this._AnimatorConfig;
			}
		}
		public SkillDataHandlerBase SkillData
		{
			get;
			private set;
		}
		public void Initialize(SkillDataHandlerBase skillData, TimerIndicatorUIManager timerIndicatorManager)
		{
			this._SkillIcon.sprite = skillData._SkillIcon;
			this._TimerIndicatorManager = timerIndicatorManager;
			// With no timer parent assigned, the timer indicator is placed on this button's own
			// transform.
			if (this._TimerParent == null)
			{
				this._TimerParent = base.transform;
			}
			// Outside play mode only the icon and timer setup apply. SkillData stays null, so
			// OnEnable subscribes to nothing.
			if (Application.isPlaying)
			{
				this.SkillData = skillData;
			}
		}
		public override void SetSelected(bool selected)
		{
			base.SetSelected(selected);
			this._IsSelected = selected;
		}
		public void UpdateState()
		{
			this.SetSelected(this._IsSelected);
			this.SetUpgradeActive(this.SkillData.IsActivated);
			// The skill shows as available when it can be activated now, is already active, or is
			// mid-activation, so a started or finished skill does not look unaffordable.
			this.SetUpgradeAvailable(this.SkillData.CanActivateSkill() || this.SkillData.IsActivated || this.SkillData.ActivatingTimer.IsTimerRunning());
			this.SetUpgradeLocked(this.SkillData.IsLocked());
			this.UpdateTimer();
		}
		protected void UpdateTimer()
		{
			// While activation runs, the indicator plays under _TimerParent; otherwise it is
			// stopped, so a finished timer clears on the next refresh.
			if (this.SkillData.ActivatingTimer.IsTimerRunning())
			{
				this._TimerIndicatorManager.PlayTimer(this._TimerParent, this.SkillData.ActivatingTimer);
			}
			else
			{
				this._TimerIndicatorManager.StopTimer(this._TimerParent);
			}
		}
		protected void OnEnable()
		{
			if (this.SkillData != null)
			{
				this.SkillData._OnSkillActivated += new SkillDataHandlerBase.OnSkillActivtedDelegate(this.OnSkillActivated);
				this.SkillData._OnPairedSkillActivated += new SkillDataHandlerBase.OnSkillDeactivatedDelegate(this.OnSkillActivated);
                this.SkillData._OnSkillStartedActivating += new SkillDataHandlerBase.OnSkillStartedActivatingDelegate(this.OnSkillStartedActivating);
                this.SkillData._OnPairedSkillStaredActivating += new SkillDataHandlerBase.OnSkillStartedActivatingDelegate(this.OnSkillStartedActivating);
                GameData.Get().PlayerDataHandler._OnSoftCurrencyChanged += new PlayerDataHandler.OnSoftCurrencyChangedDelegate(this.OnSoftCurrencyChanged);
                this.UpdateState();
            }
		}
		protected void OnDisable()
		{
			if (this.SkillData != null)
			{
				// Removal mirrors OnEnable handler for handler, so a disabled button receives no
				// events from the skill or the player data.
				this.SkillData._OnSkillActivated -= new SkillDataHandlerBase.OnSkillActivtedDelegate(this.OnSkillActivated);
				this.SkillData._OnPairedSkillActivated -= new SkillDataHandlerBase.OnSkillDeactivatedDelegate(this.OnSkillActivated);
                this.SkillData._OnSkillStartedActivating -= new SkillDataHandlerBase.OnSkillStartedActivatingDelegate(this.OnSkillStartedActivating);
                this.SkillData._OnPairedSkillStaredActivating -= new SkillDataHandlerBase.OnSkillStartedActivatingDelegate(this.OnSkillStartedActivating);
                GameData.Get().PlayerDataHandler._OnSoftCurrencyChanged -= new PlayerDataHandler.OnSoftCurrencyChangedDelegate(this.OnSoftCurrencyChanged);
            }
		}
		private void OnSkillActivated(SkillDataHandlerBase activatedSkillData)
		{
			this.UpdateTimer();
			this.UpdateState();
		}
		private void OnSkillStartedActivating(SkillDataHandlerBase activatedSkillData)
		{
			this.UpdateTimer();
			this.UpdateState();
		}
		private void OnSoftCurrencyChanged(SoftCurrency newCurrencyValue, SoftCurrency oldCurrencyValue)
		{
			// Refreshes only when affordability flips. The cost is compared against both the old
			// and the new balance, and when both comparisons agree the shown state cannot have
			// changed.
			bool flag = this.SkillData._ActivateCostConfig._SoftCurrencyCost.IsLessOrEqual(oldCurrencyValue);
			bool flag2 = this.SkillData._ActivateCostConfig._SoftCurrencyCost.IsLessOrEqual(newCurrencyValue);
			if (flag != flag2)
			{
				this.UpdateState();
			}
		}
	}
}
