using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Shows the attempts (lives) left in a game mode and follows their changes.
    /// </summary>
    public class LivesBar : MonoBehaviour
    {
        [SerializeField]
        private tk2dSprite livesIcon;

        [SerializeField]
        private tk2dTextMesh livesText;

        private GameMode.IDataOfGameMode data;

        /// <summary>
        /// Shows the attempts of the given data from now on.
        /// </summary>
        public void SetDateOfGameMode(GameMode.IDataOfGameMode data)
        {
            if (this.data != null)
            {
                this.data.LivesWasChanged -= updateView;
            }
            this.data = data;
            if (data != null)
            {
                data.LivesWasChanged += updateView;
            }
            updateView();
        }

        private void OnDestroy()
        {
            if (data != null)
            {
                data.LivesWasChanged -= updateView;
            }
        }

        private void updateView()
        {
            if (data == null)
            {
                return;
            }
            if (livesIcon != null)
            {
                livesIcon.SetSprite(data.AttemptsSmallIcon);
            }
            if (livesText != null)
            {
                livesText.text = data.Attempts.ToString();
            }
        }
    }
}
