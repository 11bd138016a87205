/*
 * Hospital tutorial under save name "hospital". The hospital screen's open event feeds the base
 * counter, which is subscribed in Start and removed on disable. Without that screen singleton, no
 * opens are counted and the tutorial stays idle.
 */
using UnityEngine;
using Our.UI;

namespace Our
{
    public class TutorialFlowControllerBuildingHospital : TutorialFlowControllerBuilding
    {
        protected override string _BuildingName { get { return "hospital"; } }

        protected override void Start()
        {
            base.Start();

            if (BuildingScreenHospital.Get() != null)
            {
                BuildingScreenHospital.Get()._OnScreenOpened += ScreenOpened;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (BuildingScreenHospital.Get() != null)
            {
                BuildingScreenHospital.Get()._OnScreenOpened -= ScreenOpened;
            }
        }
    }
}
