/*
 * Renders a scrolling minimap of the level. A hidden orthographic camera takes one snapshot of the
 * whole track, from just left of x=0 to just past the finish flag, and a custom shader material
 * shows only a sliding rectangle (region) of that texture. OnEnable sets the vertical bounds and
 * calls MakeMinimap, or waits for the LevelMapWasInit event if the level is not ready yet.
 * MakeMinimap sizes the camera in updateCamera, captures the texture asynchronously and records
 * checkpoint and finish positions relative to the camera centre. Each frame, Update calls
 * updateOffset, which moves the window near the rover, picks a checkpoint to show, places the
 * icons in minimap units and pushes the region to the material.
 */
using System.Collections.Generic;
using RC;
using RC.Trigger;
using UnityEngine;

public class Minimap : MonoBehaviour{
    
    const int SPRITE_ID_MINIMAP_ARROW   = 124;
    const int SPRITE_ID_GUI_POINT_USER  = 123;

    /// <summary>
    /// One marker on the minimap. It holds its position relative to the camera centre in world
    /// units, the sprite that draws it, which axes follow the map, whether it is clamped to the
    /// frame edge, and the callbacks updateOffset runs when the marker lands inside or outside the
    /// visible window. The default callbacks show the icon while it is inside and hide it while it
    /// is outside.
    /// </summary>
    private class ObjectInMinimap{
        /// <summary>
        /// Flags for the axes on which a marker tracks the map; an axis left out keeps the icon at
        /// 0 on that axis, the middle of the minimap.
        /// </summary>
        public enum PositingEnum{
            X   = 1<<0,
            Y   = 1<<1,
            XY = X | Y
        }

        public Vector3          PositionInCamera;
        public tk2dBaseSprite   Icon;
        public PositingEnum     Positing    = PositingEnum.XY;
        public bool             Claming     = false;
        public System.Action<ObjectInMinimap>               IsInside    = t => t.Icon.gameObject.SetActive(true);
        public System.Action<ObjectInMinimap, float, float> IsOutside   = (t, xOutside, yOutside) => t.Icon.gameObject.SetActive(false);

        /// <summary>
        /// True when the two flag sets share any bit, so IsPositing(X) holds for both X and XY.
        /// </summary>
        public bool IsPositing(PositingEnum positing) { return (Positing & positing) != 0; }
    }

    [SerializeField]
    private UnityEngine.Camera          unityCameraMinimap          = null;
    [SerializeField]
    private float                       yOffsetOfMiniObject     = 0.05f;
    [SerializeField]
    private float                       zOffsetOfMiniObject     = -0.01f;
    [SerializeField]
    private float                       zOffsetOfCamera         = -43.0f;
    [SerializeField]
    private int                         pixelsPerUnit           = 50;
    [SerializeField]
    private float                       widthMinimap            = 4f;
    [SerializeField]
    private float                       heightMinimap           = 2f;
    [SerializeField]
    private float                       heightTexture           = 4f;
    [SerializeField]
    private float                       xOffset                 = 1.0f;
    [SerializeField]
    private UnityEngine.AnimationCurve  yOffsetOfMinimap        = AnimationCurve.Linear(0, 0, 1, 0);
    [SerializeField]
    private Transform                   container               = null;
    [SerializeField]
    private Vector2                     scaleMinimap            = Vector3.one;
    [SerializeField]
    private Vector2                     delta                   = new Vector2(0f, 0.02f);
    [SerializeField]
    private Color                       color                   = new Color(0f, 0.75f, 0f, 1f);
    [SerializeField]
    private float                       contrast                = 0.4f;
    [SerializeField]
    private float                       numberOfLines           = 200f;
    [SerializeField]
    private float                       brightness              = 0.6f;
    [Header("Material")]
    [SerializeField]
    private MeshRenderer                rendererMinimap         = null;
    [SerializeField]
    private tk2dBaseSprite              roverIcon               = null;
    [SerializeField]
    private tk2dBaseSprite              checkPointIcon          = null;
    [SerializeField]
    private tk2dBaseSprite              finishIcon              = null;
    [Header("Debug Info")]
    [SerializeField]
    private bool                        needUpdaet              = false;

