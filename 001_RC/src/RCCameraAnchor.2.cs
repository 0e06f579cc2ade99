/*
 * Pins its object's local x and y to a corner, edge midpoint or center of a tk2d camera's view,
 * recomputed in Start and each LateUpdate, and in the editor as well through ExecuteInEditMode.
 * The camera is looked up by name when useCameraName is set. When no camera is held after that, it
 * falls back to tk2dCamera.Instance and takes sizes from CameraConfig. The anchor enum packs a
 * horizontal code in bits 0-1 and a vertical code in bits 2-3, which SetVector and ToTk2dAnnchor
 * unpack.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RCCameraAnchor : MonoBehaviour
{
    /// <summary>
    /// Equal to the masks 0x3 and 0xC that the static methods write out as literals.
    /// </summary>
    public const int HORS_BITS   = 3;
    public const int VERT_BITS   = 12;
    public const int LEFT   = 1;
    public const int CENTER = 2;
    public const int RIGHT  = 3;
    public const int LOWER  = 4;
    public const int MIDDLE = 8;
    public const int UPPER  = 12;

    public enum Anchor
    {
        None = 0,
        LowerLeft = LOWER + LEFT,
        LowerCenter = LOWER + CENTER,
        LowerRight = LOWER + RIGHT,
        MiddleLeft = MIDDLE + LEFT,
        MiddleCenter = MIDDLE + CENTER,
        MiddleRight = MIDDLE + RIGHT,
        UpperLeft = UPPER + LEFT,
        UpperCenter = UPPER + CENTER,
        UpperRight = UPPER + RIGHT
    }

    [SerializeField]
    private Anchor anchor = Anchor.UpperLeft;
    [SerializeField]
    private bool useCameraName = false;
    [SerializeField]
    private string cameraName;
    [SerializeField]
    private bool needUpdate = false;

    private bool useMainCamera = false;
    private tk2dCamera targetCamera = null;

    private Vector3 position = new Vector3( );

    private float screenWidthPerUnits
    {
        get
        {
            tk2dCamera camera = targetCamera;
            // Without a camera, the view is taken as 960 by 640 pixels over PixelsPerMeter.
            if ( camera == null )
                return 960.0f / CameraConfig.PixelsPerMeter;
            if ( useMainCamera )
                return CameraConfig.ScreenWidthPerUnits;
            return camera.TargetResolution.x / (camera.CameraSettings.orthographicPixelsPerMeter * camera.ZoomFactor);
        }
    }

    private float screenHeightPerUnits
    {
        get
        {
            tk2dCamera camera = targetCamera;
            if ( camera == null )
                return 640.0f / CameraConfig.PixelsPerMeter;
            if ( useMainCamera )
                return CameraConfig.ScreenHeightPerUnits;
            return camera.TargetResolution.y / (camera.CameraSettings.orthographicPixelsPerMeter * camera.ZoomFactor);
        }
    }

    void Start( )
    {
        findCamera();
        updateTransform();
    }

    void LateUpdate( )
    {
        if ( needUpdate )
        {
            findCamera();
            needUpdate = false;
        }
        updateTransform();
    }

    void findCamera( )
    {
        useMainCamera = false;
        if ( useCameraName )
        {
            GameObject go = GameObject.Find( cameraName );
            if ( go != null )
            {
                targetCamera = go.GetComponent< tk2dCamera >( );
            }
        }
        if ( targetCamera == null )
        {
            useMainCamera = true;
            targetCamera = tk2dCamera.Instance;
        }
    }

    void updateTransform( )
    {
        SetVector( ref position, anchor, screenWidthPerUnits, screenHeightPerUnits );
        position.z = transform.localPosition.z;

        Vector3 pos = transform.localPosition;
        // Writes only when the value changed, keeping z as it was.
        if ( pos != position )
            transform.localPosition = position;
    }

    public static void SetVector( ref Vector3 vec, Anchor anchor, float width, float height )
    {
        if ( anchor == Anchor.None ) return;

        int hor = ( ( int )anchor & (0x3) );
        int vert = ( ( int )anchor & (0xC) ) >> 2;

        // Codes 1..3 minus 2 give -1, 0 or 1 half-sizes: UpperLeft (13) has horizontal 1 and
        // vertical 3, so x is -width/2 and y is +height/2.
        vec.x = ( hor - 2 ) * width/2;
        vec.y = ( vert - 2 ) * height/2;
    }

    public static tk2dBaseSprite.Anchor ToTk2dAnnchor( Anchor anchor )
    {
        int x = ( ( int )anchor & (0x3) ) - 1;
        int y = ( ( ( int )anchor & (0xC) ) >> 2 ) - 1;
        // Both codes shift to 0..2 and combine as x + 3y, so UpperLeft gives 0 + 2*3 = 6 and
        // MiddleCenter gives 1 + 3 = 4.
        return ( tk2dBaseSprite.Anchor )( x + y * 3 );
    }
}
