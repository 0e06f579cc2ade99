/*
 * Each frame places this object halfway between two other transforms and turns it so its up axis
 * points from point1 toward point2 while its forward axis follows testVector, so it spans the two
 * points like a strut. With either point unassigned, Awake caches nothing and Update does nothing.
 */
using UnityEngine;

public class SpecialWheelsSuspensionElement : MonoBehaviour
{
  [SerializeField]
  private Transform point1;
  [SerializeField]
  private Transform point2;
  [SerializeField]
  private Vector3 testVector = Vector3.forward;
  private Vector3 pos1 = Vector3.zero;
  private Vector3 pos2 = Vector3.zero;
  private Transform thisTransform;
  private float zOffset;

  private void Awake()
  {
    if (this.point1 == null || this.point2 == null)
      return;
    // Cached only when both points are set; Update's identical check keeps it from using an
    // uncached transform.
    this.thisTransform = this.gameObject.transform;
  }

  private void Start()
  {
    if (this.point1 == null || this.point2 == null)
      return;
  }

  private void Update()
  {
    if (this.point1 == null || this.point2 == null)
      return;
    this.pos1 = this.point1.transform.position;
    this.pos2 = this.point2.transform.position;
    Vector3 midpoint = (this.pos1 + this.pos2) / 2f;
    this.thisTransform.position = midpoint;
    midpoint.z += this.zOffset;
    // LookRotation takes testVector as forward and the point1-to-point2 direction as the up hint.
    this.thisTransform.rotation = Quaternion.LookRotation(this.testVector, this.pos2 - this.pos1);
  }
}
