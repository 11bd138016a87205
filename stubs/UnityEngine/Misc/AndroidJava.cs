// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass): the device is the host; the bridge answers UnityPlayer's current activity and the e-mail plugin's GetEmails from the accounts put on the device (AddAccount), and refuses any other class or member, as Java does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal const string k_UnityPlayer = "com.unity3d.player.UnityPlayer";
        const string k_Activity = "com.unity3d.player.UnityPlayerActivity";
        const string k_EmailPlugin = "com.quanolix.EmailAuthPlugin.EmailAuthPlugin";

        static readonly List<string> s_Accounts = new List<string>();

        static AndroidJavaObject()
        {
            EngineLoop.Resetting += () => s_Accounts.Clear();
        }

        readonly string m_ClassName;

        /// <summary>The device holds a Google account with this e-mail.</summary>
        public static void AddAccount(string email)
        {
            s_Accounts.Add(email);
        }

        public AndroidJavaObject(string className, params object[] args)
        {
            AndroidJavaObject activity = args.Length == 1 ? args[0] as AndroidJavaObject : null;
            // Java errors surface as UnityException here, unlike Unity, which throws
            // AndroidJavaException.
            if (className != k_EmailPlugin || activity == null || activity.m_ClassName != k_Activity)
                throw new UnityException("java.lang.ClassNotFoundException: " + className);
            m_ClassName = className;
        }

        internal AndroidJavaObject(string className, bool known)
        {
            if (!known)
                throw new UnityException("java.lang.ClassNotFoundException: " + className);
            m_ClassName = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            if (m_ClassName == k_EmailPlugin && methodName == "GetEmails" && args.Length == 0)
                return (T)(object)s_Accounts.ToArray();
            throw new UnityException("java.lang.NoSuchMethodError: " + m_ClassName + "." + methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (m_ClassName == k_UnityPlayer && fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject(k_Activity, true);
            throw new UnityException("java.lang.NoSuchFieldError: " + m_ClassName + "." + fieldName);
        }

        /// <summary>
        /// Releases nothing, unlike Unity, which frees the Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, className == k_UnityPlayer) { }
    }
}