    private Material                    materialMinimap         = null;
    /// <summary>
    /// Width of the captured texture in minimap units, set by updateCamera with the same scale as
    /// the vertical axis; multiplied by pixelsPerUnit it gives the texture width in pixels.
    /// </summary>
    private float                       widthTexture            = 0f;
    private bool                        isUpdating              = false;
    /// <summary>
    /// World position of the minimap camera; every PositionInCamera is measured from it.
    /// </summary>
    private Vector3                     cameraPosition          = Vector3.zero;
    private float                       widthCamera             = 300f;
    private float                       heightCamera            = 50f;
    private float                       topCamera               = 30f;
    private float                       bottomCamera            = -20f;
    /// <summary>
    /// Visible part of the texture in UV space: x and y are the lower-left corner, z and w the
    /// width and height, sent to the shader as _regionOfVisibleMap.
    /// </summary>
    private Vector4                     region                  = new Vector4(0f, 0f, 1f, 1f);

    /// <summary>
    /// One entry per CheckPoint found at build time, sorted by x. All entries share the single
    /// checkPointIcon, so at most one checkpoint marker is placed per frame.
    /// </summary>
    private List<ObjectInMinimap>       allCheckPointsInMinimap = new List<ObjectInMinimap>();
    private int                         currMiniObjIndex        = -1;
    private ObjectInMinimap             finishMiniObj           = null;
    private ObjectInMinimap             roverMiniObj            = null;
    private FinishFlag flagCache = null;

    /// <summary>
    /// Lazily fetches FinishFlag.Instance and retries on each access while it is still null.
    /// </summary>
    private FinishFlag flag{
        get{
            if(flagCache == null)
                flagCache = FinishFlag.Instance;
            return flagCache;
        }
    }

    /// <summary>
    /// Builds the rover marker, which clamps to the frame and swaps between a point sprite inside
    /// the window and a rotated arrow outside. Also builds the finish marker, which follows only x
    /// and uses the default show/hide callbacks. All three icons start hidden.
    /// </summary>
    void Awake(){
        roverMiniObj  = new ObjectInMinimap{
            Positing    =  ObjectInMinimap.PositingEnum.XY,
            Icon        = roverIcon,
            Claming     = true,
            IsInside    = t => {
                if(t.Icon.spriteId != SPRITE_ID_GUI_POINT_USER)
                    t.Icon.SetSprite(SPRITE_ID_GUI_POINT_USER);
            },
            IsOutside   = (t, x, y) => {
                if(t.Icon.spriteId != SPRITE_ID_MINIMAP_ARROW)
                    t.Icon.SetSprite(SPRITE_ID_MINIMAP_ARROW);
                // y takes priority: a position below the window gives 180 degrees whatever x is.
                // Otherwise x<0 gives 90, x>0 gives 270, and above the window with x inside it
                // gives 0.
                if(y < 0){  t.Icon.transform.localEulerAngles = (new Vector3(0, 0, 180));   }
                else {
                    if(x < 0){
                        t.Icon.transform.localEulerAngles = (new Vector3(0, 0, 90));
                    } else {
                        if(x > 0){  t.Icon.transform.localEulerAngles = (new Vector3(0, 0, 270));   }
                        else    {   t.Icon.transform.localEulerAngles = (new Vector3(0, 0, 0));     }
                    }
                }
            }
        };
        finishMiniObj = new ObjectInMinimap{
            Positing = ObjectInMinimap.PositingEnum.X,
            Icon     = finishIcon,
        };
        checkPointIcon.gameObject.SetActive(false);
        finishIcon    .gameObject.SetActive(false);
        roverIcon     .gameObject.SetActive(false);
    }

    void OnEnable(){
        // With no minimap in this game mode, the renderer is still created and scaled, but the
        // component disables itself so Update never runs.
        if ( !CoreData.gameMode.NeedMinimap ) {
            rendererMinimap = updateMesh(null, rendererMinimap);
            roverIcon.gameObject.SetActive(false);
            enabled = false;
            return;
        }
        roverIcon.gameObject.SetActive(true);
        // If the level is not initialised yet, the build waits for LevelMapWasInit, and that
        // handler unsubscribes itself.
        if(RC.Level.LevelInitial.WasInit){
            RC.Level.LevelInitial level = RC.Level.LevelInitial.Instance;
            // Five units of margin above and below the level, e.g. top 25 and bottom -15 give a
            // camera from 30 to -20, 50 units tall.
            topCamera    = level.Config.LevelTopPosition    + 5;
            bottomCamera = level.Config.LevelBottomPosition - 5;
            MakeMinimap();
        } else {
            RC.Level.LevelInitial.LevelMapWasInit += MakeMinimap;            
        }
    }

