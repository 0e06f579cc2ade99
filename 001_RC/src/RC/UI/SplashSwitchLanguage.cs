using System;
using System.Collections.Generic;
using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Popup for switching the game's language, opened from the settings: one button per language the
    /// localisation offers, stacked downward from the template button. A tap switches to that language and
    /// closes the popup.
    /// </summary>
    public class SplashSwitchLanguage : SplashBase
    {
        /// <summary>
        /// Each language named in itself; the Chinese, Japanese and Korean names carry the marker that
        /// selects the font for their script.
        /// </summary>
        static readonly Dictionary<LanguageCode, string> languageNames = new Dictionary<LanguageCode, string>
        {
            { LanguageCode.EN, "English" },
            { LanguageCode.ZH_CN, TextPresets.ChineseJapaneseKoreanLanguages + "简体中文" },
            { LanguageCode.KO, TextPresets.ChineseJapaneseKoreanLanguages + "한국어" },
            { LanguageCode.JA, TextPresets.ChineseJapaneseKoreanLanguages + "日本語" }
        };

        /// <summary>
        /// Template of a language button; it stays hidden and each language gets a copy.
        /// </summary>
        [SerializeField]
        SimpleBtn languageBtnPref;
        [SerializeField]
        float spaceBetweenButtons = 0.2f;

        Dictionary<SimpleBtn, LanguageCode> languageButtons = new Dictionary<SimpleBtn, LanguageCode>();

        protected override void Awake()
        {
            base.Awake();
            int i = 0;
            foreach (LanguageCode code in Enum.GetValues(typeof(LanguageCode)))
            {
                SimpleBtn button = Instantiate(languageBtnPref);
                button.transform.parent = languageBtnPref.transform.parent;
                button.transform.localPosition = languageBtnPref.transform.localPosition + Vector3.down * (i++ * (languageBtnPref.Height + spaceBetweenButtons));
                button.SetText(languageNames[code], 1.0f);
                button.OnButtonClick += languageBtnClick;
                languageButtons.Add(button, code);
            }
            languageBtnPref.gameObject.SetActive(false);
        }

        void languageBtnClick(object sender)
        {
            Language.SwitchLanguage(languageButtons[(SimpleBtn)sender]);
            CloseSplash();
        }
    }
}
