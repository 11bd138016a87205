/*
 * A scene singleton exposing multicast delegate fields. They announce grid changes (covers, power
 * generators, turrets, traps and soldiers) and soldiers entering or leaving cover. Other code
 * subscribes with += and invokes the fields directly. The generator, power-grid, turret and trap
 * delegates get empty lambdas at declaration, and the cover and soldier ones get empty stub
 * methods in Awake, so each has at least one target once Awake has run on the registered instance.
 */
using UnityEngine;

namespace Our
{
    // singleton for storing delegates for callbacks
    public class CombatSceneDelegates : MonoBehaviour
    {
        private const string TAG = "CombatSceneDelegates: ";

        /// <summary>
        /// Set by the first Awake, and returned by Get.
        /// </summary>
        private static CombatSceneDelegates _Instance = null;

        public delegate void GridOnCoverAddedDelegate(Cover cover);
        /// <summary>
        /// Null until Awake adds CoverStub.
        /// </summary>
        public GridOnCoverAddedDelegate GridOnCoverAdded;

        public delegate void GridOnCoverRemovedDelegate(Cover cover);
        public GridOnCoverRemovedDelegate GridOnCoverRemoved;

        public delegate void GridOnPowerGeneratorAddedDelegate(PowerGeneratorBase generator);
        /// <summary>
        /// Starts with an empty lambda, so invoking it needs no null check, even before Awake.
        /// </summary>
        public GridOnPowerGeneratorAddedDelegate GridOnPowerGeneratorAdded = (a) => { };

        public delegate void GridOnPowerGeneratorRemovedDelegate(PowerGeneratorBase generator);
        public GridOnPowerGeneratorRemovedDelegate GridOnPowerGeneratorRemoved = (a) => { };

        public delegate void GridOnPowerGridStateChangedDelegate();
        public GridOnPowerGridStateChangedDelegate GridOnPowerGridStateChanged = () => { };

        public delegate void GridOnSoldierAddedDelegate(Soldier soldier);
        public GridOnSoldierAddedDelegate GridOnSoldierAdded;

        public delegate void GridOnSoldierRemovedDelegate(Soldier soldier);
        public GridOnSoldierRemovedDelegate GridOnSoldierRemoved;

        public delegate void GridOnSoldierWillMoveDelegate(Soldier soldier);
        public GridOnSoldierWillMoveDelegate GridOnSoldierWillMove;

        public delegate void GridOnTurretAddedDelegate(TurretBase turret);
        public GridOnTurretAddedDelegate GridOnTurretAdded = (a) => { };

        public delegate void GridOnTurretRemovedDelegate(TurretBase turret);
        public GridOnTurretRemovedDelegate GridOnTurretRemoved = (a) => { };

        public delegate void GridOnTrapAddedDelegate(TrapBase trap);
        public GridOnTrapAddedDelegate GridOnTrapAdded = (a) => { };

        public delegate void GridOnTrapRemovedDelegate(TrapBase trap);
        public GridOnTrapRemovedDelegate GridOnTrapRemoved = (a) => { };

        public delegate void SoldierOnEnterCoverDelegate(Soldier soldier, Cover cover, CoverPoint coverPoint);
        public SoldierOnEnterCoverDelegate SoldierOnEnterCover;

        public delegate void SoldierOnLeaveCoverDelegate(Soldier soldier, Cover cover, CoverPoint coverPoint);
        public SoldierOnLeaveCoverDelegate SoldierOnLeaveCover;

        public static CombatSceneDelegates Get()
        {
            return _Instance;
        }

        // Unity callbacks
        void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists!");
                // A duplicate returns before the stubs are added, so its cover and soldier
                // delegates stay null and would throw if invoked.
                return;
            }

            // add default callbacks
            GridOnCoverAdded += CoverStub;
            GridOnCoverRemoved += CoverStub;

            GridOnSoldierAdded += SoldierStub;
            GridOnSoldierRemoved  += SoldierStub;
            GridOnSoldierWillMove += SoldierStub;

            SoldierOnEnterCover += SoldierCoverStub;
            SoldierOnLeaveCover += SoldierCoverStub;
        }

        /// <summary>
        /// Empty methods that exist only as delegate targets. Unlike the lambdas above, these named
        /// methods can be removed later with -=.
        /// </summary>
        public void CoverStub(Cover cover) { /* Empty implementation */ }
        public void SoldierStub(Soldier soldier) { /* Empty implementation */ }
        public void SoldierCoverStub(Soldier soldier, Cover cover, CoverPoint coverPoint) { /* Empty implementation */ }

    }
}
