using UnityEngine;

namespace RC.Level
{
    /// <summary>
    /// The level's background holder that LevelManager keeps a field of.
    /// </summary>
    public class BackgroundLoader : MonoBehaviour
    {
    }
}
