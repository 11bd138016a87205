/*
 * Turns a Button into a tab header. A click is forwarded to the _OnClicked subscribers, and
 * selection both disables the button and drives a "selected" bool on an optional Animator through
 * the nested controller. Button and Animator are looked up in Awake, so SetSelected has no effect
 * before Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Our.UI
{
	[RequireComponent(typeof(Button))]
	public class TabButton : MonoBehaviour
	{
		[Serializable]
		class AnimatorController: GUIAnimatorControllerBase
		{
			public GUIAnimatorBoolProperty _Selected = new GUIAnimatorBoolProperty( "selected" );

			protected override void RegisterProperties()
			{
				AddProperty( _Selected );
			}
		}

		const string TAG = "TabButton: ";

		public string TabID { get { return _TabID; } }

		public Action<TabButton> _OnClicked;

		[SerializeField]
		string _TabID = string.Empty;

		Button _Button;

		Animator _Animator;
		[SerializeField]
		AnimatorController _AnimatorController = new AnimatorController();

		public void SetSelected( bool selected )
		{
			if( _Button != null )
			{
				// A selected tab cannot be clicked, so clicking the tab that is already open never
				// fires _OnClicked.
				_Button.interactable = !selected;
			}

			if( _Animator != null )
			{
				_AnimatorController._Selected.SetValue( selected );
			}
		}

		protected void Awake()
		{
			_Button = GetComponent<Button>();
			_Animator = GetComponent<Animator>();

			if( _Button != null )
			{
				_Button.onClick.AddListener( OnTabButtonClicked );
			}

			if( _Animator != null )
			{
				// The controller is initialized only when an Animator exists; SetSelected checks
				// the same condition before touching _Selected.
				_AnimatorController.Initialize( _Animator );
			}
		}

		void OnTabButtonClicked()
		{
			if( _OnClicked != null )
			{
				_OnClicked( this );
			}
		}
	}
}
