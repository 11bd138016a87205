/*
 * Succeeds once _WaitSeconds of real time have passed since Start, so the wait is not affected by
 * Time.timeScale.
 */
using UnityEngine;

namespace Our
{
	public class TutorialActionWait : TutorialActionBase 
	{
		const string TAG = "TutorialActionWait: ";

		public float _WaitSeconds = 1.0f;

		protected float _StartTime = 0.0f;

		void Start()
		{
			_StartTime = Time.realtimeSinceStartup;
		}

		void Update()
		{
			if (Time.realtimeSinceStartup > _StartTime + _WaitSeconds)
			{
				SetState(ActionState.Succeeded);
			}
		}
	}
}
