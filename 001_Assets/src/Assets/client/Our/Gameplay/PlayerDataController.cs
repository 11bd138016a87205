/*
 * Hosts a single scene component that keeps a static instance for Get. Its Start adds cheat
 * buttons to the debug menu, but only when a debug menu exists. Its Update advances every
 * GameDataTimer once per frame, so those timers tick only while this component is active.
 */
using UnityEngine;

namespace Our
{
    public class PlayerDataController : MonoBehaviour
    {
        private const string TAG = "PlayerDataController: ";

        // ----------------------------------------------------------------------------------------

        private static PlayerDataController _Instance;

        public static PlayerDataController Get()
        {
            return _Instance;
        }

        protected void Awake()
        {
            // Singleton
            if (_Instance == null)
            {
                // The first instance to wake becomes the singleton.
                _Instance = this;
            }
            else
            {
                // A later duplicate only logs this error and stays alive. Get keeps returning the
                // first instance.
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }
        }

        protected void Start()
		{
            DebugMenu debugMenu = DebugMenu.Get();
            if (debugMenu != null)
            {
                DebugMenuGroup group = debugMenu.AddGroup("Cheats");

                DebugMenuGroup experienceGroup = group;
                experienceGroup.AddButton("Add Experience", () => GameData.Get().PlayerDataHandler.AddDebugExperience(20));

                DebugMenuGroup playerAssetGroup = debugMenu.AddGroup("Cheats").AddGroup("Currency");
				
				playerAssetGroup.AddButton("Add Coins",             () => { GameData.Get().PlayerDataHandler.AddCoins(1000); });
				playerAssetGroup.AddButton("Add Gems",              () => { GameData.Get().PlayerDataHandler.AddHardCurrency(10000); });
				playerAssetGroup.AddButton("Add Junk",              () => { GameData.Get().PlayerDataHandler.AddResources(1000); });
            }
        }

        // ----------------------------------------------------------------------------------------

        protected void Update()
        {
            // Timers depend on this per-frame call.
            GameDataTimer.UpdateAllTimers();
        }

    }
}
