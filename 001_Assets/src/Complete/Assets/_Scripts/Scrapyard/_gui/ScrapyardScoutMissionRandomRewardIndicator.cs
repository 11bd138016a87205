/*
 * Plays a reveal animation for one reward indicator and reports when it ends. Reveal sets
 * IsRevealing and fires the "reveal" trigger; Anim_RevealFinished clears the flag and invokes
 * _OnFinishedRevealing if a listener is set. OnEnable and OnDisable also clear the flag, so an
 * interrupted reveal does not stay marked as in progress.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
public class ScrapyardScoutMissionRandomRewardIndicator : ScrapyardScoutMissionRewardIndicator
{
	#region Fields
	private const string TAG = "ScrapyardScoutMissionRandomRewardIndicator: ";
	
	private Animator _RevealRewardAnimator;
	
	[RequiredComponentID(typeof(Animator), true)]
	[SerializeField] protected string _RevealRewardAnimatorComponentID = "reveal_reward_animator";
	
	[SerializeField] private AnimatorController _AnimatorController = new AnimatorController();
	#endregion
	
	#region Methods
	private void UpdateComponentsWithID()
	{
		_RevealRewardAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_RevealRewardAnimatorComponentID);
	}
	
	public delegate void OnFinishedRevealingDelegate();
	public OnFinishedRevealingDelegate _OnFinishedRevealing;
	#endregion
	
	#region Properties
	public bool IsRevealing
	{
		get;
		private set;
	}
	#endregion
	
	#region Interface
	public void Reveal()
	{
		// Set before the trigger fires, so the flag reads true for the whole animation.
		IsRevealing = true;
		
		_AnimatorController._Reveal.SetTrigger();
	}
	
	public void Anim_RevealFinished()
	{
		IsRevealing = false;
		
		if (_OnFinishedRevealing != null)
		{
			_OnFinishedRevealing();
		}
	}
	#endregion
	
	#region MonoBehaviour
	/// <summary>
	/// The animator is looked up before Initialize receives it.
	/// </summary>
	protected void Awake()
	{
		UpdateComponentsWithID();
		base.Awake();
		
		_AnimatorController.Initialize(_RevealRewardAnimator);
	}

	protected void OnEnable()
	{
		IsRevealing = false;
	}

	protected void OnDisable()
	{
		// Clears the flag without invoking _OnFinishedRevealing, so listeners get no finish
		// callback for a reveal cut short by disabling.
		IsRevealing = false;
	}
	#endregion
	
	#region AnimatorController
	[System.Serializable]
	private class AnimatorController : GUIAnimatorControllerBase
	{
		public GUIAnimatorTriggerProperty _Reveal = new GUIAnimatorTriggerProperty("reveal");
		
		protected override void RegisterProperties()
		{
			AddProperty(_Reveal);
		}
	}
	#endregion
}

}
