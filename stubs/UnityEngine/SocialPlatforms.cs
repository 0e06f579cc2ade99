// Stand-in for the Unity engine's Social API and Game Center platform (UnityEngine.SocialPlatforms): sign-in signs in the
// player that EngineHost.LocalPlayer names and fails without one; reports and the Game Center screens are not there
// (every report answers false), written for this project's build.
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
        private string signedInId = "";
        private string signedInName = "";

        internal LocalUser()
        {
        }

        public string userName { get { return signedInName; } }
        public string id { get { return signedInId; } }
        public bool authenticated { get { return signedInId.Length > 0; } }

        // Signs in the player of the setting ("id" or "id,name"; the name is the id when none is given); without
        // the setting, sign-in fails and nobody is signed in.
        public void Authenticate(Action<bool> callback)
        {
            string player = EngineHost.LocalPlayer ?? "";
            int comma = player.IndexOf(',');
            signedInId = comma < 0 ? player : player.Substring(0, comma);
            signedInName = comma < 0 ? player : player.Substring(comma + 1);
            if (callback != null)
                callback(authenticated);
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
