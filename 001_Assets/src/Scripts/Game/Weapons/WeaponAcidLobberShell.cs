/*
 * Mortar shell that, on impact, leaves an acid lobber trap on the closest grid cell when the
 * trap's footprint fits there, and then finishes the normal shell impact with a factor of 1.
 */
using UnityEngine;

namespace Our
{
    public class WeaponAcidLobberShell : WeaponMortarShell
    {
        private const string TAG = "WeaponAcidLobberShell: ";

        [HideInInspector, SerializeField]
        public GameObject AcidLobberTrapPrefab;
        public int _TrapLevel = 1;

        protected override void OnImpact(Vector3 impactPosition)
        {
            // The prefab's component is used only to test placement against its grid footprint
            // before anything spawns.
            TrapAcidLobber dummy = AcidLobberTrapPrefab.GetComponent<TrapAcidLobber>();
            bool spacePlaceable = Grid.GetActiveGrid().CheckPlacement(dummy, impactPosition, dummy.CachedDataHandler._GridSizeX, dummy.CachedDataHandler._GridSizeY);

            if (spacePlaceable)
            {
                GridCell closestCell = Grid.GetActiveGrid().GetClosestCell(impactPosition);
                GameObject spawnedTrap = Instantiate(AcidLobberTrapPrefab, closestCell.GetWorldPos(), Quaternion.identity) as GameObject;
                dummy = spawnedTrap.GetComponent<TrapAcidLobber>();
                // The spawned trap receives the shell's trap level and its cover reduction value.
                dummy.SetLevel(_TrapLevel);
                dummy._CoverReductionEffectiveness = _CoverReductionEffectiveness;
            }

            Debug.DrawLine(impactPosition, impactPosition + Vector3.up, Color.red, 10);

            base.OnImpact(impactPosition, 1);
        }
    }
}
