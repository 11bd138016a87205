/*
 * Scrapyard tutorial under save name "scrapyard". The scrapyard screen's open event drives the
 * base counter. The handler is removed in OnDisable, and both steps are skipped when the screen
 * singleton is absent, so no start occurs then.
 */
using UnityEngine;
using Our.UI;

namespace Our
{
    public class TutorialFlowControllerBuildingScrapyard : TutorialFlowControllerBuilding
    {
        protected override string _BuildingName { get { return "scrapyard"; } }

        protected override void Start()
        {
            base.Start();

            if (BuildingScreenScrapyard.Get() != null)
            {
                BuildingScreenScrapyard.Get()._OnScreenOpened += ScreenOpened;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (BuildingScreenScrapyard.Get() != null)
            {
                BuildingScreenScrapyard.Get()._OnScreenOpened -= ScreenOpened;
            }
        }
    }
}
