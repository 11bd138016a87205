/*
 * Mud trap whose range is its own grid footprint; each frame it refreshes its targets through
 * TrapBase and calls TriggerTrap, which only runs the base method, whose body is empty.
 */
using UnityEngine;

namespace Our
{
    public class TrapMud : TrapBase
    {
        private const string TAG = "TrapMud: ";
        public override TrapDataHandlerBase CachedDataHandler
        {
            get
            {
                return GameData.Get().TrapMudDataHandler;
            }
        }

        protected override int GetGridTargettingRange()
        {
            return CachedDataHandler._GridSizeX;
        }

        public TrapMudDataHandler.TrapMudProperties TrapMudProperties
        {
            get
            {
                return CachedTrapProperties as TrapMudDataHandler.TrapMudProperties;
            }
        }

        protected override void Update()
        {
            base.Update();

            TriggerTrap();
        }

        protected override void TriggerTrap()
        {
            base.TriggerTrap();
        }
    }
}
