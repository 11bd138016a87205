/*
 * Plays a command-point gain effect. StartEffect passes the amount to the HUD component found
 * through the anchor and subscribes to its transition end. FinishEffect then adds the points to
 * the combat scene and destroys this object.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;
using Our.UI;


namespace Our
{
	public class CommandPointsEffect : MonoBehaviour
	{
		private const String TAG = "CommandPointsEffect: ";

		[SerializeField]
		protected HUDWorldSpaceAnchor _HUDWorldSpaceAnchor;

		int _CommandPointsAmmount;

		/// <summary>
		/// Counts live effects across all instances. Awake increments it and OnDestroy decrements
		/// it, so IsAnyEffectInProgress stays true from creation until FinishEffect destroys the
		/// object.
		/// </summary>
		static int _EffectsInProgress = 0;

		public static bool IsAnyEffectInProgress
		{
			get
			{
				return _EffectsInProgress > 0;
			}
		}

		void Awake()
		{
			_EffectsInProgress++;
		}

		void OnDestroy()
		{
			_EffectsInProgress--;
		}

		public void StartEffect(int commandPointsAmmount)
		{
			_CommandPointsAmmount = commandPointsAmmount;

			if (_HUDWorldSpaceAnchor == null)
			{
				Debug.LogError(TAG + "HUDWorldSpaceAnchor not found!");
			}

			var hudComponent = _HUDWorldSpaceAnchor.GetHudComponent<CommandPointsEffectHUDComponent>();

			hudComponent.OnTransitionFinished += FinishEffect;
			hudComponent.StartEffect(_CommandPointsAmmount);
		}

		protected void FinishEffect(TutorialUITransitionsBase transition)
		{
			// add CP
			CombatSceneController sceneController = CombatSceneController.Get();
			sceneController.IncreaseCommandPoints(_CommandPointsAmmount);

			// destroy
			Destroy(gameObject);
		}
	}
}
