using UnityEngine;

namespace RC2
{
    /// <summary>
    /// Marks a button of a page that the page locks; the page only holds the list.
    /// </summary>
    public class ButtonLocker : MonoBehaviour
    {
    }
}
