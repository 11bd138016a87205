// Stand-in for Unity's Social: by default a sign-in service that is never available (the local user stays unauthenticated, every request reports false); a plugin set as Active serves the local user and the achievement reports instead.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        sealed class OfflineUser : ILocalUser
        {
            public string userName { get { return "Lerpz"; } }
            public string id { get { return "0"; } }
            public bool isFriend { get { return false; } }
            public UserState state { get { return UserState.Offline; } }
            public Texture2D image { get { return null; } }
            public IUserProfile[] friends { get { return new IUserProfile[0]; } }
            public bool authenticated { get { return false; } }
            public bool underage { get { return false; } }
            public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
            public void Authenticate(Action<bool, string> callback) { callback?.Invoke(false, "Authentication is not available."); }
            public void LoadFriends(Action<bool> callback) { callback?.Invoke(false); }
        }

        static readonly ILocalUser s_LocalUser = new OfflineUser();

        /// <summary>The platform behind the API (a plugin sets itself here); null means none.</summary>
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser { get { return Active != null ? Active.localUser : s_LocalUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (Active != null) Active.ReportProgress(achievementID, progress, callback);
            else callback?.Invoke(false);
        }
        public static void ShowLeaderboardUI() { }
        public static void ShowAchievementsUI() { }
    }
}
