/*
 * Shows the player's victory points in an integer indicator that listens for changes only while
 * the screen is visible. An optional alpha transition, looked up only when its ID is set, fades
 * the indicator as restrictive screens open or close. Once a transition ends fully transparent,
 * the indicator object is deactivated.
 */
namespace Our.UI
{
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class VictoryPointsIndicator : ScreenComponentBase
	{
		private const string TAG = "VictoryPointsIndicator: ";

		private const bool CheckForErrors = true;

		[RequiredComponentID(typeof(StatusBarIntegerValueIndicatorUI))]
		[SerializeField]
		protected string _VictoryPointsIndicatorComponentID = "victory_points_indicator";
		[SerializeField, RequiredComponentID(typeof(AlphaScreenTransition))]
		protected string _VictoryPointsIndicatorTransitionComponentID = "victory_points_indicator_transition";

		private StatusBarIntegerValueIndicatorUI _VictoryPointsIndicator;
		private AlphaScreenTransition _VictoryPointsIndicatorTransition;

		private void UpdateComponentsWithID()
		{
			this._VictoryPointsIndicator = NewComponentsWithID.GetRegisteredComponent<StatusBarIntegerValueIndicatorUI>(this._VictoryPointsIndicatorComponentID);
			// With an empty ID the transition stays null, and Start then makes neither
			// subscription.
			if (!StringExtensions.IsEmptyOrNull(this._VictoryPointsIndicatorTransitionComponentID))
			{
				this._VictoryPointsIndicatorTransition = NewComponentsWithID.GetRegisteredComponent<AlphaScreenTransition>(this._VictoryPointsIndicatorTransitionComponentID);
			}
		}
		protected void Awake()
		{
			this.UpdateComponentsWithID();
			base.Awake();
		}

		protected void Start()
		{
			base.Start();

			if (this._VictoryPointsIndicatorTransition != null)
			{
				this._VictoryPointsIndicatorTransition._OnFinished += this.OnIndicatorTransitionFinished;
				RestrictiveScreensWatcher.Get()._OnStateChanged += this.HandleRestrictions;
			}
		}

		protected void OnDestroy()
		{
			base.OnDestroy();

			// Removal runs whether or not Start subscribed.
			RestrictiveScreensWatcher.Get()._OnStateChanged -= this.HandleRestrictions;
		}

		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();

			// Removing before adding keeps one subscription if the screen becomes visible again
			// without going invisible.
			GameData.Get().PlayerDataHandler._OnVictoryPointsChanged -= this.OnVictoryPointsChanged;
			GameData.Get().PlayerDataHandler._OnVictoryPointsChanged += this.OnVictoryPointsChanged;
			this.UpdateGUI();

			// Snaps to the current points instead of animating when the screen appears.
			this._VictoryPointsIndicator.FastForwardAnimation();
		}

		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();

			GameData.Get().PlayerDataHandler._OnVictoryPointsChanged -= this.OnVictoryPointsChanged;
		}

		protected void HandleRestrictions(bool isRestrictiveScreenOpened)
		{
			// Reactivated first because OnIndicatorTransitionFinished may have turned the object
			// off, and a transition on an inactive object would not be seen.
			this._VictoryPointsIndicatorTransition.gameObject.SetActive(true);

			if (isRestrictiveScreenOpened)
			{
				this._VictoryPointsIndicatorTransition.PlayReverse();
			}
			else
			{
				this._VictoryPointsIndicatorTransition.PlayForward();
			}
		}

		private void UpdateGUI()
		{
			this._VictoryPointsIndicator.Value = GameData.Get().PlayerDataHandler.VictoryPoints;
		}

		private void OnVictoryPointsChanged(int newVictoryPoints, int oldVictoryPoints)
		{
			this.UpdateGUI();
		}

		private void OnIndicatorTransitionFinished()
		{
			// The object is deactivated only after a transition that ended at zero alpha, not
			// after one that ended visible.
			if (Mathf.Approximately(this._VictoryPointsIndicatorTransition.CanvasGroup.alpha, 0.0f))
			{
				this._VictoryPointsIndicatorTransition.gameObject.SetActive(false);
			}
		}
	}
}
