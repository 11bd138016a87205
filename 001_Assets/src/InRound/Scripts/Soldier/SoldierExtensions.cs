/*
 * Extension methods that let any ISpecialAbilityTarget update its targetable flag from the scene's
 * active special ability and find its nearest grid cell. Both grid methods read the scene
 * controller's active grid, and GetGridIndex builds on FindClosestCell.
 */
using UnityEngine;

namespace Our
{
    public static class ISpecialAbilityTargetExtensions
    {
        private const string TAG = "ISpecialAbilityTargetExtensions: ";

        public static void UpdateSpecialAbilitySelection(this ISpecialAbilityTarget self, CombatSceneController combatSceneController)
        {
            SoldierSpecialAbilityHandler abilityHandler = combatSceneController.ActiveSpecialAbility;
            // With no active ability, every target is marked not targetable.
            if (abilityHandler == null)
            {
                self.IsTargetableByActiveAbility = false;
                return;
            }

            self.IsTargetableByActiveAbility = abilityHandler.CanTarget(self);
        }

        public static void ResetSpecialAbilitySelection(this ISpecialAbilityTarget self)
        {
            self.IsTargetableByActiveAbility = false;
        }

        public static Vector2 GetGridIndex(this ISpecialAbilityTarget self)
        {
            GridCell gridCell = self.FindClosestCell();
            // Integer cell indices are returned as float components of a Vector2.
            return new Vector2(gridCell.CellIndexX, gridCell.CellIndexY);
        }

        public static GridCell FindClosestCell(this ISpecialAbilityTarget self)
        {
            return CombatSceneController.Get().ActiveGrid.GetClosestCell(self.transform.position);
        }
    }
}
