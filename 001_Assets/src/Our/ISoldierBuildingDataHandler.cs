/*
 * Gives a soldier building's soldier data handler and its skill tree lock handler.
 */
using UnityEngine;

namespace Our
{
    public interface ISoldierBuildingDataHandler
    {
        SoldierDataHandlerBase SoldierDataHandler { get; }
        ContentLockDataHandler SkillTreeLockDataHandler { get; }
    }
}
