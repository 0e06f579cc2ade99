/*
 * Makes this object latch onto the first collider that enters its 3D trigger and follow it,
 * keeping the vertical gap measured at entry. While it follows, global 2D gravity is set to (0,
 * -4). Once the followed object has moved more than followDistance horizontally from its entry
 * point, following stops and gravity is restored with the saved y and x set to 0. A new object is
 * accepted only while nothing is being followed.
 */
using UnityEngine;


public class UFOobject : MonoBehaviour {    
    [SerializeField]
    private BoxCollider objectCollider;
    [SerializeField]
    private Transform objectTransform;
    [SerializeField]
    private float followDistance = 100;
    [SerializeField]
    private ParticleSystem objectParticleSystem;

    private float startMovePosition;
    private float tmpGravityForce;
    private Transform followObjectTransform = null;
    private float deltaPositionOY;

    private void Start()
    {
       
    }

    private void Update()
    {
        if(followObjectTransform != null)
        {
            float distance = Mathf.Abs(followObjectTransform.position.x - startMovePosition);

            if(distance <= followDistance)
            {
                objectTransform.position = new Vector3(followObjectTransform.position.x, followObjectTransform.position.y - deltaPositionOY, objectTransform.position.z);
            }
            else
            {
                followObjectTransform = null;
                Physics2D.gravity = new Vector3(0, tmpGravityForce);
            }
            
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (followObjectTransform == null)
        {
            objectParticleSystem.Play();
            followObjectTransform = other.gameObject.transform;
            deltaPositionOY = followObjectTransform.position.y - objectTransform.position.y;
            startMovePosition = followObjectTransform.position.x;
            tmpGravityForce = Physics2D.gravity.y;
            Physics2D.gravity = new Vector3(0, -4);
        }
    }
}
