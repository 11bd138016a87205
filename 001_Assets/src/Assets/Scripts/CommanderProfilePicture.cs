using UnityEngine;
using System.Collections.Generic;
using System;

namespace Our
{
    [Serializable]
    public class CommanderProfilePicture
    {
        private const string TAG = "CommanderProfilePicture: ";
        public const string _ProfilePictureSaveKey = "PlayerProfilePictureHash";
        /// <summary>
        /// Fallback used when nothing is saved yet. Hashes have the form "SH.&lt;soldier
        /// id&gt;.&lt;frame level&gt;", the same form that EncodePictureDataToString builds.
        /// </summary>
        private const string _DefaultProfilePictureHash = "SH.Rifleman.0";

        /// <summary>
        /// Called when this profile picture changes.
        /// </summary>
        public OnProfilePictureChangedDelegate _OnProfilePictureChanged;

        /// <summary>
        /// Get the picture data for this profile.
        /// Picture data includes the picture, frame and the hash which represents these two.
        /// Data is received based on the chosen profile picture hash.
        /// </summary>
        /// <returns></returns>
        public ProfilePictureData GetCurrentProfilePicture()
        {
            string hash = GetCurrentProfilePictureHash();
            return DecodeDataFromString(hash);
        }

        /// <summary>
        /// Returns a string representing the current picture data for this profile in a hash.
        /// This is used for frame and icons and all the other data we need.
        /// </summary>
        /// <returns></returns>
        public string GetCurrentProfilePictureHash()
        {
            // Returns the saved string as stored. It is not validated here, so callers that decode
            // it can still get a picture without an icon.
            return GameSaveController.Get().GetString(_ProfilePictureSaveKey, _DefaultProfilePictureHash);
        }

