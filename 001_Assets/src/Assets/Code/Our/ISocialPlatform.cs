/*
 * Contract for a social login backend. Initialize, Login, Logout and LoadUserProfile return
 * nothing, so callers poll IsInitialized and IsLoggedIn and read PlayerInfo.
 */
using UnityEngine;
using Our;

namespace Our
{
    /// <summary>
    /// None is 5, not 0, so default(SocialServiceType) is Facebook.
    /// </summary>
    public enum SocialServiceType
    {
        Facebook = 0,
        GPGS = 1,
        GameCenter = 2,
        Debug = 3,
        AndroidEmailAuth = 4,
        None = 5
    }

    public interface ISocialPlatform
    {
        SocialPlayer PlayerInfo { get; }

		void Initialize ();

        void Login();

        void Logout();

        void LoadUserProfile();

        bool IsInitialized();
        bool IsLoggedIn();

        SocialServiceType GetSocialServiceType();
    }
}
