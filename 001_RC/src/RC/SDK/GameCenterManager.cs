using System;
using UnityEngine;

namespace RC.SDK
{
    /// <summary>
    /// Game Center through Unity's Social API. WasInit means the local user is signed in: it turns
    /// true only when authentication succeeds, and GameCenterSDK.ConnectWasSuccess is raised then.
    /// </summary>
    public class GameCenterManager : BaseSDKManager
    {
        private static GameCenterManager instanceCache;

        public static GameCenterManager Instance
        {
            get { return instanceCache; }
        }

        public static bool WasInit
        {
            get
            {
                if (Instance != null && Instance.InitWasSuccess)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Creates the prefab once and asks for sign-in.
        /// </summary>
        public static void Init(GameCenterManager gameCenterManager)
        {
            if (instanceCache == null)
            {
                var obj = Instantiate(gameCenterManager);
                instanceCache = obj;
                Instance.InitGameCenter();
            }
        }

        public void InitGameCenter()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("GameCenterManager.InitGameCenter : GameCenter init");

            DontDestroyOnLoad(gameObject);
            Authenticate();
        }

        public void Authenticate()
        {
            Social.localUser.Authenticate(onAuthenticated);
        }

        public string GetUserID()
        {
            return Social.localUser.id ?? string.Empty;
        }

        public string GetUserName()
        {
            return Social.localUser.userName ?? string.Empty;
        }

        public void SetAchievements(float percent, CoreDataSocial.Achievements achievement)
        {
            Social.ReportProgress(achievement.ToString(), percent, success => onReported("SetAchievements " + achievement, success));
        }

        /// <summary>
        /// One board per level, named after it. Times are reported in hundredths of a second, the
        /// unit of Game Center's elapsed-time boards.
        /// </summary>
        public void SetBoardValue(double time, Level.Level.LevelName levelName)
        {
            long score = (long)Math.Round(time * 100);
            Social.ReportScore(score, levelName.ToString(), success => onReported("SetBoardValue " + levelName + " " + score, success));
        }

        public void OpenDefBoard()
        {
            Social.ShowLeaderboardUI();
        }

        public void OpenAchievements()
        {
            Social.ShowAchievementsUI();
        }

        private void onAuthenticated(bool success)
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("GameCenterManager.onAuthenticated : " + success);

            if (!success)
                return;

            InitWasSuccess = true;
            GameCenterSDK.ConnectWasSuccess();
        }

        private void onReported(string what, bool success)
        {
            if (!success)
                Debug.LogWarning("GameCenterManager." + what + " : not reported.");
            else if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("GameCenterManager." + what + " : reported.");
        }
    }
}
