/*
 * Initializes each SDK component assigned in the inspector when this object is enabled, in array
 * order, skipping null slots. A failing Init is caught and logged with the whole slot list, its
 * own slot marked "<- current", so one SDK's exception does not stop the ones after it. Before the
 * loop the same list is logged, but only when the dev menu's debug flag is on.
 */
using RC.SDK;
using System.Text;
using UnityEngine;

namespace RC
{
    public class ExtentionsInitializer : MonoBehaviour
    {
        [SerializeField] private BaseSDK[] ExtentionsSDK;


        private void OnEnable()
        {
            log();
            for (int i = 0; i < ExtentionsSDK.Length; i++)
            {
                try
                {
                    if (ExtentionsSDK[i] != null)
                    {
                        ExtentionsSDK[i].Init();
                    }
                }
                catch (System.Exception e)
                {
                    var sb = new System.Text.StringBuilder();
                    sb.Append("(7edb45) ExtentionsInitializer.OnEnable\n");
                    log(sb, i);
                    sb.Append(e);
                    Debug.LogError(sb.ToString());
                }
            }
        }

        private void log()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("(180b5d) ExtentionsInitializer.log\n");
            log(sb);
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log(sb.ToString());
            }
        }

        /// <summary>
        /// Appends one line per slot as "index name", e.g. "2 null" for an empty slot; current
        /// defaults to -1, which matches no index, so no slot is marked.
        /// </summary>
        private void log(StringBuilder sb, int current = -1)
        {
            if (ExtentionsSDK == null)
            {
                sb.Append("ExtentionsSDK is null\n");
                return;
            }
            sb.Append("ExtentionsSDK.Lengtht : ").Append(ExtentionsSDK.Length).Append('\n');
            for (int i = 0; i < ExtentionsSDK.Length; i++)
            {
                BaseSDK sdk = ExtentionsSDK[i];
                sb.Append(i).Append(' ').Append(sdk != null ? sdk.name : "null");
                if (current == i)
                {
                    sb.Append(" <- current");
                }
                sb.Append('\n');
            }
        }
    }
}
