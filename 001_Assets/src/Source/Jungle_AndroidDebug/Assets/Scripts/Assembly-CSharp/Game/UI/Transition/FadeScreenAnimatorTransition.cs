/*
 * Implements the fade transition with four animator triggers: the Set triggers jump straight to a
 * state, and the Fade triggers play an animation. After FadeIn or FadeOut, IsAnimating stays true
 * until Animator_FinishedAnimating is called from outside this class, for example by an animation
 * event. Until that call, FadeScreen's Update keeps waiting in the current phase.
 */
using System;
using UnityEngine;

namespace Our.UI
{
	/// <summary> 
	/// Fade screen transition driven by animator triggers.
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class FadeScreenAnimatorTransition : FadeScreenTransitionBase
	{
		const string TAG = "FadeScreenAnimatorTransition: ";	// Tag for logging in console.

		//----------------------------------------------
		//		Data holding classes
		//----------------------------------------------
		[Serializable]
		class AnimatorController: GUIAnimatorControllerBase
		{
			public GUIAnimatorTriggerProperty	_SetFadedIn			= new GUIAnimatorTriggerProperty("SetFadedIn");
			public GUIAnimatorTriggerProperty	_SetFadedOut		= new GUIAnimatorTriggerProperty("SetFadedOut");
			public GUIAnimatorTriggerProperty	_FadeIn				= new GUIAnimatorTriggerProperty("FadeIn");
			public GUIAnimatorTriggerProperty	_FadeOut			= new GUIAnimatorTriggerProperty("FadeOut");

			protected override void RegisterProperties()
			{
				// Animator properties list
				AddProperty(_SetFadedIn);
				AddProperty(_SetFadedOut);
				AddProperty(_FadeIn);
				AddProperty(_FadeOut);
			}
		}

		//----------------------------------------------
		//		Animation - Override source data
		//----------------------------------------------
		[SerializeField]
		AnimatorController						_AnimatorController			= new AnimatorController();

		//----------------------------------------------
		//		Internals
		//----------------------------------------------
		Animator _Animator;
		bool _IsAnimating;

		//----------------------------------------------
		//		Interface
		//----------------------------------------------
		public void Animator_FinishedAnimating()
		{
			_IsAnimating = false;
		}

		public override bool IsAnimating()													{return _IsAnimating;}
		/// <summary>
		/// Progress is fixed at 0.5, so the WhileFadingOut and WhileFadingIn callbacks get no real
		/// progress from this transition.
		/// </summary>
		public override float GetFadingProgress()												{return 0.5f;}
		/// <summary>
		/// The Set calls clear the flag at once, because a jump involves no waiting.
		/// </summary>
		public override void SetFadedIn()														{_IsAnimating = false;_AnimatorController._SetFadedIn.SetTrigger();}
		public override void SetFadedOut()														{_IsAnimating = false;_AnimatorController._SetFadedOut.SetTrigger();}
		public override void FadeIn()															{_IsAnimating = true;_AnimatorController._FadeIn.SetTrigger();}
		public override void FadeOut()															{_IsAnimating = true;_AnimatorController._FadeOut.SetTrigger();}

		//----------------------------------------------
		//		Initialization and de-initialization
		//----------------------------------------------

		protected void Awake()
		{
			// Awake binds the controller to the Animator before FadeScreen's Start fetches this
			// component and before any Set trigger is sent.
			_Animator = gameObject.GetComponent<Animator>();
			_AnimatorController.Initialize(_Animator);
		}
	}
}
