/*
 * Shows a completed-task notice for a trophy, grants that task's experience when the notice is
 * shown, and then opens the window.
 */
using UnityEngine;
using RC.DataItem;

namespace RC.UI
{
    public class TrophyTskNotification : BaseWindow
    {
        [SerializeField]
        tk2dTextMesh messageTitle;
        [SerializeField]
        tk2dTextMesh messageText;
        [SerializeField]
        tk2dTextMesh completedText;

        protected override void Awake()
        {
            base.Awake();
            // The notice stays hidden until ShowNotificationBox opens it.
            gameObject.SetActive(false);
        }

        public void ShowNotificationBox(TrophyData trophyData, BaseTrophyTask trophyTask)
        {
            // Each tk2d mesh is committed after its text changes so the new text is rebuilt and
            // drawn.
            messageTitle.text = TextPresets.Get(trophyData.LocalizationCodeName);
            messageTitle.Commit();

            messageText.text = TextPresets.GetFormat("\"{0}\"", trophyTask.LocalizationCodeDescription);
            messageText.Commit();
            completedText.text = TextPresets.Get(TextPresets.TASK_COMPLETED);
            completedText.Commit();
            // Experience is added when the notice is shown, not when it is closed.
            ExperienceManager.AddExperience(trophyTask.Experience, ExperienceManager.REASON_OF_CHANGE.trophy.ToString());
            OpenSplash();
        }

        public override void CloseSplash()
        {
            if (SplashController.Instance != null)
            {
                SplashController.Instance.CloseSplash(splashName);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
