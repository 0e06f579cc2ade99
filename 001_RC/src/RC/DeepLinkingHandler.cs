/*
 * Turns incoming URLs that carry the handler's scheme prefix into coupon activations. DidGotUrl
 * rejects URLs without the prefix, splits the rest on '/', and for a first segment of "coupon"
 * starts a coroutine with the second segment, or with an empty string when there is none. The
 * coroutine waits frame by frame until CouponsManager.Instance exists, so a link handled before
 * Init is held rather than dropped. It then trims any query after '?' and passes a non-empty ID to
 * ActivateCoupon.
 */
using UnityEngine;
using System.Collections;
using RC.UI;

namespace RC
{
    public class DeepLinkingHandler : MonoBehaviour
    {
        private const string protocol = "rovercraft://";

        public void DidGotUrl(string url)
        {
            // The prefix check uses the invariant culture; any other URL is logged as an error and
            // ignored.
            if (!url.StartsWith(protocol, System.StringComparison.InvariantCulture))
            {
                Debug.LogError(string.Format("DeepLinkingHandler.DidGotUrl : Url {0} is not valid", url));
                return;
            }

            // Example: the prefix followed by "coupon/AB12?src=x" splits into "coupon" and
            // "AB12?src=x"; any segments after the second are ignored.
            var urlParts = url.Substring(protocol.Length).Split('/');

            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("DeepLinkingHandler.DidGotUrl : urlParts[0]: "+ urlParts[0]);

            // An unknown first segment only logs a warning.
            switch (urlParts[0])
            {
                case "coupon":
                    StartCoroutine(sendMessageToCouponsManager(urlParts.Length > 1 ? urlParts[1] : string.Empty));
                    break;
                default:
                    Debug.LogWarning(string.Format("DeepLinkingHandler.DidGotUrl : Got unknows start parametrs for deeplinking {0}", urlParts[0]));
                    return;
            }
        }

        private IEnumerator sendMessageToCouponsManager(string couponID)
        {
            // Polls once per frame with no timeout, so the coroutine runs until Init has happened
            // or the handler's object is disabled or destroyed.
            while (CouponsManager.Instance == null)
            {
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log("DeepLinkingHandler.sendMessageToCouponsManager(70484b-0) : (couponID:"+ couponID + ") CouponsManager.Instance == null");
                yield return null;
            }
            if (couponID == null)
            {
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log("DeepLinkingHandler.sendMessageToCouponsManager(70484b-1) : (couponID:" + couponID + ") couponID == null");
                yield break;
            }
            if (couponID.Length == 0)
            {
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log("DeepLinkingHandler.sendMessageToCouponsManager(70484b-2) : (couponID:" + couponID + ") couponID.Length == 0");
                yield break;
            }

            // Keeps only the text before the first '?': "AB12?src=x" gives "AB12", while "?src=x"
            // gives an empty ID that the next check stops on.
            couponID = couponID.Split(new char[] { '?' })[0];

            if (couponID == null)
            {
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log("DeepLinkingHandler.sendMessageToCouponsManager(70484b-3) : (couponID:" + couponID + ") couponID == null");
                yield break;
            }
            if (couponID.Length == 0)
            {
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log("DeepLinkingHandler.sendMessageToCouponsManager(70484b-4) : (couponID:" + couponID + ") couponID.Length == 0");
                yield break;
            }

            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("DeepLinkingHandler.sendMessageToCouponsManager(70484b-5) : (couponID:" + couponID + ") OK");

            CouponsManager.Instance.ActivateCoupon(couponID);
        }
    }
}
