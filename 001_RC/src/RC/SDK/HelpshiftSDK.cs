using Helpshift;
using UnityEngine;

namespace RC.SDK
{
    /// <summary>
    /// Installs Helpshift once and opens its FAQ and conversation screens. Before Init, or after
    /// ApplicationQuit, the screens are not opened.
    /// </summary>
    public class HelpshiftSDK : BaseSDK
    {
        [HideInInspector]
        public static readonly string ApiKey = @"YOUR_HELPSHIFT_API_KEY";
        [HideInInspector]
        public static readonly string DomainName = @"YOUR_HELPSHIFT_DOMAIN";
        [HideInInspector]
        public static readonly string AppID = @"YOUR_HELPSHIFT_APP_ID";

        private static HelpshiftSdk helpshift;

        public override void Init()
        {
            if (!WasInit)
            {
                helpshift = HelpshiftSdk.getInstance();
                helpshift.install(ApiKey, DomainName, AppID);
                WasInit = true;
            }
        }

        public static void ShowFAQ()
        {
            if (helpshift != null)
                helpshift.showFAQs();
        }

        public static void ShowConversation()
        {
            if (helpshift != null)
                helpshift.showConversation();
        }

        /// <summary>
        /// This build registers with no push service, so there is no token to hand to Helpshift
        /// and the sync profile gets an empty one.
        /// </summary>
        public static string GetDeviceToken()
        {
            return string.Empty;
        }

        public static void ApplicationQuit()
        {
            helpshift = null;
        }
    }
}
