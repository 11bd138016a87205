/*
 * Indicator for a slot bought with hard currency; it only makes the protected base Configure
 * public.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	public class PromotedPremiumSlotIndicator : PromotedSlotIndicatorBase
	{
		#region members

		private const string TAG = "PromotedPremiumSlotIndicator: ";

		#endregion

		#region public interface
		
		public void Configure(bool visible, int purchaseCost)
		{
			base.Configure(visible, purchaseCost);
		}

		#endregion
	}
}
