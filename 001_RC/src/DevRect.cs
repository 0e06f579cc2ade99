/*
 * A component with no members; adding it to an object changes nothing by itself.
 */
using UnityEngine;

public class DevRect : MonoBehaviour
{

}
