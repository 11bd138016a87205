using System;
using Our;
using UnityEngine;

public class AnimBehaviourIdle : AnimBehaviourBase {

	// Constants

	private const float _RotationSpeed = 1 / (2 * Mathf.PI);	// per seconds


	// Fields

	// -- Unity editor fields

	/// <summary>
	/// True, if certain abilities directily change this animation behaviour instead of sending SpecialAbility action to any animation behaviour, this one included.
	/// </summary>
	[SerializeField]
	private bool _TriggerSpecialAbilityDirectly = false;
	/// <summary>
	/// Minimum time in seconds until the first random idle animation is played.
	/// </summary>
	[SerializeField]
	private float _FirstRandomIdleAnimMinTime = 2f;
	/// <summary>
	/// Maximum time in seconds until the first random idle animation is played.
	/// </summary>
	[SerializeField]
	private float _FirstRandomIdleAnimMaxTime = 10f;
	/// <summary>
	/// Number of random idle animations to trigger.
	/// </summary>
	[SerializeField]
	private int _RandomIdleAnimCount = 0;
	/// <summary>
	/// Minimum time in seconds between the following random idle animations.
	/// </summary>
	[SerializeField]
	private float _RandomIdleAnimMinTime = 2f;
	/// <summary>
	/// Maximum time in seconds between the following random idle animations.
	/// </summary>
	[SerializeField]
	private float _RandomIdleAnimMaxTime = 10f;
	/// <summary>
	/// True, if instead of normal idle stance, the idle animation is meant for when the soldier is currently taking cover
	/// </summary>
	[SerializeField]
	private bool _CoverIdle = false;

	// -- others

	/// <summary>
	/// Randomly assigned idle animation to trigger with TriggerNextIdleAnim trigger, when border of next random idle animation is reached.
	/// </summary>
	private int _RandomIdleAnim = 0;
	/// <summary>
	/// Time left until next random idle animation is triggered with TriggerNextIdleAnim trigger.
	/// </summary>
	private float _RandomIdleAnimTime = 0f;
	/// <summary>
	/// Target rotation when snapping into cover.
	/// </summary>
	private Rotation _TargetRotation;
	/// <summary>
	/// Time in seconds left to reach target rotation from cover. No snapping into cover if 0.
	/// </summary>
	private float _RotationTime = 0f;
	/// <summary>
	/// True if object is currently taking cover, will be set each frame.
	/// </summary>
	private bool IsInCover;

	// Properties

	private bool InCover {
		get { return (Controller.Owner.Outer.DestinationCoverPoint != null); }	// Client internal variable has to be used, because server internal variable is not transferred.
	}


	// Methods

	// -- from base class

	public override bool IgnoreActionsWhenFinished {
		// Actions are still delivered after Finish, so OnAction checks IsFinished itself, after
		// handling mine damage.
		get {
			return false;
		}
	}

