/*
 * Rifleman tutorial under save name "rifleman". BuildingScreenRiffleman's open event raises the
 * base counter so the tutorial can start. When that singleton is absent, neither subscription
 * happens and the tutorial cannot reach its start count.
 */
using UnityEngine;
using Our.UI;

namespace Our
{
    public class TutorialFlowControllerBuildingRifleman : TutorialFlowControllerBuilding
    {
        protected override string _BuildingName { get { return "rifleman"; } }

        protected override void Start()
        {
            base.Start();

            if (BuildingScreenRiffleman.Get() != null)
            {
                BuildingScreenRiffleman.Get()._OnScreenOpened += ScreenOpened;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (BuildingScreenRiffleman.Get() != null)
            {
                BuildingScreenRiffleman.Get()._OnScreenOpened -= ScreenOpened;
            }
        }
    }
}
