using UnityEngine;

public class RBody : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Rigidbody rBody = this.GetComponent<Rigidbody>();
        // A single upward push of 700 at start on a 3D Rigidbody.
        rBody.AddForce(Vector3.up * 700);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