    void Update(){
        // needUpdaet is an inspector toggle. A rebuild frame skips updateOffset, and while
        // isUpdating is set the toggle stays true and updateOffset runs instead.
        if(needUpdaet && !isUpdating){
            needUpdaet = false;
            MakeMinimap();
        } else {
            updateOffset();
        }
    }

    public void MakeMinimap(RC.Level.LevelInitial level){
        RC.Level.LevelInitial.LevelMapWasInit -= MakeMinimap;
        topCamera    = level.Config.LevelTopPosition    + 5;
        bottomCamera = level.Config.LevelBottomPosition - 5;
        MakeMinimap();
    }

    public void MakeMinimap(){
        // isUpdating is cleared on each early return; otherwise it is cleared only in the capture
        // callback, once the texture arrives.
        isUpdating = true;
        if(unityCameraMinimap == null || container == null){
            isUpdating = false;
            return;
        }
        if(!updateCamera()){
            isUpdating = false;
            return;
        }
        
        // The camera is detached so its world position and scale are set exactly; the original
        // parent is restored in the callback.
        Transform parent = unityCameraMinimap.transform.parent;
        unityCameraMinimap.transform.parent = null;
        unityCameraMinimap.gameObject.SetActive(true);
        unityCameraMinimap.transform.position   = cameraPosition;
        unityCameraMinimap.transform.localScale = Vector3.one;
        // The capture is widthTexture*pixelsPerUnit by heightTexture*pixelsPerUnit pixels, e.g. 13
        // by 4 units at 50 gives 650 by 200.
        CameraShot.MakeShot(new CameraShot.Parameters{
            cameras             = new UnityEngine.Camera[]{unityCameraMinimap},
            width               = (int)(widthTexture*pixelsPerUnit),
            height              = (int)(heightTexture*pixelsPerUnit),
            renderTextureFormat = RenderTextureFormat.ARGB32,
            readerDepth         = 0,
            textureFormat       = TextureFormat.ARGB32,
            onDone              = texture => {
                // The texture goes to the renderer, which is then parented under container at its
                // origin and moved to container's layer.
                rendererMinimap = updateMesh(texture, rendererMinimap);

                if(rendererMinimap == null)
                    return;

                Transform newTransform          = rendererMinimap.transform;
                newTransform.parent             = container;
                rendererMinimap.gameObject.layer = container.gameObject.layer;
                newTransform.localPosition      = Vector3.zero;
                unityCameraMinimap.gameObject.SetActive(false);
                unityCameraMinimap.transform.parent = parent;
                isUpdating = false;
                needUpdaet = false;
            }
        });
        // Checkpoints and finish are gathered right after the capture is requested, not in its
        // callback, so they use the cameraPosition just computed by updateCamera.
        allCheckPointsInMinimap.Clear();
        CheckPoint[] allCheckPoints = FindObjectsOfType<CheckPoint>();
        foreach(CheckPoint checkPoint in allCheckPoints){
            allCheckPointsInMinimap.Add(new ObjectInMinimap{
                Positing        = ObjectInMinimap.PositingEnum.X,
                PositionInCamera= checkPoint.transform.position-cameraPosition,
                Icon            = checkPointIcon
            });
        }
        finishMiniObj.PositionInCamera = flag.transform.position-cameraPosition;
        // Sorts by x ascending. The comparison casts the difference to int, so checkpoints less
        // than one unit apart compare equal.
        allCheckPointsInMinimap.Sort((ObjectInMinimap obj1, ObjectInMinimap obj2) => (int)(obj1.PositionInCamera.x-obj2.PositionInCamera.x));
    }

    /// <summary>
    /// Fits the orthographic frame to the level. The vertical span sets the scale k (minimap units
    /// per world unit), and horizontally the frame runs from xOffset minimap units left of x=0 to
    /// the same margin past the flag. Example: top 30 and bottom -20 give heightCamera 50 and k
    /// 0.04, so xOffset 1 is 25 world units. With the flag at 275, the frame is -25..300:
    /// widthCamera 325, widthTexture 13, region size 4/13 by 2/4, camera at x 137.5, y 5. Returns
    /// false when there is no flag.
    /// </summary>
    bool updateCamera(){
        if(flag == null)
            return false;
        heightCamera        = topCamera-bottomCamera;
        float kMetersToPixelsY = heightMinimap/heightCamera;
        float right         = flag.transform.position.x + xOffset/kMetersToPixelsY;
        float left          = -xOffset/kMetersToPixelsY;
        widthCamera   = right-left;
        widthTexture        = kMetersToPixelsY*widthCamera;
        region.z            = widthMinimap/widthTexture;
        region.w            = heightMinimap/heightTexture;
        cameraPosition.x    = (left+right)*0.5f;
        cameraPosition.y    = (topCamera+bottomCamera)*0.5f;
        cameraPosition.z    = zOffsetOfCamera;
        RC2.RC2Utill.SetOrthoMatrix(unityCameraMinimap, widthCamera, heightCamera);
        return true;
    }

