/*
 * Abstract base for a world-space building bar that shows the progress and remaining time of a
 * special activity. On Start it looks up four HUD elements by fixed IDs on the
 * HUDWorldSpaceAnchor. Each Update then feeds the bar with one minus the subclass's remaining-time
 * ratio and feeds the text with the formatted remaining seconds. Enabling or disabling the
 * component shows or hides the bar's visual root. Subclasses override Start, call base.Start first
 * so the cache exists, and then toggle enabled themselves.
 */
using UnityEngine;
using UnityEngine.UI;
using Quanolix.Utility;

namespace Our.UI
{
	[RequireComponent(typeof(HUDWorldSpaceAnchor))]
	public abstract class HUDBuildingSpecialProgressBarBase : MonoBehaviour
	{
		private const string TAG = "HUDBuildingSpecialProgressBarBase: ";

		protected const string _ProgressBarComponentID = "bar_special";
		protected const string _RemainingTimeTextComponentID = "time_remaining_special";
		protected const string _BarVisualRootID = "special_bar_root";
		protected const string _SpecialBarIconID = "special_icon";
		[SerializeField] protected Sprite _SpecialBarIcon;

		private ProgressBarHUDComponent	_CachedProgressBar;
		private Text					_CachedRemainingTimeText;
		private Transform				_CachedBarVisualRoot;
		private Image					_CachedIcon;
		/// <summary>
		/// Unity runs OnEnable before Start, so this stays false on the first OnEnable and
		/// EnableBar returns early there.
		/// </summary>
		private bool					_Initialized = false;
		
		
		protected virtual void Start() {
			InitComponents();
		}
		
		protected virtual void Update() {
			// Subclasses return the remaining fraction, so this is inverted into the completed
			// fraction. For example, 0.25 remaining fills the bar to 0.75.
			_CachedProgressBar.SetRelativeProgress(1.0f - GetProgressBarRelativeProgress());
			_CachedRemainingTimeText.text = UnityGuiUtils.GetFormattedTimeString(GetRemainingTimeSeconds());
		}
		
		protected abstract float GetProgressBarRelativeProgress();
		protected abstract int GetRemainingTimeSeconds();

		
		protected virtual void OnEnable() {
			EnableBar();
		}
		
		protected virtual void OnDisable() {
			DisableBar();
		}


		protected void EnableBar() {
			if (!_Initialized) {
				return;
			}
			_CachedBarVisualRoot.gameObject.SetActive(true);
			
			// Resets the bar and text to zero so old values are not shown before the next Update.
			_CachedProgressBar.SetRelativeProgress(0.0f);
			_CachedRemainingTimeText.text = UnityGuiUtils.GetFormattedTimeString(0);
		}
		
		protected void DisableBar() {
			// Hidden only when the app is not shutting down.
			if (!App.IsShuttingDown) {
				_CachedBarVisualRoot.gameObject.SetActive(false);
			}
		}
		
		
		/// <summary>
		/// Each element is resolved by its ID constant. Any missing element is reported with the
		/// object name and the prefab hint.
		/// </summary>
		private void InitComponents() {
			HUDWorldSpaceAnchor hudAnchor = GetComponent<HUDWorldSpaceAnchor>();
			_CachedProgressBar = hudAnchor.GetHudComponent<ProgressBarHUDComponent>(_ProgressBarComponentID);
			_CachedRemainingTimeText = hudAnchor.GetHudComponent<Text>(_RemainingTimeTextComponentID);
			_CachedBarVisualRoot = hudAnchor.GetHudComponent<Transform>(_BarVisualRootID);
			_CachedIcon = hudAnchor.GetHudComponent<Image>(_SpecialBarIconID);
			if (_CachedBarVisualRoot == null || _CachedRemainingTimeText == null || _CachedProgressBar == null || _CachedIcon == null) {
				Debug.LogError(TAG + gameObject.name + " has not initialized components on HUD" + ", check HUD prefab");
			}

			// The icon is set once from the serialized sprite.
			_CachedIcon.sprite = _SpecialBarIcon;

			_Initialized = true;
		}
	}
}
