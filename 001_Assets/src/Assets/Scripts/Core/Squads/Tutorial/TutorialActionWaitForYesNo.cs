/*
 * Tutorial action that shows a yes/no prompt under the UI root while enabled. It succeeds on a yes
 * click and fails on a no click. The prompt is destroyed on either click or when the action is
 * disabled.
 */
using UnityEngine;
using Our.UI;
using UnityEngine.EventSystems;

namespace Our
{
	public class TutorialActionWaitForYesNo : TutorialActionBase
	{
		const string TAG = "WaitForFullscreenClick: ";

		public GameObject _YesNoUIPrefab;

		public string _YesSimpleEventTriggerID;
		public string _NoSimpleEventTriggerID;

		private GameObject _UIPrefabInstance;


		protected override void OnEnable()
		{
			base.OnEnable();

			_UIPrefabInstance = UnityEngine.Object.Instantiate(_YesNoUIPrefab) as GameObject;
			// Passing false keeps the prefab's local layout relative to the UI root instead of
			// preserving its world position.
			_UIPrefabInstance.transform.SetParent(UIRoot.Get().transform, false);

			// When the ID is empty, no handler is registered, so that button can never resolve the
			// action.
			if (!_YesSimpleEventTriggerID.IsEmptyOrNull())
			{
				var eventTrigger = _UIPrefabInstance.GetComponentWithID<SimpleEventTrigger>(_YesSimpleEventTriggerID);
				eventTrigger.RegisterPointerClickDelegate(OnYesClicked);
			}

			if (!_NoSimpleEventTriggerID.IsEmptyOrNull())
			{
				var eventTrigger = _UIPrefabInstance.GetComponentWithID<SimpleEventTrigger>(_NoSimpleEventTriggerID);
				eventTrigger.RegisterPointerClickDelegate(OnNoClicked);
			}
		}

		public void OnYesClicked(PointerEventData data)
		{
			UnityEngine.Object.Destroy(_UIPrefabInstance);
			SetState(ActionState.Succeeded);
		}

		public void OnNoClicked(PointerEventData data)
		{
			UnityEngine.Object.Destroy(_UIPrefabInstance);
			SetState(ActionState.Failed);
		}

		protected override void OnDisable()
		{
			// After a click the prompt is already destroyed; Unity's null check skips it once it
			// is gone, and the field is cleared so the same instance is not destroyed twice.
			if (_UIPrefabInstance != null)
			{
				UnityEngine.Object.Destroy(_UIPrefabInstance);
				_UIPrefabInstance = null;
			}
			base.OnDisable();
		}
	}
}
