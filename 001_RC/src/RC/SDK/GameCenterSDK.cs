using UnityEngine;

namespace RC.SDK
{
    /// <summary>
    /// Static facade over GameCenterManager. Every call goes to the manager once it exists, signed
    /// in or not: the id and name then read what Social's local user holds ("" while signed out),
    /// and reports go to Social, which refuses them while signed out. Without a manager the id and
    /// name read "" and the other calls do nothing.
    /// </summary>
    public class GameCenterSDK : BaseSDK
    {
        [SerializeField]
        private GameCenterManager gameCenterManager;

        /// <summary>
        /// Raised each time sign-in succeeds. Starts as an empty delegate, so it can be invoked
        /// without subscribers.
        /// </summary>
        public static System.Action ConnectWasSuccess = delegate { };

        public override void Init()
        {
            if (!WasInit && gameCenterManager != null && GameCenterManager.Instance == null)
            {
                GameCenterManager.Init(gameCenterManager);
                WasInit = true;
            }
        }

        /// <summary>
        /// Unity's Social API gives no identity-verification signature, so the four fields sent
        /// beside the user id are empty and the server has only the id to go by.
        /// </summary>
        public static string PublicKeyUrl
        {
            get { return string.Empty; }
        }

        public static string SignatureBase64
        {
            get { return string.Empty; }
        }

        public static string SaltBase64
        {
            get { return string.Empty; }
        }

        public static ulong Timestamp
        {
            get { return 0; }
        }

        /// <summary>
        /// Asks for sign-in again; ConnectWasSuccess follows if it succeeds.
        /// </summary>
        public static void AuthenticateGC()
        {
            if (GameCenterManager.Instance != null)
                GameCenterManager.Instance.Authenticate();
        }

        public static string GetUserID()
        {
            if (GameCenterManager.Instance != null)
                return GameCenterManager.Instance.GetUserID();
            return string.Empty;
        }

        public static string GetUserName()
        {
            if (GameCenterManager.Instance != null)
                return GameCenterManager.Instance.GetUserName();
            return string.Empty;
        }

        public static void SetAchievements(float percent, CoreDataSocial.Achievements achievement)
        {
            if (GameCenterManager.Instance != null)
                GameCenterManager.Instance.SetAchievements(percent, achievement);
        }

        public static void SetBoardValue(double time, Level.Level.LevelName levelName)
        {
            if (GameCenterManager.Instance != null)
                GameCenterManager.Instance.SetBoardValue(time, levelName);
        }

        public static void OpenDefBoard()
        {
            if (GameCenterManager.Instance != null)
                GameCenterManager.Instance.OpenDefBoard();
        }

        public static void OpenAchievements()
        {
            if (GameCenterManager.Instance != null)
                GameCenterManager.Instance.OpenAchievements();
        }
    }
}