    /// <summary>
    /// uvMapSize is the fraction of the texture the minimap shows (4/13 by 0.5 in the updateCamera
    /// example, with scale 1), and w is that width in world units (100).
    /// </summary>
    void updateOffset(){
        Vector3 positionRoverInCamera = CarBlackBox.cabinTransformPosition - cameraPosition;
        Vector3 uvMapSize = new Vector2(widthMinimap/scaleMinimap.x/widthTexture,
                                        heightMinimap/scaleMinimap.y/heightTexture);
        float w = uvMapSize.x * widthCamera;
        // Rover height as -1..1 across the camera, later fed through the yOffsetOfMinimap curve.
        // The default curve is flat at 0, so the window stays vertically centred.
        float yOffset = 2f*Mathf.Clamp(positionRoverInCamera.y/heightCamera, -0.5f, 0.5f);
        // Window centre in -0.5..0.5 of the texture width: rover x plus a lead of
        // xOffset/widthTexture, clamped so the window never leaves the texture. Example: a rover
        // at world x 0 gives -137.5/325 + 1/13 ≈ -0.346, which is exactly the lower clamp -0.5 +
        // 2/13.
        float xOffsetValue = Mathf.Clamp(positionRoverInCamera.x/widthCamera + xOffset/widthTexture,
                                         -0.5f + uvMapSize.x/2f, 0.5f - uvMapSize.x/2f);
        
        roverMiniObj.PositionInCamera = positionRoverInCamera;
        ObjectInMinimap inside = null;
        
        int count = allCheckPointsInMinimap.Count;
        if(count > 0){
            ObjectInMinimap checkPoint = null;
            if(currMiniObjIndex >= 0)
                checkPoint = allCheckPointsInMinimap[currMiniObjIndex];
            if(checkPoint != null && Mathf.Abs(checkPoint.PositionInCamera.x - positionRoverInCamera.x) <= w)
                inside = checkPoint;
            else {
                // Finds the leftmost checkpoint in the visible window; inside stays null when there is none.
                for(int i = 0; i < count; i++){
                    checkPoint = allCheckPointsInMinimap[i];
                    if(Mathf.Abs(checkPoint.PositionInCamera.x - xOffsetValue*widthCamera) <= w*0.5f){
                        inside = checkPoint;
                        break;
                    }
                }
            }
        }
        
        // The vertical shift is at most (1 - uvMapSize.y)/2 of the camera height, the window's
        // free travel. A null checkpoint is skipped in the overload below.
        updateOffset(new Vector2(widthCamera*xOffsetValue, (1f - uvMapSize.y)*0.5f*heightCamera*System.Math.Sign(yOffset)*yOffsetOfMinimap.Evaluate(System.Math.Abs(yOffset))), uvMapSize,roverMiniObj, inside, finishMiniObj);
    }
    
