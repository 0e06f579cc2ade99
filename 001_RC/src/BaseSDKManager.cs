/*
 * Base for SDK manager components: InitWasSuccess returns the stored flag only while the component
 * and its game object still exist, and logs a warning otherwise.
 */
using UnityEngine;

public class BaseSDKManager : MonoBehaviour
{
    private bool initWasSuccess;

    public BaseSDKManager()
    {
    }

    protected bool InitWasSuccess
    {
        get
        {
            if (this != null && initWasSuccess && gameObject != null)
            {
                return true;
            }

            Debug.LogWarning("BaseSDKManager.InitWasSuccess : Instance null");
            return false;
        }

        set { initWasSuccess = value; }
    }
}
