/*
 * Shows the three garage slot prices and gives the scene a shared way to reach the controller.
 * Each time the object is enabled, OnEnable pushes the static prices into the three serialized
 * slots, so price changes made while it was disabled appear on the next enable.
 */
using UnityEngine;

namespace RC.UI
{
	public class GarageController : MonoBehaviour
	{
        public YesNoMessageBox yesNoMessageBox;
		private static GarageController _instance;
        public static GarageController Instance
        {
            get
            {
                // The scene is searched only while no instance is cached; if none exists, this
                // returns null and searches again on the next access.
                if (_instance == null)
                {
					_instance = GameObject.FindObjectOfType<GarageController>();
                }
                return _instance;
            }
        }

        [SerializeField] private GarageSlot slot1;
        [SerializeField] private GarageSlot slot2;
        [SerializeField] private GarageSlot slot3;
        /// <summary>
        /// These prices are static, so every controller instance shares them.
        /// </summary>
        public static int GarageSlot1Price = 1500;
        public static int GarageSlot2Price = 4000;
        public static int GarageSlot3Price = 10000;

        void OnEnable()
        {
            UpdateSlotPrices();
        }

        // Start is called before the first frame update
        void Start()
		{
			yesNoMessageBox = YesNoMessageBox.Instantiate(new Vector3(0, 1, -21), null);
			yesNoMessageBox.transform.position = new Vector3(0, 1, -21);
        }

        // Update is called once per frame
        void Update()
        {
        }

        void UpdateSlotPrices()
        {
            slot1.UpdateSlotPrice(GarageSlot1Price);
            slot2.UpdateSlotPrice(GarageSlot2Price);
            slot3.UpdateSlotPrice(GarageSlot3Price);
        }
    }
}
