/*
 * Workshop screen tutorial under save name "workshop". Its key differs from the built-workshop
 * tutorial because the prefixes differ. The workshop screen's open event raises the base counter,
 * and without that screen singleton the tutorial never starts.
 */
using UnityEngine;
using Our.UI;

namespace Our
{
    public class TutorialFlowControllerBuildingWorkshop : TutorialFlowControllerBuilding
    {
        protected override string _BuildingName { get { return "workshop"; } }

        protected override void Start()
        {
            base.Start();

            if (BuildingScreenWorkshop.Get() != null)
            {
                BuildingScreenWorkshop.Get()._OnScreenOpened += ScreenOpened;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (BuildingScreenWorkshop.Get() != null)
            {
                BuildingScreenWorkshop.Get()._OnScreenOpened -= ScreenOpened;
            }
        }
    }
}