	public override void OnEnter() {
		base.OnEnter();

		// Cover state is captured once here. Each frame it is compared with the live value to
		// detect entering or leaving cover.
		IsInCover = InCover;
		// Because this animation behaviour IS the cover behaviour aswell, first check for transition into cover animation.
		if (IsInCover != _CoverIdle) {
			Finish(IsInCover ? "TriggerCover" : "TriggerIdle");
		} else {
			// The idle action is finished only when this state already matches the cover state.
			Controller.ActionCentral.FinishActiveAction<SoldierIdleAction>(this);

			_RotationTime = 0;
			if (IsInCover) {
				Rotation currRotation = Rotation.FromDirYaw(Controller.Owner.transform.forward);
				_TargetRotation = Rotation.FromDirYaw(Controller.Owner.Outer.DestinationCoverPoint.transform.right);
				// Seconds needed to turn, with the constant acting as seconds per radian. A half
				// turn of PI takes PI / (2 * PI) = 0.5 s. Max with deltaTime keeps it above zero,
				// so the snap runs even when already aligned.
				_RotationTime = Mathf.Max(Time.deltaTime, Mathf.Abs(Rotation.NormaliseAngle(_TargetRotation.Yaw - currRotation.Yaw)) * _RotationSpeed);
			}

			// Reset idle animation.
			if (_RandomIdleAnimCount > 0) {
				_RandomIdleAnim = 0;
				// Assign random time until first random idle animation is played.
				_RandomIdleAnimTime = UnityEngine.Random.Range(_FirstRandomIdleAnimMinTime, _FirstRandomIdleAnimMaxTime);
				// IdleAnim 0 selects the plain idle, not a random one.
				Controller.Owner.Animator.SetInteger("IdleAnim", 0);
			}
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Reset idle anim. Has to be another value as 0, because this IS the idle anim, otherwise its an endless loop.
		animator.SetInteger("IdleAnim", _RandomIdleAnimCount + 1);
		return;
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (IsFinished) {
			return;
		}

		/// -- Snap to cover.
		if (_RotationTime > 0) {
			if (_RotationTime > Time.deltaTime) {
				// The lerp fraction is deltaTime over the time left, so the target is reached as
				// time runs out. The last frame sets the target exactly.
				animator.transform.rotation = Rotation
					.Lerp(Rotation.FromQuaternionYaw(animator.transform.rotation), _TargetRotation, Time.deltaTime / _RotationTime)
					.ToQuaternion();
				_RotationTime -= Time.deltaTime;
			} else {
				_RotationTime = 0;
				animator.transform.rotation = _TargetRotation.ToQuaternion();
			}
		}

		// -- Animation changes
		if (IsInCover != InCover) {
			// Cover state changed since entering, so switch to the matching idle or cover state.
			Finish(InCover ? "TriggerCover" : "TriggerIdle");
			return;
		}

		// -- Idle animation.
		if (_RandomIdleAnimCount > 0) {
			_RandomIdleAnimTime -= Time.deltaTime;
			// switch animation when time is up
			if (_RandomIdleAnimTime < 0) {
				// The integer Range excludes its maximum, so this picks 1 to _RandomIdleAnimCount.
				// For example, 3 gives 1, 2 or 3.
				_RandomIdleAnim = UnityEngine.Random.Range(1, _RandomIdleAnimCount + 1);
				_RandomIdleAnimTime = UnityEngine.Random.Range(_RandomIdleAnimMinTime, _RandomIdleAnimMaxTime);

				animator.SetInteger("IdleAnim", _RandomIdleAnim);
			}
		}
	}

	protected override void Finish(string trigger) {
		// Reset idle animation before leaving this animation behaviour.
		if (_RandomIdleAnim > 0) {
			// Reset only when a random idle was chosen. Otherwise IdleAnim is already 0.
			Controller.Owner.Animator.SetInteger("IdleAnim", 0);
		}
		base.Finish(trigger);
	}

	public override bool OnAction(Action action)
	{
        // Mine damage is handled before the IsFinished check, so it plays even after finishing.
        // The parameter is set only if the controller has it.
        if (action is DamageAction && action.Creator is TrapMine)
        {
            if (AnimatorControllerParamExists("DamageAnim"))
            {
                Controller.Owner.Animator.SetInteger("DamageAnim", 1);
            }
            return false;
        }
		if (IsFinished) {
			return false;
		}
		if (action is SoldierIdleAction) {
			// A repeated idle action while idle is simply finished.
			action.Finish(this);
		} else if (action is SoldierMoveAction) {
			Finish("TriggerMove");
		} else if (action is SoldierShootAction) {
			Finish("TriggerShoot");
		} else if (action is SoldierHealAction) {
			Finish("TriggerHealing");
		} else if (action is SoldierSpecialAbilityAction) {
            if (_TriggerSpecialAbilityDirectly)
            {
                string trigger = ((SoldierSpecialAbilityAction)action).GetSpecialAbilityTrigger();
                if (trigger != null)
                    Finish(trigger);
                else
                    Finish("TriggerAbility");

            }
            else {
				// Without direct triggering, the ability is routed through the shoot state and
				// false is returned.
				Finish("TriggerShoot");
				return false;
			}
        } else if (action is FlyingAction) {
            Finish("TriggerFlyingIdle");
        } else if (action is SoldierStunAction) {
            Finish("TriggerStun");
        } else if (action is DamageAction) {
			// Damage restarts the wait before the first random idle and cancels any random idle
			// playing.
			if (_RandomIdleAnimCount > 0) {
				_RandomIdleAnimTime = UnityEngine.Random.Range(_FirstRandomIdleAnimMinTime, _FirstRandomIdleAnimMaxTime);
				if (_RandomIdleAnim > 0) {
					Controller.Owner.Animator.SetInteger("IdleAnim", 0);
					_RandomIdleAnim = 0;
				}
			}
			return false;
		} else {
			return base.OnAction(action);
		}
		return true;
	}

	public override string OnTerminateAction(Action action) {
		if (action is SoldierDeathAction) {
			// The death animation depends on the cover state captured on enter.
			return ((IsInCover) ? "TriggerDeathCover" : "TriggerDeathNormal");
		}
		else {
			return base.OnTerminateAction(action);
		}
	}
}
