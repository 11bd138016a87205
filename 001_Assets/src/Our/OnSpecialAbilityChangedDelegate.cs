/*
 * Callback passed the soldier's new SoldierSpecialAbilityHandler after it changes.
 */
namespace Our {
    public delegate void OnSpecialAbilityChangedDelegate ( SoldierSpecialAbilityHandler newSpecialAbility );
}
