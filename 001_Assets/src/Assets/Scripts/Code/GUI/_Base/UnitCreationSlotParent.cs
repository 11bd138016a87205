/*
 * Abstract base for the container of unit creation slots. Subclasses supply the slot count and the
 * slot at each index. The base offers a nearest-slot search, a lookup by slot index and an overlap
 * test against the slot area. Awake resolves UnitSlotParent, which the overlap test needs.
 */
using UnityEngine;

namespace Our.UI
{
    public abstract class UnitCreationSlotParent : ScreenComponentBase
    {
        private const string TAG = "UnitCreationSlotParent: ";

        [RequiredComponentID(typeof(Transform), true)]
        [SerializeField]
        protected string _UnitCreationSlotParentComponentID = "unit_creation_slot_parent";

        protected Transform UnitSlotParent { get; private set; }

        protected abstract int GetUnitIndicatorsCount();

        protected abstract IUnitCreationSlot GetUnitIndicator(int index);

        private void UpdateComponentsWithID()
        {
            UnitSlotParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_UnitCreationSlotParentComponentID);
        }

        public IUnitCreationSlot FindClosestCreatedUnitIndicator(Vector3 worldPosition)
        {
            // Linear scan over squared distances. Because the test is strict, the lower index wins
            // a tie, and the result is null when there are no slots.
            IUnitCreationSlot closestInstance = null;
            float closestInstanceDistance = float.MaxValue;
            for (int i = 0; i < GetUnitIndicatorsCount(); ++i)
            {
                IUnitCreationSlot instanceInfo = GetUnitIndicator(i);
                float dist = (instanceInfo.transform.position - worldPosition).sqrMagnitude;
                if (dist < closestInstanceDistance)
                {
                    closestInstanceDistance = dist;
                    closestInstance = instanceInfo;
                }
            }
            return closestInstance;
        }

        public IUnitCreationSlot GetUnitIndicatorForSlot(int slotIndex)
        {
            IUnitCreationSlot result = null;

            // Stops at the first slot with a matching index and returns null when none matches.
            for (int i = 0; result == null && i < GetUnitIndicatorsCount(); ++i)
            {
                IUnitCreationSlot instancInfo = GetUnitIndicator(i);
                if (instancInfo.SlotIndex == slotIndex)
                {
                    result = instancInfo;
                }
            }
            return result;
        }

        public bool OverlapsWithUnitIndicators(RectTransform transform)
        {
            // One four-corner buffer shared by both bounds calculations.
            Vector3[] tempCorners = new Vector3[4];

            Bounds boundsA = UnitSlotParent.GetRectTransform().CalculateBounds(tempCorners);
            Bounds boundsB = transform.CalculateBoundsRelativeToParent(UnitSlotParent, tempCorners);

            // Expand to make comparison more tolerant.
            Vector3 expansion = new Vector3(0f, 0f, 1f);
            boundsA.Expand(expansion);

            return boundsA.Intersects(boundsB);
        }

        protected void Awake()
        {
            // Runs before the base Awake, so UnitSlotParent is set first.
            UpdateComponentsWithID();

            base.Awake();
        }
    }
}
