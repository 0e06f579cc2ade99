/*
 * Stretches the object's tk2d mask, sliced sprite and box collider to the screen size in world
 * units, and can anchor them or move the transform relative to the screen centre. Start does the
 * work. Because the class runs in edit mode, LateUpdate repeats it every frame in the editor, but
 * in play mode it runs once more and then disables itself. Each component is handled only when its
 * flag is set and it is present on the object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ObjectToFullScreen : MonoBehaviour
{
    /// <summary>
    /// WidthAndHeight is 3, which equals Width | Height, but Start compares these values for
    /// equality only.
    /// </summary>
    enum TypeOfResize
    {
        Width = 1,
        Height = 2,
        WidthAndHeight = 3
    }

    [SerializeField]
    private bool resizeMasks;
    [SerializeField]
    private bool resizeSprites;
    [SerializeField]
    private bool resizeCollider;

    [Header("Anchor")]
    [SerializeField]
    private RCCameraAnchor.Anchor anchor;
    [SerializeField]
    private bool anchorMasks;
    [SerializeField]
    private bool anchorSprites;
    [SerializeField]
    private bool anchorCollider;
    [SerializeField]
    private bool anchoTransform;

    [Header("Resize")]
    [SerializeField]
    private TypeOfResize typeOfResize = TypeOfResize.WidthAndHeight;

    void Start()
    {
        var resizeX = typeOfResize == TypeOfResize.Width || typeOfResize == TypeOfResize.WidthAndHeight;
        var resizeY = typeOfResize == TypeOfResize.Height || typeOfResize == TypeOfResize.WidthAndHeight;
        // Screen size in world units; masks and colliders use these values directly.
        var x = CameraConfig.ScreenWidthPerUnits;
        var y = CameraConfig.ScreenHeightPerUnits;

        tk2dUIMask mask = GetComponent<tk2dUIMask>();
        if (resizeMasks && mask != null)
        {
            var oldSize = (Vector3)mask.size;
            // Only the chosen axes change, and z keeps its old value.
            var newSize = new Vector3(resizeX ? x : oldSize.x, resizeY ? y : oldSize.y, oldSize.z);
            mask.size = newSize;
            mask.Build();

            if (anchorMasks && anchor != RCCameraAnchor.Anchor.No)
            {
                mask.anchor = RCCameraAnchor.ToTk2dAnnchor(anchor);
            }
        }

        tk2dSlicedSprite slicedSprite = GetComponent<tk2dSlicedSprite>();
        if (resizeSprites && slicedSprite != null)
        {
            var oldSize = slicedSprite.dimensions;
            // Sliced sprite dimensions take the world size multiplied by PixelsPerMeter. Example:
            // 10 units at 100 gives 1000.
            slicedSprite.dimensions = new Vector2(resizeX ? x * CameraConfig.PixelsPerMeter : oldSize.x, resizeY ? y * CameraConfig.PixelsPerMeter : oldSize.y);

            if (anchorSprites && anchor != RCCameraAnchor.Anchor.No)
            {
                slicedSprite.anchor = RCCameraAnchor.ToTk2dAnnchor(anchor);
            }
        }

        BoxCollider collider = GetComponent<BoxCollider>();
        if (resizeCollider && collider != null)
        {
            var oldSize = collider.size;
            collider.size = new Vector3(resizeX ? x : oldSize.x, resizeY ? y : oldSize.y, oldSize.z);

            if (anchorCollider)
            {
                var newCenter = collider.center;
                // Example: UpperRight on a 10×6 screen sets the center to x 5, y 3, and leaves z
                // as it was.
                RCCameraAnchor.SetVector(ref newCenter, anchor, x, y);
                collider.center = newCenter;
            }
        }

        if(anchoTransform)
        {
            var newPosition = transform.localPosition;
            // Only x and y change, so the object keeps its depth. Example: LowerLeft on a 10×6
            // screen places it at (-5, -3).
            RCCameraAnchor.SetVector(ref newPosition, anchor, x, y);
            transform.localPosition = newPosition;
        }
    }

    void LateUpdate()
    {
        // In the editor this runs every frame, so the sizes follow changes in screen size.
        Start();

        if (Application.isPlaying)
        {
            // In play mode one late pass follows Start, and then the component stops updating.
            enabled = false;
        }
    }
}
