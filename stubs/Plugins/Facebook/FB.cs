// Stand-in for the Facebook Unity SDK (Facebook.Unity: FB, AccessToken, ILoginResult, IGraphResult): no one is logged in until the device holds an account (AddAccount) and a log-in is asked for; the Graph API answers /me and /me/friends for that account.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod { GET, POST, DELETE }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
    }

    public interface ILoginResult
    {
        AccessToken AccessToken { get; }
        bool Cancelled { get; }
        string Error { get; }
    }

    public interface IGraphResult
    {
        string RawResult { get; }
        string Error { get; }
    }

    class Result : ILoginResult, IGraphResult
    {
        public AccessToken AccessToken { get; set; }
        public bool Cancelled { get; set; }
        public string Error { get; set; }
        public string RawResult { get; set; }
    }

    public static class FB
    {
        class Account
        {
            public string Id;
            public string Name;
            public string[] Friends;
        }

        static Account s_Account;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterReset()
        {
            EngineLoop.Resetting += () =>
            {
                s_Account = null;
                IsInitialized = false;
                AccessToken.CurrentAccessToken = null;
            };
        }

        /// <summary>The device's Facebook app holds this account (with these friends), so a log-in can succeed.</summary>
        public static void AddAccount(string id, string name, params string[] friendNames)
        {
            s_Account = new Account { Id = id, Name = name, Friends = friendNames };
        }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// permissions is ignored and no login dialog is shown: with an account added, the token is
        /// issued at once, while the Facebook SDK asks the user to grant those permissions.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result result = new Result();
            if (!IsInitialized)
            {
                result.Error = "FB.Init has not been called";
            }
            else if (s_Account == null)
            {
                result.Cancelled = true;
            }
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken { TokenString = Guid.NewGuid().ToString("N"), UserId = s_Account.Id };
                result.AccessToken = AccessToken.CurrentAccessToken;
            }
            callback?.Invoke(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// method is ignored, so POST and DELETE are answered like GET, and only /me and
        /// /me/friends are known; the Facebook SDK sends any query with its method to the Graph
        /// API.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Result result = new Result();
            if (!IsLoggedIn)
            {
                result.Error = "No access token";
            }
            else if (query.StartsWith("/me/friends"))
            {
                List<object> friends = new List<object>();
                for (int i = 0; i < s_Account.Friends.Length; i++)
                {
                    friends.Add(new { id = s_Account.Id + "-friend-" + i, name = s_Account.Friends[i] });
                }
                result.RawResult = JsonSerializer.Serialize(new { data = friends });
            }
            else if (query.StartsWith("/me"))
            {
                result.RawResult = JsonSerializer.Serialize(new { id = s_Account.Id, name = s_Account.Name });
            }
            else
            {
                result.Error = "Unsupported query " + query;
            }
            callback?.Invoke(result);
        }
    }
}
