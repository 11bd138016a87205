/*
 * Compares a tech tree element's commander level with the player's current level and shows exactly
 * one of three child graphics for it, hiding the other two. The three graphics are found by their
 * component IDs.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Shows the graphic of a tech tree element for its commander level against the player's:
	/// unlocked (below), current (equal) or locked (above).
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class TechTreeGraphicStateSwitch : MonoBehaviour
	{
		private const string TAG = "TechTreeGraphicStateSwitch: ";

		[SerializeField]
		[RequiredComponentID(typeof(Transform), true)]
		protected string _UnlockedGraphicComponentID = "unlocked_graphic";

		[SerializeField]
		[RequiredComponentID(typeof(Transform), true)]
		protected string _CurrentGraphicComponentID = "current_graphic";

		[SerializeField]
		[RequiredComponentID(typeof(Transform), true)]
		protected string _LockedGraphicComponentID = "locked_graphic";

		public void UpdateGraphic(int level)
		{
			int playerLevel = GameData.Get().PlayerDataHandler.Level;

			// Exactly one of the three comparisons is true for any level. For example, level 4
			// against player level 5 shows only the unlocked graphic.
			SetGraphicActive(_UnlockedGraphicComponentID, level < playerLevel);
			SetGraphicActive(_CurrentGraphicComponentID, level == playerLevel);
			SetGraphicActive(_LockedGraphicComponentID, level > playerLevel);
		}

		private void SetGraphicActive(string graphicID, bool active)
		{
			Transform graphic = UnityGuiUtils.GetComponentWithID<Transform>(gameObject, graphicID);
			// A graphic missing under its ID is skipped, and the other two are still set.
			if (graphic != null)
			{
				graphic.gameObject.SetActive(active);
			}
		}
	}
}
