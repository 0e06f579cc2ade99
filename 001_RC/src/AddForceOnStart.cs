/*
 * Pushes the attached Rigidbody2D upward once when the object starts, optionally adding a random
 * sideways push and spin.
 */
using UnityEngine;

public class AddForceOnStart : MonoBehaviour {
	[SerializeField]
	private float startForce = 600F;
	[SerializeField]
	private bool randomizeDirection;

	Rigidbody2D cachedRb2d;

	void Awake() {
		cachedRb2d = GetComponent<Rigidbody2D> ();
	}

	// Use this for initialization
	void Start () {
		if (randomizeDirection) {
			// Example with startForce 600: x is drawn from -200 to 200, y is 1 + 600 = 601, and
			// the torque is drawn from -60 to 60.
			cachedRb2d.AddForce (new Vector2 (Random.Range (-startForce/3, startForce/3), 1) + Vector2.up * startForce);
			cachedRb2d.AddTorque (Random.Range (-startForce / 10, startForce / 10));
		} else { 
			cachedRb2d.AddForce (Vector2.up * startForce);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
