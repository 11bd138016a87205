/*
 * Shows, updates or removes a tutorial speech bubble built from the base class's UI prefab. On
 * enable it runs the spawn operation. For Enable, it then writes the localised text into the child
 * with ID bubble_text, restarts that child's text flow transition, and shows or hides the
 * bubble_root child. Both operations succeed at once. Destroying the bubble waits until its
 * cartoon transitions have played out.
 */
using UnityEngine;
using Our.UI;

namespace Our
{
	public class TutorialActionStoryBubble : TutorialActionUIControllBase
	{
		const string TAG = "TutorialActionStoryBubble: ";
		
		protected const string _BubbleTextComponentID = "bubble_text";
		protected const string _BubbleRootComponentID = "bubble_root";
		
		[TextArea]
		public string _TextToDisplay;
		public bool _ShowBubble = true;
		
		/// <summary>
		/// The number of cartoon transitions still playing out; the prefab is destroyed when it
		/// drops below one.
		/// </summary>
		int _NumTransitionsToWaitFor = 0;
		
		protected override void OnEnable()
		{
			base.OnEnable();
			HandleUISpawnOperation();
			HandleOperation();
		}
		
		protected override void DestroyUIPrefab()
		{
			RectTransformCartoonTransition[] transitions = _UIPrefabInstance.GetComponentsInChildren<RectTransformCartoonTransition>();
			if (transitions.Length == 0)
			{
				base.DestroyUIPrefab();
			}
			else
			{
				 // For example, three transitions set this to 3, and the third finished callback
				 // brings it to 0 and destroys the prefab.
				 _NumTransitionsToWaitFor = transitions.Length;
				foreach (var transition in transitions)
				{
					transition.OnTransitionOutFinished += OnTransitionEndReached;
					transition.RestartTransition();
				}
			}
		}
		
		void OnTransitionEndReached(TutorialUITransitionsBase transition)
		{
			_NumTransitionsToWaitFor--;
			transition.OnTransitionOutFinished -= OnTransitionEndReached;
			if (_NumTransitionsToWaitFor < 1)
			{
				base.DestroyUIPrefab();
			}
		}

		void HandleOperation()
		{
			if (_Operation == Operation.Enable)
			{
				ComponentWithID[] components = _UIPrefabInstance.GetComponentsInChildren<ComponentWithID>(true);
				foreach (ComponentWithID comp in components)
				{
					if (comp.ID == _BubbleTextComponentID)
					{
						var text = comp.GetComponentWithID<UnityEngine.UI.Text>();
						text.text = Localisation.Get().GetRawString(_TextToDisplay);

						TextFlowTutorialTransition textTransition = text.GetComponent<TextFlowTutorialTransition>();
						if (textTransition != null)
						{
							if (_NewUICreated == false)
							{
								textTransition.Delay = 0.0f;
							}

							textTransition.RestartTransition();
						}
					}
					else if (comp.ID == _BubbleRootComponentID)
					{
						comp.Component.gameObject.SetActive(_ShowBubble);
					}
				}

				SetState(ActionState.Succeeded);
			}
			else if(_Operation == Operation.Disable)
			{
				SetState(ActionState.Succeeded);
			}
		}
	}
}
