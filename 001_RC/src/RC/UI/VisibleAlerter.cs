using System;
using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Tells when the object's renderer comes into and goes out of a camera's view.
    /// </summary>
    public class VisibleAlerter : MonoBehaviour
    {
        public event Action OnObjectVisible;
        public event Action OnObjectInvisible;

        private void OnBecameVisible()
        {
            if (OnObjectVisible != null)
            {
                OnObjectVisible();
            }
        }

        private void OnBecameInvisible()
        {
            if (OnObjectInvisible != null)
            {
                OnObjectInvisible();
            }
        }
    }
}
