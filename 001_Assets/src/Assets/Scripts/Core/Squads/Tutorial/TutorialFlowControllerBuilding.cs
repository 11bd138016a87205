/*
 * Base for tutorials tied to a building screen. Subclasses route their screen's open event to
 * ScreenOpened, which raises a counter loaded from a save key built from the building name. The
 * tutorial may start when the counter equals 1, and finishing stores 2 so later sessions
 * deactivate it at once.
 */
namespace Our
{
    public abstract class TutorialFlowControllerBuilding : TutorialFlowController
    {
        private int _CachedNumInits = 0;

        protected abstract string _BuildingName { get; }

        protected override void Start()
        {
            _CachedNumInits = GameSaveController.Get().GetInt(GetSaveString(), 0);
            base.Start();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected string GetSaveString()
        {
            return "tutorial_building_" + _BuildingName;
        }

        protected void ScreenOpened()
        {
            // Raised only in memory and never saved. With a fresh save of 0, the first screen open
            // brings it to 1 and allows the start.
            _CachedNumInits++;
        }

        protected override void OnTutorialFinished()
        {
            GameSaveController.Get().SetInt(GetSaveString(), 2);

            gameObject.SetActive(false);
        }

        protected override bool CheckStartCondition()
        {
            // A saved value of 2 from OnTutorialFinished lands here and switches the controller
            // off.
            if (_CachedNumInits >= 2)
            {
                gameObject.SetActive(false);
                return false;
            }
            else if (_CachedNumInits == 1)
            {
                return true;
            }

            return false;
        }
    }
}
