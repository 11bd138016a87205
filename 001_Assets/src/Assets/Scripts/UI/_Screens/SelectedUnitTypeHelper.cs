namespace Our.UI
{
    /// <summary>
    /// Kinds of army items taken into combat (spawn buttons, units selected on the gameplay screen).
    /// </summary>
    public static class SelectedUnitTypeHelper
    {
        public enum UnitType
        {
            eSoldier = 0,
            eCover = 1,
            eCommanderAbility = 2
        }
    }
}
