/*
 * Content-lock GUI for a soldier building. After base.Start, it takes the skill-tree lock handler
 * from the SoldierBuildingScreenBase on its parent screen and returns it from
 * ContentLockDataHandler, which is null until then.
 */
using UnityEngine;

namespace Our.UI
{
	public class SoldierContentLockGui : ContentLockGuiBase
	{
		private const string TAG = "SoldierContentLockGui: ";

		private ContentLockDataHandler _ContentLockDataHandler;

		protected override ContentLockDataHandler ContentLockDataHandler
		{
			get
			{
				return _ContentLockDataHandler;	
			}
		}

		protected new void Start()
		{
			base.Start();

			SoldierBuildingScreenBase soldierBuildingGUI = ParentScreen.GetComponent<SoldierBuildingScreenBase>();
			_ContentLockDataHandler = soldierBuildingGUI.SoldierData.SoldierBuildingDataHandler.SkillTreeLockDataHandler;
		}
	}
}
