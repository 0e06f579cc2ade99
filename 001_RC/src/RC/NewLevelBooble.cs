using UnityEngine;

namespace RC
{
    /// <summary>
    /// Bubble telling the player that a new level is open; it hides itself after showTime seconds.
    /// </summary>
    public class NewLevelBooble : MonoBehaviour
    {
        [SerializeField]
        private float showTime = 2f;

        public void showBooble()
        {
            gameObject.SetActive(true);
            CancelInvoke("hideBooble");
            Invoke("hideBooble", showTime);
        }

        private void hideBooble()
        {
            gameObject.SetActive(false);
        }
    }
}
