/*
 * Deactivates its GameObject at whichever lifecycle points are flagged (Awake, OnEnable, Start or
 * the first FixedUpdate), but only when the runtime matches whereHide: anywhere, outside the
 * editor, inside the editor, or in a non-debug player build.
 */
using UnityEngine;

public class AutoHide : MonoBehaviour {
    public bool HideOnAwake;
    public bool HideOnStart;
    public bool HideOnFixedUpdate;
    public bool HideOnEnable;
    public WhereHide whereHide;

    public enum WhereHide {
        everywhere,
        inDevise,
        inUnityEditor,
        inRelease
    }

    void Awake() {
        if (HideOnAwake)
            hide();
    }

    void OnEnable () {
        if (HideOnEnable)
            hide();
    }

    void Start() {
        if (HideOnStart)
            hide();
    }

    void FixedUpdate() {
        if (HideOnFixedUpdate)
            hide();

        // Runs after the check on the first fixed step, so the component stops getting FixedUpdate
        // and the hide there is tried at most once per enable.
        enabled = false;
    }

    void hide() {
        // Hides the object only when the current platform or build matches whereHide.
        switch (whereHide) {
            case WhereHide.everywhere:
                this.gameObject.SetActive(false);
                break;
            case WhereHide.inDevise:
                if (!Application.isEditor)
                    this.gameObject.SetActive(false);
                break;
            case WhereHide.inUnityEditor:
                if (Application.isEditor)
                    this.gameObject.SetActive(false);
                break;
            case WhereHide.inRelease:
                if (!Application.isEditor && !Debug.isDebugBuild)
                    this.gameObject.SetActive(false);
                break;
        }
    }
}
