// Stand-in for the Helpshift support SDK (Helpshift.HelpshiftSdk), written for this project's build: a support
// service that cannot be had here; it installs, and its FAQ and conversation screens are not shown.
using UnityEngine;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        private static HelpshiftSdk instance;
        private bool installed;

        public static HelpshiftSdk getInstance()
        {
            if (instance == null)
                instance = new HelpshiftSdk();
            return instance;
        }

        public void install(string apiKey, string domainName, string appId)
        {
            installed = true;
        }

        public void showFAQs()
        {
            Debug.Log("HelpshiftSdk.showFAQs : no support screens on this host; installed " + installed);
        }

        public void showConversation()
        {
            Debug.Log("HelpshiftSdk.showConversation : no support screens on this host; installed " + installed);
        }
    }
}
