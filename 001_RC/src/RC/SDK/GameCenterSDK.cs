using UnityEngine;

namespace RC.SDK
{
    /// <summary>
    /// Static facade over GameCenterManager. Until the user is signed in, the id and name read ""
    /// and achievements, board values and the Game Center screens are skipped.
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
            if (GameCenterManager.WasInit)
                return GameCenterManager.Instance.GetUserID();
            return string.Empty;
        }

        public static string GetUserName()
        {
            if (GameCenterManager.WasInit)
                return GameCenterManager.Instance.GetUserName();
            return string.Empty;
        }

        public static void SetAchievements(float percent, CoreDataSocial.Achievements achievement)
        {
            if (GameCenterManager.WasInit)
                GameCenterManager.Instance.SetAchievements(percent, achievement);
        }

        public static void SetBoardValue(double time, Level.Level.LevelName levelName)
        {
            if (GameCenterManager.WasInit)
                GameCenterManager.Instance.SetBoardValue(time, levelName);
        }

        public static void OpenDefBoard()
        {
            if (GameCenterManager.WasInit)
                GameCenterManager.Instance.OpenDefBoard();
        }

        public static void OpenAchievements()
        {
            if (GameCenterManager.WasInit)
                GameCenterManager.Instance.OpenAchievements();
        }
    }
}
