using UnityEngine;

namespace RC
{
    /// <summary>
    /// Speech bubble that shows a message for a while and then hides itself.
    /// </summary>
    public class MessageBooble : MonoBehaviour
    {
        [SerializeField]
        private ShadowTextMesh messageText;

        /// <summary>
        /// Shows the message for the given seconds; a new message restarts the time.
        /// </summary>
        public void ShowBooble(string message, float duration)
        {
            if (messageText != null)
            {
                messageText.setText(message);
            }
            gameObject.SetActive(true);
            CancelInvoke("hideBooble");
            Invoke("hideBooble", duration);
        }

        private void hideBooble()
        {
            gameObject.SetActive(false);
        }
    }
}
