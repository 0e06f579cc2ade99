using UnityEngine;
using RC2;

namespace RC.UI
{
    /// <summary>
    /// Plain button: a click on its tk2dUIItem raises OnButtonClick with the button as sender.
    /// </summary>
    public class SimpleBtn : BaseButton
    {
        [SerializeField]
        private tk2dSprite btnFirstSprite;

        [SerializeField]
        private ShadowTextMesh btnText;

        /// <summary>
        /// Width the label may take; the button's width when not set.
        /// </summary>
        [SerializeField]
        private float textWidth;

        /// <summary>
        /// Sprite id of the button's picture.
        /// </summary>
        public int btnFirstSpriteID
        {
            get
            {
                return btnFirstSprite.spriteId;
            }
            set
            {
                btnFirstSprite.SetSprite(value);
            }
        }

        protected override void onBtnClick(tk2dUIItem item)
        {
            base.onBtnClick(item);
            sendOnButtonClickEvent(this);
        }

        /// <summary>
        /// Sets the label, scaled down to fit and at most to maxScaleCoeff.
        /// </summary>
        public void SetText(string text, float maxScaleCoeff)
        {
            RC2Utill.SetTextWithScaling(btnText, textWidth > 0f ? textWidth : Width, text, maxScaleCoeff);
        }
    }
}
