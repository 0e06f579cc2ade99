/*
 * On Awake, sets the mass of each listed object that has a 3D Rigidbody to 1. Objects without one
 * are left unchanged.
 */
namespace RC.CarElement
{
    using UnityEngine;

    public class L1BoxBroken : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] brokenObstacles;

        private void Awake()
        {
            for (int i = 0; i < brokenObstacles.Length; i++)
            {
                if (brokenObstacles[i].GetComponent<Rigidbody>() != null)
                {
                    brokenObstacles[i].GetComponent<Rigidbody>().mass = 1;
                }
            }
        }
    }
}
