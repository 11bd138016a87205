/*
 * Holds a player's social profile and friends, built from Unity social platform users and
 * round-tripped through JSON. The populate methods wrap the local user and each friend in a
 * SocialProfile tagged with the service. JSON holds only the private fields, under "main_user" and
 * "friends", because the public properties are ignored.
 */
using System;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using Newtonsoft.Json;

namespace Our {
    public class SocialPlayer {
		private const string TAG = "SocialPlayer: ";
        [JsonProperty("main_user")]
        private SocialProfile _UserProfile;
        [JsonProperty("friends")]
        private SocialFriendsList _FriendsList;

        /// <summary>
        /// Starting with an empty list lets the populate methods add friends without a null check.
        /// </summary>
        public SocialPlayer() {
            _FriendsList = new SocialFriendsList();
        }

        [JsonIgnore]
        public SocialProfile UserProfile {
            get {
                return _UserProfile;
            }

            set {
                _UserProfile = value;
            }
        }

        [JsonIgnore]
        public SocialFriendsList FriendsList {
            get {
                return _FriendsList;
            }

            set {
                _FriendsList = value;
            }
        }

        /// <summary>
        /// UserProfile must be set first, or calling ToString on it throws.
        /// </summary>
        public override String ToString() {
            return String.Format("user {0} \nfriends {1}", UserProfile.ToString(), FriendsList.ToString());
        }

        /// <summary>
        /// Friends are appended to the existing list, which is not cleared, so a second call adds
        /// every friend again through AddFriend.
        /// </summary>
        internal void PopulateProfileAndFriendsListFromSocialAPI(ILocalUser mainUser, SocialServiceType service) {
            UserProfile = new SocialProfile(mainUser, service);
            foreach (IUserProfile friend in mainUser.friends) {
                SocialProfile fb = new SocialProfile(friend, service);
                _FriendsList.AddFriend(fb);
            }
        }

        internal void PopulateProfileFromSocialAPI(ILocalUser mainUser, SocialServiceType service) {
            UserProfile = new SocialProfile(mainUser, service);
        }

        /// <summary>
        /// Leaves UserProfile untouched, so it can follow PopulateProfileFromSocialAPI to fill both
        /// parts.
        /// </summary>
        internal void PopulateFriendsListFromSocialAPI(ILocalUser mainUser, SocialServiceType service) {
            foreach (IUserProfile friend in mainUser.friends) {
                SocialProfile fb = new SocialProfile(friend, service);
                _FriendsList.AddFriend(fb);
            }
        }

        public static string SerializeToJSON(SocialPlayer profile) {
            return JsonConvert.SerializeObject(profile);
        }

        public static SocialPlayer DeserializeFromJSON(string jsonText) {
            return JsonConvert.DeserializeObject<SocialPlayer>(jsonText);
        }
    }
}