    /// <summary>
    /// Turns the window centre into region and positions each marker in minimap local units, where
    /// the visible window spans ±widthMinimap/2 by ±heightMinimap/2.
    /// </summary>
    void updateOffset(Vector2 mapOffset, Vector2 uvMapSize, params ObjectInMinimap[] objectsInMinimap){
        Vector2 pixelsMapOffset = mapOffset;
        // Window centre converted to 0..1 texture UV.
        pixelsMapOffset.x = 0.5f + Mathf.Clamp(pixelsMapOffset.x/widthCamera,  -0.5f, 0.5f);
        pixelsMapOffset.y = 0.5f + Mathf.Clamp(pixelsMapOffset.y/heightCamera, -0.5f, 0.5f);
            
        // region stores the lower-left corner, so half the window size is subtracted from the
        // centre.
        Vector2 regionOffset = pixelsMapOffset - uvMapSize*0.5f;
        region.Set(regionOffset.x, regionOffset.y, uvMapSize.x, uvMapSize.y);
        foreach (ObjectInMinimap miniObj in objectsInMinimap){
            if(miniObj == null || miniObj.Icon == null)
                continue;

            Vector3 iconSizeInPixels = miniObj.Icon.GetBounds().size;
            int stateX = 0;
            int stateY = 0;

            float xOffsetOfObject = 0;
            if(miniObj.IsPositing(ObjectInMinimap.PositingEnum.X)){
                float xPositionInCamera = 0.5f + miniObj.PositionInCamera.x/widthCamera;
                // Scales the UV distance from the window centre into minimap units, so a marker
                // one full window width right of centre gets widthMinimap. Past half that width
                // the marker is outside, and stateX takes its sign.
                xOffsetOfObject = widthMinimap*(xPositionInCamera - pixelsMapOffset.x)/uvMapSize.x;
                if(System.Math.Abs(xOffsetOfObject) > widthMinimap*0.5f)
                    stateX = (int)Mathf.Sign(xOffsetOfObject);
                if(miniObj.Claming){
                    // Clamped markers stop with the whole icon inside the frame, while stateX
                    // still reports them as outside.
                    float half = (widthMinimap - iconSizeInPixels.x)*0.5f;
                    xOffsetOfObject = Mathf.Clamp(xOffsetOfObject, -half, half);
                }
            }

            float yOffsetOfObject = 0;
            if(miniObj.IsPositing(ObjectInMinimap.PositingEnum.Y)){
                float yPositionInCamera = 0.5f + miniObj.PositionInCamera.y/heightCamera;
                // Same mapping vertically; stateY is -1 below the window and 1 above it.
                yOffsetOfObject = heightMinimap*(yPositionInCamera - pixelsMapOffset.y)/uvMapSize.y;
                if(System.Math.Abs(yOffsetOfObject) > heightMinimap*0.5f)
                    stateY = (int)Mathf.Sign(yOffsetOfObject);
                if(miniObj.Claming){
                    float half = (heightMinimap - iconSizeInPixels.y)*0.5f;
                    yOffsetOfObject = Mathf.Clamp(yOffsetOfObject, -half, half);
                }
            }

            // Any non-zero state runs IsOutside with the signs, which drive the rover arrow
            // rotation set up in Awake.
            miniObj.Icon.transform.localPosition = new Vector3(xOffsetOfObject, yOffsetOfObject, zOffsetOfMiniObject);
            if(stateX == 0 && stateY == 0)
                miniObj.IsInside.Invoke(miniObj);
            else
                miniObj.IsOutside.Invoke(miniObj, stateX, stateY);
        }
        // Without fullUpdate, only the region vector is sent each frame.
        updateMaterial();
    }
    
    /// <summary>
    /// Creates a bare renderer object when none exists, scales it to the minimap size and refreshes
    /// the material. The material is attached through the rendererMinimap field, not the render
    /// argument.
    /// </summary>
    MeshRenderer updateMesh(Texture2D texture, MeshRenderer render){
        if(render == null){
            GameObject go = new GameObject("renderMinimap");
            render = go.AddComponent<MeshRenderer>();
        }
        render.transform.localScale = new Vector3(widthMinimap, heightMinimap, 1f);
        updateMaterial(true, texture);
        return render;
    }

    /// <summary>
    /// The material is built once from the Custom/Minimap shader, and only after rendererMinimap is
    /// set; if the shader is not found, each call returns early and tries again. A new material
    /// forces a full update: the texture when one is given, texel sizes as one over the pixel
    /// dimensions, colour and line count.
    /// </summary>
    void updateMaterial(bool fullUpdate = false, Texture2D texure = null){
        if(materialMinimap == null){
            if(rendererMinimap == null)
                return;
            Shader shader = Shader.Find("Custom/Minimap");
            if(shader == null)
                return;
            materialMinimap = new Material(shader);
            rendererMinimap.material = materialMinimap;
            fullUpdate = true;
        }
        if(fullUpdate){
            if(texure != null)
                materialMinimap.SetTexture("_MainTex", texure);
            materialMinimap.SetFloat("_TexelWidth",  1f/(widthTexture*pixelsPerUnit));
            materialMinimap.SetFloat("_TexelHeight", 1f/(heightTexture*pixelsPerUnit));
            materialMinimap.SetColor("_color", color);
            materialMinimap.SetFloat("_numberOfLines", numberOfLines);
        }
        materialMinimap.SetVector("_regionOfVisibleMap", region);
    }
}
