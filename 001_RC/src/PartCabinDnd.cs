/*
 * Moves the cabin's drag object to a given point, offset by 0.65 on x and y, and keeps its own z
 * depth.
 */
using UnityEngine;

public class PartCabinDnd : MonoBehaviour
{
  public string objectName
  {
    get
    {
      return "cabin_01";
    }
  }
  public void setPosition(Vector3 positionElement)
  {
    this.gameObject.transform.position = new Vector3(positionElement.x + 0.65f, positionElement.y + 0.65f, this.gameObject.transform.position.z);
  }
}
