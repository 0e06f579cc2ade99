/*
 * Sets a tk2d text mesh once, when the component starts, to the TextPresets string for
 * keyForAndroid.
 */
using UnityEngine;

namespace RC
{
    public class LocalizedTextMeshForDifferentPlatforms : MonoBehaviour
    {
        [SerializeField]
        private tk2dTextMesh textMeshForLocalization;
        [SerializeField]
        private string keyForAndroid;
        [SerializeField]
        private string keyForIOS;
        [SerializeField]
        private string defaultKey = string.Empty;

        private void Start()
        {
            // Runs only at Start, so the text isn't refreshed afterwards by this component.
            textMeshForLocalization.text = TextPresets.Get(keyForAndroid);
        }
    }
}
