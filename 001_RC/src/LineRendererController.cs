/*
 * Draws a RageSpline through a list of scene transforms and keeps it following them. It also
 * scrolls its renderer's texture sideways on request. Start builds one spline point per transform
 * and sums the 2D segment lengths into totalLineLength, adding the closing segment when closedLoop
 * is set. Update then moves each point to its transform and rebuilds the mesh. transformsList must
 * keep its length and order after Start.
 */
using UnityEngine;

public class LineRendererController : MonoBehaviour{

    [SerializeField]
    private RageSpline myRageSpline;
    
    [SerializeField]
    private bool closedLoop;
    
    [SerializeField]
    private Renderer myRenderer;
    
    [SerializeField]
    private Transform[] transformsList;

    private float totalLineLength;
    
    [SerializeField]
    private float MaxTextureOffsetPerFrame = 0.1f;



    private void Awake() {
    }

    // Use this for initialization
    void Start () {
        // Clearing first makes the spline hold exactly one point per transform, with indices
        // matching the SetPointWorldSpace calls in Update.
        myRageSpline.ClearPoints();
        int transformsListComponentsCount = transformsList.Length;
        for (int i = 0; i < transformsListComponentsCount; i++) {
            Transform lineComponentListComponent =transformsList[i];
            myRageSpline.AddPointWorldSpace(i, lineComponentListComponent.position,lineComponentListComponent.position);
        }

        for (int i = 0; i < transformsList.Length-1 ; i++) {
            Transform lineComponentListComponent = transformsList[i];
            // Vector2.Distance ignores z, so transforms at (0,0), (3,4) and (3,10) give 5 + 6 =
            // 11.
            totalLineLength += Vector2.Distance(lineComponentListComponent.position, transformsList[i + 1].position);
        }
        if (closedLoop) {
            totalLineLength += Vector2.Distance(transformsList[transformsList.Length - 1].position, transformsList[0].position);
        }
        
    }
	
	void Update () {
        int transformsListComponentsCount = transformsList.Length;
        for (int i = 0; i < transformsListComponentsCount; i++) {
            Transform lineComponentListComponent = transformsList[i];
            myRageSpline.SetPointWorldSpace(i, lineComponentListComponent.position,Vector3.one*0.1f);
        }
        myRageSpline.RefreshMesh();
    }

    public void OffsetTexture(float offset) {
        // The step is clamped to plus or minus MaxTextureOffsetPerFrame, so with the default 0.1 a
        // request of 0.25 becomes 0.1 and -0.3 becomes -0.1.
        if (offset > MaxTextureOffsetPerFrame) {
            offset = MaxTextureOffsetPerFrame;
        }
        if (offset < -MaxTextureOffsetPerFrame) {
            offset = -MaxTextureOffsetPerFrame;
        }
        // Once the accumulated x offset passes 100 in either direction, it restarts from zero
        // before the new step is added.
        if (myRenderer.material.mainTextureOffset.x > 100 || myRenderer.material.mainTextureOffset.x < -100) {
            myRenderer.material.mainTextureOffset = new Vector2(0, 0);
        }
        myRenderer.material.mainTextureOffset += new Vector2(offset, 0);

    }


}
