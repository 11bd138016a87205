/*
 * Arsenal tutorial under save name "arsenal". It routes the arsenal screen's open event into the
 * base counter, subscribing after base.Start loads the saved count. When the screen singleton is
 * absent, nothing raises the counter, so the tutorial cannot start.
 */
using UnityEngine;
using Our.UI;

namespace Our
{
    public class TutorialFlowControllerBuildingArsenal : TutorialFlowControllerBuilding
    {
        protected override string _BuildingName { get { return "arsenal"; } }

        protected override void Start()
        {
            base.Start();

            if (BuildingScreenArsenal.Get() != null)
            {
                BuildingScreenArsenal.Get()._OnScreenOpened += ScreenOpened;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (BuildingScreenArsenal.Get() != null)
            {
                BuildingScreenArsenal.Get()._OnScreenOpened -= ScreenOpened;
            }
        }
    }
}
