using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Base of the shop popups: a container of shop buttons shown while the shop is open, and a
    /// tutorial popup shown once when the shop is left.
    /// </summary>
    public abstract class SplashShopBase : SplashBase
    {
        [SerializeField]
        protected Transform shopButtonContainer;

        /// <summary>
        /// Tutorial popup opened the first time the shop is left; Null for none.
        /// </summary>
        [SerializeField]
        private SplashController.SplashNames shopTutorial = SplashController.SplashNames.Null;

        /// <summary>
        /// Opens the shop tutorial once, marked as seen by a PlayerPrefs key like the game's other
        /// tutorial popups.
        /// </summary>
        protected void ShowShopTutorial()
        {
            if (shopTutorial == SplashController.SplashNames.Null || SplashController.Instance == null)
            {
                return;
            }
            string key = "s" + shopTutorial.ToString().Substring(1);
            if (PlayerPrefs.HasKey(key))
            {
                return;
            }
            SplashController.Instance.RegisterOpenedSplash(shopTutorial);
            PlayerPrefs.SetInt(key, 1);
        }
    }
}
