/*
 * Health bar that adds slow, stun and taunt debuff icons. Awake looks each icon up by ID and hides
 * it. Enabling or disabling an icon toggles its object, then packs every active child of the
 * debuff root from left to right so that hidden icons leave no gaps.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class HealthBarHUDComponent : ProgressBarHUDComponent
	{
		/// <summary>
		/// The values double as indexes into _DebuffIndicators, so they must stay 0 to 2 to match
		/// the array size.
		/// </summary>
		public enum DebuffIndicators
		{
			Slow = 0,
			Stun = 1,
			Taunt = 2
		}

		private const String TAG = "HealthBarHUDComponent: ";

		[SerializeField]
		[RequiredComponentID(typeof(Transform))]
		protected String _DebuffRootTransformID = "DebuffRootTransformID";

		[SerializeField]
		[RequiredComponentID(typeof(Image))]
		protected String _DebuffSlowIconID = "DebuffSlowIcon";

		[SerializeField]
		[RequiredComponentID(typeof(Image))]
		protected String _DebuffStunIconID = "DebuffStunIcon";

		[SerializeField]
		[RequiredComponentID(typeof(Image))]
		protected String _DebuffTauntIconID = "DebuffTauntIcon";

		private Image[] _DebuffIndicators = new Image[3];

		void Awake()
		{
			_DebuffIndicators[(int)DebuffIndicators.Slow] = NewRequiredComponentsWithID.GetRegisteredComponent<Image>(this, _DebuffSlowIconID);
			_DebuffIndicators[(int)DebuffIndicators.Stun] = NewRequiredComponentsWithID.GetRegisteredComponent<Image>(this, _DebuffStunIconID);
			_DebuffIndicators[(int)DebuffIndicators.Taunt] = NewRequiredComponentsWithID.GetRegisteredComponent<Image>(this, _DebuffTauntIconID);

			// reset
			foreach (Image indicator in _DebuffIndicators)
			{
				indicator.gameObject.SetActive(false);
			}
		}

		public void EnableIndicator(DebuffIndicators indicator)
		{
			_DebuffIndicators[(int)indicator].gameObject.SetActive(true);
			UpdateIndicatorPositions();
		}

		public void DisableIndicator(DebuffIndicators indicator)
		{
			_DebuffIndicators[(int)indicator].gameObject.SetActive(false);
			UpdateIndicatorPositions();
		}

		private void UpdateIndicatorPositions()
		{
			// Accumulates x across active children in sibling order, and each child keeps its own
			// y. For example, if slow is 20 wide, stun is hidden and taunt is 30 wide, slow lands
			// at x 0 and taunt at x 20.
			Vector2 currentAnchoredPos = Vector2.zero;

			var debufRoot = NewRequiredComponentsWithID.GetRegisteredComponent<Transform>(this, _DebuffRootTransformID);
			for (int i = 0; i < debufRoot.childCount; i++)
			{
				var child = debufRoot.GetChild(i);
				// activeSelf reads the child's own flag, so an icon counts as shown even while a
				// parent is inactive.
				if (child.gameObject.activeSelf)
				{
					var rectTransform = child.GetRectTransform();
					currentAnchoredPos.y = rectTransform.anchoredPosition.y;
					rectTransform.anchoredPosition = currentAnchoredPos;
					currentAnchoredPos.x += rectTransform.rect.width;
				}
			}
		}
	}
}
