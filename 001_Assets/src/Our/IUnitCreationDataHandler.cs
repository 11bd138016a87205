/*
 * Starts unit creation with or without a slot index. Each StartCreating overload has a matching
 * CanStartCreating, and GetFirstFreeSlotIndex finds an open slot.
 */
using UnityEngine;

namespace Our
{
    public interface IUnitCreationDataHandler
    {
        string GameDataTypeID { get; }
        Sprite ProfileSprite { get; }
        Sprite InjuredSprite { get; }

        bool CanStartCreating();
        bool CanStartCreating(int slotIndex);
        void StartCreating ();
        void StartCreating (int slotIndex);
        int GetFirstFreeSlotIndex();
    }
}
