/*
 * Tracks whether content gated by a building's level has been unlocked, saving the flag as an int
 * under a save key the caller supplies. Initialize must run before any other call: it loads the
 * saved flag and subscribes to the building's level changes. Each level change raises
 * _OnCanBeUnlocked while the content is locked and the level requirement is met; Unlock then saves
 * 1.
 */
using System;
using UnityEngine;

namespace Our
{
    using Action = System.Action;
    public class ContentLockDataHandler
    {
        private const string TAG = "ContentLockDataHandler: ";

        public Action _OnCanBeUnlocked;
        private BuildingDataHandlerBase _BuildingDataHandler;
        private string _StateSaveKey;

        public bool IsUnlocked { get; private set; }
        public int UnlockLevel { get; private set; }

        public ContentLockDataHandler()
        {
        }

        public void Initialize(ContentLockData contentLockData, BuildingDataHandlerBase buildingDataHandler, int unlockLevel, string stateSaveKey)
        {
            _BuildingDataHandler = buildingDataHandler;
            UnlockLevel = unlockLevel;
            _StateSaveKey = stateSaveKey;
            // A missing key reads as 0, so the content starts locked.
            IsUnlocked = GameSaveController.Get().GetInt(_StateSaveKey, 0) != 0;

            // Unsubscribing first stops repeated Initialize calls from firing _OnCanBeUnlocked
            // more than once per level change.
            _BuildingDataHandler._OnBuildingLevelChanged -= OnBuildingLevelChanged;
            _BuildingDataHandler._OnBuildingLevelChanged += OnBuildingLevelChanged;
        }

        public bool CanBeUnlocked()
        {
            if (!IsUnlocked && UnlockLevel <= _BuildingDataHandler.BuildingLevel)
            {
                return true;
            }

            return false;
        }

        public void Unlock()
        {
            if (CanBeUnlocked())
            {
                GameSaveController.Get().SetInt(_StateSaveKey, 1);
                IsUnlocked = true;
            }
        }

        void OnBuildingLevelChanged(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
        {
            if (!IsUnlocked)
            {
                if (CanBeUnlocked())
                {
                    if (_OnCanBeUnlocked != null)
                    {
                        _OnCanBeUnlocked();
                    }
                }
            }
        }
    }
}
