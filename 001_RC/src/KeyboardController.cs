using UnityEngine;

/// <summary>
/// Has an empty Update; every frame it does nothing.
/// </summary>
public class KeyboardController : MonoBehaviour
{
  // Update is called once per frame
  private void Update()
  {
  }
}
