/*
 * Empty component that only gives a GameObject the ShotLine type.
 */
using UnityEngine;

public class ShotLine : MonoBehaviour {
}
