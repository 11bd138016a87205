/*
 * Serializable list of level thresholds with sprites that returns the sprite of the highest
 * threshold at or below a requested level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    [System.Serializable]
    public class LevelSprites
    {
        private const string TAG = "LevelSprites: ";
        
        [SerializeField]
        private List<LevelData> _LevelList = new List<LevelData>();

        [System.Serializable]
        private struct LevelData
        {
            [SerializeField]
            public int _Level;

            [SerializeField]
            public Sprite _Sprite;
        }

        public Sprite FindSpriteForLevel(int level)
        {
            // Starts below every int so any qualifying entry wins; with entries 1, 5 and 10, level
            // 7 gives the level-5 sprite and level 0 gives null. Null sprites are skipped, and on
            // equal levels the first listed stays.
            int levelNumber = int.MinValue;
            Sprite retSprite = null;
            for (int i = 0; i < _LevelList.Count; ++i)
            {
                LevelData levelData = _LevelList[i];
                if (levelData._Sprite != null && levelData._Level <= level && levelData._Level > levelNumber)
                {
                    levelNumber = levelData._Level;
                    retSprite = levelData._Sprite;
                }
            }

            return retSprite;
        }
    }
}
