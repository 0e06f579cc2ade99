/*
 * Holds the serialized objects a part uses when it breaks: one broken object, an array of extra
 * broken objects and a BangFX effect, all exposed read-only. DestroyShockAbsorption is a static
 * action, empty by default, that receives a collision force.
 */
namespace RC.CarElement
{
    using System;
    using UnityEngine;

    [Serializable]
    internal class Destroible
    {
        [SerializeField]
        private GameObject brokenObjectPref;
        [SerializeField]
        private GameObject[] brokenObjectsPref;
        [SerializeField]
        private BangFX bangFxPref;

        public GameObject BrokenObjectPref
        {
            get
            {
                return brokenObjectPref;
            }
        }

        public GameObject[] BrokenObjectsPref
        {
            get
            {
                return brokenObjectsPref;
            }
        }

        public BangFX BangFxPref
        {
            get
            {
                return bangFxPref;
            }
        }

        public static Action<float> DestroyShockAbsorption = (force) => { };
    }
}
