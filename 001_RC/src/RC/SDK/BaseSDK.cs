/*
 * Abstract base for SDK components: subclasses implement Init and report the result through
 * WasInit, whose setter logs success or failure under the game object's name. SDKWasInit exposes
 * the flag publicly, and the empty virtual Unity lifecycle methods give subclasses hooks to
 * override.
 */
using RC.UI;
using UnityEngine;

namespace RC.SDK
{
    public abstract class BaseSDK : MonoBehaviour, IBaseSDK
    {
        private bool wasInit;
        private string sdkName = string.Empty;

        protected BaseSDK()
        {
        }

        public abstract void Init();

        public bool SDKWasInit
        {
            get { return WasInit; }
        }

        /// <summary>
        /// Every assignment logs: a true value logs success when debug logging is on, and a false
        /// value always logs a warning.
        /// </summary>
        protected bool WasInit
        {
            get { return wasInit; }
            set
            {
                wasInit = value;
                if (wasInit)
                    SuccessfullInitLog();
                else
                    FailInitLog();
            }
        }

        protected string SDKName
        {
            get
            {
                // The game object's name is read on first use and cached, so renaming the object
                // later does not change the log output.
                if (sdkName == string.Empty)
                    sdkName = gameObject.name;
                return sdkName;
            }
        }

        public void SuccessfullInitLog()
        {
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("BaseSDK.SuccessfullInitLog : sdk " + SDKName + " has been successfully initialized.");
        }

        public void FailInitLog()
        {
            Debug.LogWarning("BaseSDK.FailInitLog : initialization " + SDKName + " was failed.");
        }

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
