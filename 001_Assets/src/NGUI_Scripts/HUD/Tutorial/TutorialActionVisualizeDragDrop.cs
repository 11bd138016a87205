/*
 * Spawns the base class's UI prefab in Start. For Enable, it attaches a drag animation configured
 * with the serialized start and end positions, duration, looping and loop delay. It then succeeds
 * without waiting for the animation.
 */
using UnityEngine;
using Our.UI;

namespace Our
{
	public class TutorialActionVisualizeDragDrop : TutorialActionUIControllBase
	{
		const string TAG = "TutorialActionVisualizeDragDrop: ";

		[SerializeField]
		protected TutorialDragAnimUIComponent.DragMovePosition _StartPosition;
		[SerializeField]
		protected TutorialDragAnimUIComponent.DragMovePosition _EndPosition;
		[SerializeField]
		protected float _MoveDuration;
		[SerializeField]
		protected bool _Looping = false;
		[SerializeField]
		protected float _LoopDelaySeconds = 0.0f;

		void Start()
		{
			HandleUISpawnOperation();

			if(_Operation == Operation.Enable)
			{
				PreparePrefabInstance();
			}

			SetState(ActionState.Succeeded);
		}

		void PreparePrefabInstance()
		{
			// The component is added at run time, so the prefab itself does not need to carry it.
			TutorialDragAnimUIComponent animComp = _UIPrefabInstance.AddComponent<TutorialDragAnimUIComponent>();
			animComp.ResetParameters(_StartPosition, _EndPosition, _MoveDuration, _Looping, _LoopDelaySeconds);
		}
	}
}
