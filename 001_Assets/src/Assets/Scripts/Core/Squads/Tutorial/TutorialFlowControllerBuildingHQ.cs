/*
 * Headquarters tutorial under save name "headquarters". Opening the headquarters screen raises the
 * base counter that gates the start. When the screen singleton is missing at Start, the counter
 * keeps its saved value and the tutorial never becomes eligible.
 */
using UnityEngine;
using Our.UI;

namespace Our
{
    public class TutorialFlowControllerBuildingHQ : TutorialFlowControllerBuilding
    {
        protected override string _BuildingName { get { return "headquarters"; } }

        protected override void Start()
        {
            base.Start();

            if (BuildingScreenHeadquarters.Get() != null)
            {
                BuildingScreenHeadquarters.Get()._OnScreenOpened += ScreenOpened;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (BuildingScreenHeadquarters.Get() != null)
            {
                BuildingScreenHeadquarters.Get()._OnScreenOpened -= ScreenOpened;
            }
        }
    }
}
