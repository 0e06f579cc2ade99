/*
 * Base for closable windows. On Awake it stretches the inherited menu collider and fade sprite to
 * cover twice the screen. While enabled, clicks on the X button go to closeWindowAction, which
 * closes the splash unless a subclass overrides it. The handler is added in OnEnable and removed
 * in OnDisable, so a disabled window holds none.
 */
using UnityEngine;
using RC.UI;

namespace RC
{
    using RC2;

    public class BaseWindow : SplashBase
    {
        #region VARIABLE

        #region SERIALIZE FIELD

        [SerializeField]
        protected RC.UI.SimpleBtn btn_x;


        #endregion

        #endregion

        #region METHOD

        #region PROTECTED

        protected override void Awake()
        {
            base.Awake();
            if ( menuCollider != null )
            {
                // Collider size is in world units: screen pixels times two, over zoom times pixels
                // per meter. For example, 960 px at zoom 1 and 100 px/m gives a width of 19.2, and
                // the sprite below gets the same span in pixels, 1920.
                menuCollider.size = new Vector3( CameraConfig.ScreenWidth * 2.0f / ( CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter ),
                                                 CameraConfig.ScreenHeight * 2.0f / ( CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter ), 0.1f );
            }
            if ( fadeSlicedSprite != null )
            {
                fadeSlicedSprite.dimensions = new Vector2( CameraConfig.ScreenWidth * 2.0f / CameraConfig.CameraZoomFactor,
                                                           CameraConfig.ScreenHeight * 2.0f / CameraConfig.CameraZoomFactor );
            }
        }

        protected override void OnEnable()
        {
            if ( btn_x != null )
            {
                btn_x.OnButtonClick += closeWindowAction;
            }
        }

        protected override void OnDisable()
        {
            if ( btn_x != null )
            {
                btn_x.OnButtonClick -= closeWindowAction;
            }
        }

        protected virtual void closeWindowAction( object sender )
        {
            CloseSplash();
        }

        #endregion

        #endregion
    }
}
