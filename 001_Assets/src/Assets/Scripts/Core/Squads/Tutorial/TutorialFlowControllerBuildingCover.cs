/*
 * Cover tutorial under save name "cover". The cover building screen's open event feeds the base
 * counter. The event is unsubscribed on disable, and both steps are skipped when that screen
 * singleton is absent, which leaves the tutorial unable to start.
 */
using UnityEngine;
using Our.UI;

namespace Our
{
    public class TutorialFlowControllerBuildingCover : TutorialFlowControllerBuilding
    {
        protected override string _BuildingName { get { return "cover"; } }

        protected override void Start()
        {
            base.Start();

            if (BuildingScreenCover.Get() != null)
            {
                BuildingScreenCover.Get()._OnScreenOpened += ScreenOpened;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (BuildingScreenCover.Get() != null)
            {
                BuildingScreenCover.Get()._OnScreenOpened -= ScreenOpened;
            }
        }
    }
}
