/*
 * Adapts the combat scene controller for the defense editor, where command points act as a fixed
 * budget instead of regenerating. Placing a power generator, turret or trap subtracts that item's
 * command point cost, and switching the military base into MilitaryBase mode adds the maximum
 * back. Start subscribes to these events and OnDestroy removes the same handlers, so the two lists
 * must stay matched.
 */
using UnityEngine;

namespace Our
{
    public class DefenseEditorController : CombatSceneController
    {
        #region Types and Constants
        /// <summary>
        /// Hides the base class TAG so log lines from this class carry its own prefix.
        /// </summary>
        private new const string TAG = "DefenseEditorController: ";
        #endregion

        #region Editor - Assigned
        [SerializeField]
        protected GameObject _EmplacementPickupParticles;
        #endregion

        #region Static Functions
        public static new DefenseEditorController Get()
        {
            // Returns null when the shared instance is a CombatSceneController of some other type.
            return _Instance as DefenseEditorController;
        }
        #endregion

        #region Properties
        public GameObject EmplacementPickupParticles
        {
            get { return _EmplacementPickupParticles; }
        }
        #endregion

        #region MonoBehaviour Functions
        protected override void Start()
        {
            MilitaryBaseController.Get().OnBaseModeChanged += OnBaseModeChanged;

            base.Start();

            // Assigned after base.Start, so this zero is the rate left in effect whatever the base
            // setup assigned.
            _CommandPointsReplenishRate = 0;

            CombatSceneDelegates.Get().GridOnPowerGeneratorAdded += OnPowerGeneratorAdded;
            CombatSceneDelegates.Get().GridOnTurretAdded += OnTurretAdded;
            CombatSceneDelegates.Get().GridOnTrapAdded += OnTrapAdded;
        }

        protected void OnDestroy()
        {
            MilitaryBaseController.Get().OnBaseModeChanged -= OnBaseModeChanged;

            CombatSceneDelegates.Get().GridOnPowerGeneratorAdded -= OnPowerGeneratorAdded;
            CombatSceneDelegates.Get().GridOnTurretAdded -= OnTurretAdded;
            CombatSceneDelegates.Get().GridOnTrapAdded -= OnTrapAdded;
        }
        #endregion

        #region Private Functions
        private void OnBaseModeChanged(MilitaryBaseController.MilitaryBaseMode newMode)
        {
            if (newMode == MilitaryBaseController.MilitaryBaseMode.MilitaryBase)
            {
                // Adds the full maximum, not just the missing amount; any capping is up to
                // IncreaseCommandPoints.
                IncreaseCommandPoints(MaximumCommandPoints);
            }
        }

        private void OnPowerGeneratorAdded(PowerGeneratorBase generator)
        {
            // The cost comes from the properties cached on the placed item; turrets and traps
            // below follow the same pattern.
            DecreaseCommandPoints(generator.CachedGeneratorProperties._CommandPointsCost);
        }

        private void OnTurretAdded(TurretBase turret)
        {
            DecreaseCommandPoints(turret.CachedTurretProperties._CommandPointsCost);
        }

        private void OnTrapAdded(TrapBase trap)
        {
            DecreaseCommandPoints(trap.CachedTrapProperties._CommandPointsCost);
        }
        #endregion
    }
}