        /// <summary>
        /// Set the profile picture we want to use for this commander.
        /// Currently it accepts only a soldier of players choice.
        /// </summary>
        /// <param name="hash"></param>
        public bool SetProfilePicture(string hash)
        {
            ProfilePictureData picture;
            if (IsHashValid(hash, out picture))
            {
                // The hash is saved only after it decodes to both an icon and a frame. Listeners
                // are told after the save, so reading back in the callback returns the new hash.
                GameSaveController.Get().SetString(_ProfilePictureSaveKey, hash);
                if (_OnProfilePictureChanged != null)
                {
                    // Listeners are invoked only when the change succeeds.
                    _OnProfilePictureChanged.Invoke(picture);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Prepare a list of all profile pictures that player can choose from.
        /// </summary>
        /// <returns></returns>
        public List<ProfilePictureData> GetAllProfilePictures()
        {
            // There is one entry for every soldier and frame pair, and locked ones are included
            // with isAvailable false. For example, 3 soldiers and 4 frames give 12 entries.
            List<ProfilePictureData> availableProfilePictures = new List<ProfilePictureData>();
            // Get all soldier data on the map.
            foreach (GameDataHandlerBase data in GameData.Get().AllDataHandlers.Values)
            {
                // Get only soldier data.
                SoldierDataHandlerBase soldierData = data as SoldierDataHandlerBase;
                if (soldierData != null)
                {
                    // List current profile pictures, based on the soldier level.
                    for (int i = 0; i < _ProfilePictureFramesList.Count; i++)
                    {
                        // Is it available to the player.
                        bool isAvailable = soldierData.CurrentSoldierBuildingLevel >= _ProfilePictureFramesList[i]._AvailableFromLevel;
                        // Calculate the hash.
                        string hash = EncodePictureDataToString(soldierData, _ProfilePictureFramesList[i]._AvailableFromLevel);
                        // Create new profile picture.
                        ProfilePictureData profile = new ProfilePictureData(soldierData.SoldierStandardSprite,
                                                                            _ProfilePictureFramesList[i]._Icon,
                                                                            hash,
                                                                            _ProfilePictureFramesList[i]._AvailableFromLevel,
                                                                            isAvailable);
                        // Add it to our list.
                        availableProfilePictures.Add(profile);
                    }
                }
            }

            return availableProfilePictures;
        }

        /// <summary>
        /// Find out which sprite is the best fit for this level.
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private int GetFrameIndexForLevel(int level)
        {
            bool found = false;
            int result = 0;
            // Among frames whose level is at most the given level, this keeps the smallest gap. On
            // equal gaps the later index wins. For example, frames at 1, 5 and 10 with level 7
            // pick index 1, a gap of 2.
            for (int i = 0; i < _ProfilePictureFramesList.Count; i++)
            {
                // First check if we have reached the required level.
                if (_ProfilePictureFramesList[i]._AvailableFromLevel <= level)
                {
                    // Check if this frame is closer to your level.
                    if ((level - _ProfilePictureFramesList[result]._AvailableFromLevel) >= (level - _ProfilePictureFramesList[i]._AvailableFromLevel))
                    {
                        result = i;
                        // Yeeeey we found it!!
                        found = true;
                    }
                }
            }

            // If no frame qualifies, this logs and still returns index 0.
            if (!found)
            {
                Debug.LogError(TAG + "Uset profile picture frames data is not set up correctly. ");
            }

            return result;
        }

        /// <summary>
        /// Returns true if player has this profile picture available to him.
        /// </summary>
        /// <param name="hash"></param>
        /// <returns></returns>
        protected bool IsHashValid(string hash)
        {
            ProfilePictureData emptyVariable;
            return IsHashValid(hash, out emptyVariable);
        }

        /// <summary>
        /// Checks if this hash is valid and can be used.
        /// </summary>
        /// <param name="hash"></param>
        /// <returns></returns>
        protected bool IsHashValid(string hash, out ProfilePictureData picture)
        {
            ProfilePictureData result = DecodeDataFromString(hash);
            // Valid only means both sprites resolved. The icon stays null when the prefix is not
            // "SH" or the soldier id is unknown. PrerequisitesMet is not checked here.
            if (result != null && result.Icon != null && result.Frame != null)
            {
                picture = result;
                return true;
            }
            picture = null;
            return false;
        }

        /// <summary>
        /// It will decode the pictures data from the hash.
        /// This is needed in order to save profile picture state between the sessions.
        /// </summary>
        /// <param name="hash"></param>
        /// <returns></returns>
        public ProfilePictureData DecodeDataFromString(string hash)
        {
            // Null or empty input gives null without logging.
            if (hash.IsEmptyOrNull()) { return null; }

            Sprite icon = null;
            string[] hashPieces = hash.Split('.');
            // The hash needs exactly three dot-separated pieces, so a soldier id containing '.'
            // cannot round-trip.
            if (hashPieces.Length != 3) { Debug.LogError(TAG + "Profile picture hash is wrong!"); return null; }
            // int.Parse throws on a non-numeric third piece instead of returning null.
            int level = int.Parse(hashPieces[2]);
            // The frame is resolved from the parsed level, not matched exactly. For example,
            // "SH.X.7" with frames at 1, 5 and 10 yields the level 5 frame, and AvailableAtLevel
            // reports 5.
            ProfilePictureFrameIconData frame = _ProfilePictureFramesList[GetFrameIndexForLevel(level)];

            bool isAvailable = false;
            // Hash always starts with SH - which is an identifier that this data is connected to a soldier.
            if (hashPieces[0] == "SH")
            {
                // Check if soldier exists.
                if (GameData.Get().AllDataHandlers.ContainsKey(hashPieces[1]))
                {
                    SoldierDataHandlerBase soldier = GameData.Get().AllDataHandlers[hashPieces[1]] as SoldierDataHandlerBase;

                    // This is false when the handler is null, including when the entry is not a
                    // SoldierDataHandlerBase. The icon then stays null.
                    if (soldier)
                    {
                        icon = soldier.SoldierStandardSprite;
                        isAvailable = soldier.CurrentSoldierBuildingLevel >= frame._AvailableFromLevel;
                    }
                }
                else
                {
                    // Random hash that was send to us with has no sprite associated with it - server probably bit us in the butt. 
                    Debug.LogError(TAG + "Profile picture hash is wrong!");
                }
            }

            // Data is always returned once parsing succeeds, even with a null icon. IsHashValid
            // filters those out.
            ProfilePictureData data = new ProfilePictureData(icon, frame._Icon, hash, frame._AvailableFromLevel, isAvailable);
            return data;
        }

        /// <summary>
        /// Encodes the piture data into single string representing a hash.
        /// </summary>
        /// <param name="soldier"></param>
        /// <param name="frameLevel"></param>
        /// <returns></returns>
        private string EncodePictureDataToString(SoldierDataHandlerBase soldier, int frameLevel)
        {
            // Must stay in step with the split and parse in DecodeDataFromString.
            string hash = "SH." + soldier.GameDataTypeID + "." + frameLevel;
            return hash;
        }

        [Serializable]
        protected class ProfilePictureFrameIconData
        {
            public Sprite _Icon;
            /// <summary>
            /// Frames with no level set in data become available from level 1.
            /// </summary>
            public int _AvailableFromLevel = 1;
        }

        /// <summary>
        /// Set of profile pictures that this player can chose from.
        /// </summary>
        [SerializeField]
        protected List<ProfilePictureFrameIconData> _ProfilePictureFramesList;

        #region Helper_Classes
        /// <summary>
        /// This class holds the profile picture, profile frame and information needed for it to work.
        /// Vital for correct display of profile pictures in game.
        /// </summary>
        public class ProfilePictureData
        {
            private Sprite _Icon;
            private Sprite _Frame;
            private string _Hash;
            private int _AvailableAtLevel;
            private bool _PrerequisitesMet;

            public Sprite Icon { get { return _Icon; } }
            public Sprite Frame { get { return _Frame; } }
            public string Hash { get { return _Hash; } }
            public int AvailableAtLevel { get { return _AvailableAtLevel; } }
            public bool PrerequisitesMet { get { return _PrerequisitesMet; } }

            public ProfilePictureData(Sprite icon, Sprite frame, string hash, int levelRestriction, bool prerequisitesMet)
            {
                _Icon = icon;
                _Frame = frame;
                _Hash = hash;
                _AvailableAtLevel = levelRestriction;
                _PrerequisitesMet = prerequisitesMet;
            }
        }
        #endregion

        #region Delegates
        public delegate void OnProfilePictureChangedDelegate(ProfilePictureData picture);
        #endregion
    }
}
