/*
 * Serializable settings for one sound: the clip, its AudioManager ID, a loop flag, and volume (0
 * to 1) and pitch (-3 to 3) sliders editable in the Unity inspector.
 */
using System;
using RC.UI;
using UnityEngine;

namespace RC
{
    [Serializable]
    public class AudioClipExt
    {
        public AudioClip Clip;
        public AudioManager.ClipNameID ClipName;

        public bool CanLoop;
        [SerializeField][Range(0, 1)] public float Volume = 0.5f;
        [SerializeField][Range(-3, 3)] public float Pitch = 1;
    }
}
