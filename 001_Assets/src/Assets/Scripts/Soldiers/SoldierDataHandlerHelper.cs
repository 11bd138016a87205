/*
 * Builds a list of every soldier data handler from GameData and reorders such a list so soldiers
 * whose building is built come first.
 */
using System.Collections.Generic;

namespace Our
{
    public static class SoldierDataHandlerHelper
    {
        const string TAG = "SoldierDataHandlerHelper: ";

        public static bool SortByUnlockedStatus(List<SoldierDataHandlerBase> soldierDataHandlerList)
        {
            var hasListBeenModified = false;

            // Moves each built entry forward into the first unbuilt slot, keeping both groups in
            // their original order: [U1, B1, U2, B2] becomes [B1, B2, U1, U2] and returns true.
            // The last element needs no search, and an empty list does nothing.
            for (int i = 0; i < soldierDataHandlerList.Count - 1; ++i)
            {
                if (!soldierDataHandlerList[i].BuildingDataHandler.IsBuildingBuilt)
                {
                    int nextLockedIndex = soldierDataHandlerList.FindIndex(i + 1, d => d.BuildingDataHandler.IsBuildingBuilt);

                    if (nextLockedIndex.IsValidIndex())
                    {
                        hasListBeenModified = true;
                        var unlockedSoldierDataHandler = soldierDataHandlerList[nextLockedIndex];
                        soldierDataHandlerList.RemoveAt(nextLockedIndex);
                        soldierDataHandlerList.Insert(i, unlockedSoldierDataHandler);
                    }
                }
            }

            return hasListBeenModified;
        }

        public static List<SoldierDataHandlerBase> CreateSoldierDataHandlerList()
        {
            // A new list, so sorting it does not reorder GameData's handlers.
            var soldierDataHandlerList = new List<SoldierDataHandlerBase>();
            var gameData = GameData.Get();

            for (int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i)
            {
                soldierDataHandlerList.Add(gameData.GetSoldierDataHandler(i));
            }

            return soldierDataHandlerList;
        }
    }
}
