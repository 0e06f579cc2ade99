/*
 * Marks a level checkpoint. The first trigger or collision contact while the game is running or
 * resuming raises the static completion event, fades and lifts the label, lights the lamp and
 * plays a sound. It also derives a respawn position below the gizmo centre and a resume price. The
 * price counts coins in 50-unit distance steps, multiplies by countOfTry and converts to crystals.
 * Each checkpoint's Start clears the shared LastTakenCheckpoint reference.
 */
using RC;
using UnityEngine;
using RC.UI;
using RC.Level;
using DG.Tweening;

public class CheckPoint : MonoBehaviour
{
    public delegate void CheckPointAction (CheckPoint ckeckPoint);
    public static event CheckPointAction OnCheckpointCompleted;

    [SerializeField]
    public int      countOfTry     = 1;
    [SerializeField]
    protected  tk2dSprite     checkPointLamp;
    [SerializeField]
    protected  tk2dTextMesh   ckeckPointTextMesh;
    [SerializeField]
    public  CheckpointSettings      checkpointSettings;

    [SerializeField]
    private float yPosCoeff = 1f;

    public static CheckPoint LastTakenCheckpoint;
    private bool wasTriggered;
    private const float textAnimationTime = 1.5f;

    private const float   ozDefPosition = 1f;
    private const int minCrystalsCount = 1;
    private Transform objectTransformCache;

    [HideInInspector]
    public static float CoeffCoins = 1f;
    protected Transform objectTransform
    {
        get
        {
            if (objectTransformCache == null)
            {
                objectTransformCache = gameObject.transform;
            }
            return objectTransformCache;
        }
        set { objectTransformCache = value; }
    }


    public Vector3  RoverStartPosition()
    {
        // Start position sits yPosCoeff units below the gizmo centre, at the same x and z.
        return new Vector3(checkpointSettings.gizmoCenter.position.x, checkpointSettings.gizmoCenter.position.y - yPosCoeff, checkpointSettings.gizmoCenter.position.z);
    }
    public float    CheckPointDistance()
    {
        // Distance ahead of the car container along x, halved, e.g. checkpoint x 500 and car x 100
        // give 200.
        return (RoverStartPosition().x - GameController.carContainerTransform.position.x) / 2f;
    }

    public int    PriceInCrystalsOfCheckpoint()
    {
        int coinsCount = priceOfCheckpoint();

        // Converts coins to crystals, rounding up only when the remainder exceeds half the
        // coefficient.
        float fractionalPart = coinsCount % CoreData.COINS_TO_CRYSTAL_COEF;
        coinsCount /= CoreData.COINS_TO_CRYSTAL_COEF;

        if (fractionalPart > CoreData.COINS_TO_CRYSTAL_COEF / 2)
        {
            coinsCount++;
        }
        // A checkpoint behind the car gives a price of zero or less, which this lifts to one
        // crystal.
        return Mathf.Max(coinsCount, minCrystalsCount);
    }

    void Start()
    {
        LastTakenCheckpoint = null;
        ckeckPointTextMesh.color = ColorPresets.TRANSPARENT;
        setDefaultOzPosition();
    }
    protected void setDefaultOzPosition()
    {
        if (objectTransform.localPosition.z != ozDefPosition)
        {
            objectTransform.localPosition = new Vector3(objectTransform.localPosition.x, objectTransform.localPosition.y, ozDefPosition);
        }
    }
    private   void  OnTriggerEnter2D(Collider2D other)
    {
        triggerActionStart();
    }
    private   void  OnCollisionStay2D(Collision2D coll)
    {
        triggerActionStart();
    }
    private   void  triggerActionStart()
    {
        // OnCollisionStay2D calls this on every contact frame, so this guard makes the checkpoint
        // fire once.
        if (wasTriggered)
        {
            return;
        }

        // Any other game state leaves wasTriggered false, so a later contact in a running state
        // can still trigger it.
        switch (CoreData.gameState)
        {
            case CoreData.GameState.gameRuning:
            case CoreData.GameState.returnToGame:
                wasTriggered = true;
                if (OnCheckpointCompleted != null)
                {
                    OnCheckpointCompleted(this);
                }
                break;
            default:
                return;
        }

        ckeckPointTextMesh.color = ColorPresets.NORMAL;
        Vector3 destination = new Vector3(ckeckPointTextMesh.transform.position.x, ckeckPointTextMesh.transform.position.y + 2.5f, ckeckPointTextMesh.transform.position.z);
        ckeckPointTextMesh.DOColor(ColorPresets.TRANSPARENT, textAnimationTime).SetEase(Ease.Linear);
        ckeckPointTextMesh.transform.DOMove(destination, textAnimationTime, false).SetEase(Ease.Linear);

        checkPointLamp.gameObject.SetActive(true);
        AudioManager.PlayFx(AudioManager.ClipNameID.Loot_checkpoint);
    }
    private   int  priceOfCheckpoint()
    {
        float Dist = CheckPointDistance();

        // Rounds distance up to whole 50-unit steps, e.g. distance 120 gives 3 steps and 150
        // coins, then multiplies by countOfTry.
        int CheckpointPrice = (int)Mathf.Ceil(Dist / 50f);

        return CheckpointPrice * 50 * countOfTry;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(checkpointSettings.gizmoCenter.position, new Vector3(checkpointSettings.gizmoWidth, checkpointSettings.gizmoHeight, ozDefPosition));
    }
}
