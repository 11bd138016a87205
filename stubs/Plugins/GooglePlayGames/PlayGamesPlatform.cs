// Stand-in for the Google Play Games plugin (GooglePlayGames: PlayGamesPlatform, OurUtils.Logger): a sign-in service where no player is signed in until the device holds an account (AddAccount) and Authenticate is called; it keeps the achievements reported for the signed-in player.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesUserProfile : IUserProfile
    {
        public string userName { get; internal set; }
        public string id { get; internal set; }
        public bool isFriend { get; internal set; }
        public UserState state { get; internal set; }
        public Texture2D image { get { return null; } }
        internal readonly Dictionary<string, double> _Achievements = new Dictionary<string, double>();
    }

    public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
    {
        internal PlayGamesUserProfile _Account;
        internal IUserProfile[] _AccountFriends = new IUserProfile[0];
        private bool _Authenticated;
        private IUserProfile[] _Friends = new IUserProfile[0];

        public IUserProfile[] friends { get { return _Friends; } }
        public bool authenticated { get { return _Authenticated; } }
        public bool underage { get { return false; } }

        public void Authenticate(Action<bool> callback)
        {
            Authenticate((ok, error) => callback?.Invoke(ok));
        }

        public void Authenticate(Action<bool, string> callback)
        {
            // Unlike the plugin, which signs in through Google Play services and may show a
            // sign-in screen, this only checks whether AddAccount has stored an account and copies
            // that account's name and id onto the local user.
            _Authenticated = _Account != null;
            userName = _Authenticated ? _Account.userName : null;
            id = _Authenticated ? _Account.id : null;
            state = _Authenticated ? UserState.Online : UserState.Offline;
            callback?.Invoke(_Authenticated, _Authenticated ? null : "No Google account signed in on this device.");
        }

        public void LoadFriends(Action<bool> callback)
        {
            _Friends = _Authenticated ? _AccountFriends : new IUserProfile[0];
            callback?.Invoke(_Authenticated);
        }

        internal void SignOut()
        {
            _Authenticated = false;
            userName = id = null;
            state = UserState.Offline;
            _Friends = new IUserProfile[0];
        }
    }

    public class PlayGamesPlatform : UnityEngine.SocialPlatforms.ISocialPlatform
    {
        private static PlayGamesPlatform _Instance;

        public static bool DebugLogEnabled
        {
            get { return OurUtils.Logger.DebugLogEnabled; }
            set { OurUtils.Logger.DebugLogEnabled = value; }
        }

        public static PlayGamesPlatform Instance { get { return _Instance ?? (_Instance = new PlayGamesPlatform()); } }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterReset()
        {
            // A reset drops the shared instance, so the next Instance call builds a platform with
            // no account and no achievements; the plugin has no such reset and keeps one instance
            // for the life of the app.
            EngineLoop.Resetting += () => _Instance = null;
        }

        private readonly PlayGamesLocalUser _LocalUser = new PlayGamesLocalUser();

        public ILocalUser localUser { get { return _LocalUser; } }

        /// <summary>Makes Play Games the platform behind Unity's Social API.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>The device holds this Google account (with these friends), so a sign-in can succeed.</summary>
        public void AddAccount(string userName, string id, params string[] friendNames)
        {
            _LocalUser._Account = new PlayGamesUserProfile { userName = userName, id = id, state = UserState.Online };
            List<IUserProfile> friends = new List<IUserProfile>();
            for (int i = 0; i < friendNames.Length; i++)
            {
                friends.Add(new PlayGamesUserProfile { userName = friendNames[i], id = id + "-friend-" + i, isFriend = true, state = UserState.Offline });
            }
            _LocalUser._AccountFriends = friends.ToArray();
        }

        /// <summary>Records the achievement's progress for the signed-in player; refused when nobody is signed in.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool signedIn = _LocalUser.authenticated;
            if (signedIn)
            {
                double reached;
                _LocalUser._Account._Achievements.TryGetValue(achievementID, out reached);
                _LocalUser._Account._Achievements[achievementID] = Math.Max(reached, progress);
            }
            callback?.Invoke(signedIn);
        }

        /// <summary>The progress the signed-in player has reached on the achievement (0 when none was reported).</summary>
        public double GetAchievementProgress(string achievementID)
        {
            double reached;
            return _LocalUser.authenticated && _LocalUser._Account._Achievements.TryGetValue(achievementID, out reached) ? reached : 0.0;
        }

        public bool IsAuthenticated()
        {
            return _LocalUser.authenticated;
        }

        public void SignOut()
        {
            _LocalUser.SignOut();
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    internal static class NamespaceMarker { }
}

namespace GooglePlayGames.OurUtils
{
    public static class Logger
    {
        public static bool DebugLogEnabled { get; set; }
    }
}
