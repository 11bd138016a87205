/*
 * Acid pool trap that damages every target in its area on a fixed tick until its lifetime runs
 * out. Start first removes the oldest acid trap in the cell once the cell's stack limit is
 * reached, then lets TrapBase place the trap on the grid. Each frame, TrapBase.Update refreshes
 * the target lists, and this class either expires the trap or applies tick damage. Cover entering
 * the area takes one large hit and ends the trap at once.
 */
using UnityEngine;
using Quanolix.Utility;

namespace Our
{
	public class TrapAcidLobber : TrapBase
	{
        private const string TAG = "TrapAcidLobber: ";

        [SerializeField]
        protected int _MaxStacksPerCell = 1;

		protected override void Start()
		{
            GridCell currentCell = Grid.GetActiveGrid().GetClosestCell(transform.position);
			// This runs before base.Start, which is where this trap adds itself to the grid, so
			// the occupiers seen here are earlier traps only.
			if (currentCell.HasTrap() && currentCell.TrapLayer.Occupiers.Count >= _MaxStacksPerCell)
            {
                int oldestTrapIndex = 0;
                for (int trapIndex = 0; trapIndex < currentCell.TrapLayer.Occupiers.Count; ++trapIndex)
                {
                    TrapBase trapInstance = currentCell.TrapLayer.Occupiers[trapIndex];
                    // The <= lets later entries win ties: for acid traps spawned at [5, 3, 3],
                    // index 1 and then index 2 replace the pick, so index 2 is removed.
                    if (trapInstance.TimeSpawned <= currentCell.TrapLayer.Occupiers[oldestTrapIndex].TimeSpawned)
                    {
                        if (trapInstance is TrapAcidLobber)
                        {
                            oldestTrapIndex = trapIndex;
                        }
                    }
                }

                // The index stays 0 when no acid trap is older than entry 0, so the cast can give
                // null and nothing is removed.
                TrapAcidLobber trap = currentCell.TrapLayer.Occupiers[oldestTrapIndex] as TrapAcidLobber;

                if (trap != null)
                {
                    trap.DisintegrateTrap();
                }
            }
            base.Start();
		}

		public override TrapDataHandlerBase CachedDataHandler
		{
			get
            {
                return GameData.Get().TrapAcidLobberDataHandler;
            }
		}

        private TrapAcidLobberDataHandler.TrapAcidLobberProperties TrapAcidLobberProperties
        {
            get
            {
                return CachedTrapProperties as TrapAcidLobberDataHandler.TrapAcidLobberProperties;
            }
        }

        protected override void Update()
        {
            base.Update();

            // Lifetime is measured from the TimeSpawned stamp set in base.Start; until it is
            // exceeded, damage is tried every frame.
            if (Time.timeSinceLevelLoad - _TimeSpawned > TrapAcidLobberProperties._Duration)
            {
                DisintegrateTrap();
            }
            else
            {
                TriggerTrap();
            }
        }

        protected override int GetGridTargettingRange()
        {
            return CachedDataHandler._GridSizeX;
        }

        protected override TrapBase.TrapTarget CreateTrapTarget(IDamageReceiver target)
        {
            // Acid targets carry their own last-hit time, which TriggerTrap needs for tick
            // spacing.
            return new AcidTrapTarget(target, Time.timeSinceLevelLoad);
        }

		protected override void DisintegrateTrap ()
		{
			base.DisintegrateTrap ();
		}

		protected override void TriggerTrap ()
		{
			// The cast in the foreach holds because CreateTrapTarget builds every list entry as an
			// AcidTrapTarget.
			foreach (AcidTrapTarget target in GetTargetsInRange ())
			{
				// A new target was already hit in OnTargetFound at its found time, so with a 0.5
				// tick a target found at 10.0 is hit again only once the time passes 10.5.
				if ((Time.timeSinceLevelLoad - target._LastDamageInflictTime) > TrapAcidLobberProperties._DamageTickDuration)
				{
					target._LastDamageInflictTime = Time.timeSinceLevelLoad;
                    target._Target.GetActionCentral().DoAction(DamageAction.WeaponFire(this, target._Target, TrapAcidLobberProperties._Damage, DamageAction.EDoDamage.WhenActivated));
				}
			}
		}

        protected override void OnTargetFound(IDamageReceiver target)
        {
            float damage = TrapAcidLobberProperties._Damage;

			if (target is Cover)
			{
				// The hit stands in for a whole lifetime of ticks, capped at 25: a duration of 5
				// with a 0.5 tick multiplies the damage by 10, and a duration of 20 hits the cap.
				damage *= Mathf.Min(TrapAcidLobberProperties._Duration / TrapAcidLobberProperties._DamageTickDuration, 25f);
				
				target.GetActionCentral().DoAction(DamageAction.WeaponFire(this, target, (float)damage, DamageAction.EDoDamage.WhenActivated));
                DisintegrateTrap();
                return;
            }

			target.GetActionCentral().DoAction(DamageAction.WeaponFire(this, target, (float)damage, DamageAction.EDoDamage.WhenActivated));
        }

		protected class AcidTrapTarget : TrapBase.TrapTarget
		{
			public float _LastDamageInflictTime;

			public AcidTrapTarget (IDamageReceiver target, float timeFound) : base (target, timeFound)
			{
				_LastDamageInflictTime = timeFound;
			}
		}
	}
}
