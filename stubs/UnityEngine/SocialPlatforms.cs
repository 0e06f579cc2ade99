// Stand-in for the Unity engine's Social API and Game Center platform (UnityEngine.SocialPlatforms): always signed out, every request answers false, written for this project's build.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public class LocalUser : ILocalUser
    {
        internal LocalUser()
        {
        }

        public string userName { get { return ""; } }
        public string id { get { return ""; } }
        public bool authenticated { get { return false; } }

        // There is no Game Center here: sign-in never succeeds.
        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        private static readonly LocalUser s_LocalUser = new LocalUser();

        public static ILocalUser localUser { get { return s_LocalUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        public static void ShowAchievementsUI()
        {
        }

        public static void ShowLeaderboardUI()
        {
        }
    }
}
