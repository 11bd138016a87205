/*
 * Callback passed the combat scene controller whose command points changed; the new value is read
 * from it.
 */
namespace Our {
    public delegate void OnCommandPointsChangedDelegate ( CombatSceneController controller );
}
