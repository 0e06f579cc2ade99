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

        // Runs once: the component disables itself after the first physics step, whether or not it
        // hid anything.
        enabled = false;
    }

    void hide() {
        // Only everywhere and inRelease hide the object; inDevise and inUnityEditor do nothing
        // here.
        switch (whereHide) {
            case WhereHide.everywhere:
            case WhereHide.inRelease:
                this.gameObject.SetActive(false);
                break;
        }
    }
}
