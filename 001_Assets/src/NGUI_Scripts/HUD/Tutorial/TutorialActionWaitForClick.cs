/*
 * Places a fullscreen click-catching prefab under the tutorial screen, or under the UI root when
 * there is no tutorial screen. The action succeeds on the first pointer click delivered by the
 * child whose ID is _SimpleEventTriggerID. The overlay is destroyed on that click or when the
 * action is disabled.
 */
using UnityEngine;
using Our.UI;
using UnityEngine.EventSystems;

namespace Our
{
	public class TutorialActionWaitForClick : TutorialActionBase 
	{
		const string TAG = "WaitForFullscreenClick: ";

		public GameObject _FullscreenClickUIPrefab;
		public string _SimpleEventTriggerID;

		GameObject _UIPrefabInstance;

		protected override void OnEnable()
		{
			base.OnEnable();

			_UIPrefabInstance = Instantiate(_FullscreenClickUIPrefab) as GameObject;
			// Passing false keeps the prefab's local layout relative to its new parent instead of
			// its world position.
			_UIPrefabInstance.transform.SetParent(GetUIRoot().transform, false);

			SimpleEventTrigger component = UnityGuiUtils.GetComponentWithID<SimpleEventTrigger>(_UIPrefabInstance, _SimpleEventTriggerID);
			component.RegisterPointerClickDelegate(OnClick);
		}

		GameObject GetUIRoot()
		{
			if (TutorialScreen.Get() != null)
				return TutorialScreen.Get().gameObject;
			else
				return UIRoot.Get().gameObject;
		}

		public void OnClick(PointerEventData data)
		{
			Destroy(_UIPrefabInstance);
			SetState(ActionState.Succeeded);
		}

		protected override void OnDisable()
		{
			if (_UIPrefabInstance != null)
			{
				Destroy(_UIPrefabInstance);
			}

			base.OnDisable();
		}
	}
}
