/*
 * Turns every listed component and game object on or off when this step is enabled, and then
 * reports success. Any operation other than Enable disables them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Our;

namespace Our
{
	public class TutorialActionEnableComponent : TutorialActionBase
	{
		private const string TAG = "TutorialActionEnableComponent: ";

		[SerializeField]
		protected TutorialActionUIControllBase.Operation _Operation;

		[SerializeField]
		protected List<MonoBehaviour> _ComponentsToOperate;
		[SerializeField]
		protected List<GameObject> _GameObjectsToOperate;

		protected override void OnEnable()
		{
			base.OnEnable();

			// Components are switched with enabled and game objects with SetActive, so a disabled
			// parent still hides a component that is enabled here.
			if (_Operation == TutorialActionUIControllBase.Operation.Enable)
			{
				foreach (MonoBehaviour m in _ComponentsToOperate)
				{
					m.enabled = true;
				}
				foreach (GameObject go in _GameObjectsToOperate)
				{
					go.SetActive(true);
				}
			}
			else
			{
				foreach (MonoBehaviour m in _ComponentsToOperate)
				{
					m.enabled = false;
				}
				foreach (GameObject go in _GameObjectsToOperate)
				{
					go.SetActive(false);
				}
			}
			SetState(ActionState.Succeeded);
		}
	}
}
