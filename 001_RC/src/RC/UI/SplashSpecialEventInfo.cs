using RC.DataItem;
using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Popup telling about a game event; BtnGameEventTimer opens it and then sets the event.
    /// </summary>
    public class SplashSpecialEventInfo : SplashBase
    {
        [SerializeField]
        private ShadowTextMesh descriptionTextMesh;

        [SerializeField]
        private tk2dSprite bannerSprite;

        /// <summary>
        /// Shows the event's description and its banner.
        /// </summary>
        public void SetContent(GameEvent gameEvent)
        {
            descriptionTextMesh.setText(TextPresets.Get(gameEvent.DescriptionCode));
            bannerSprite.SetSprite(gameEvent.SpriteBannerID);
        }
    }
}
