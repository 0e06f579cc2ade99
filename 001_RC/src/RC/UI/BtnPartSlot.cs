using System;
using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// One cell of the rover's construction grid. It shows the part put in it; a press on its
    /// tk2dUIItem raises isDown and a click raises isClick.
    /// </summary>
    public class BtnPartSlot : MonoBehaviour
    {
        [SerializeField]
        private tk2dUIItem uiItem;

        /// <summary>
        /// Background of the cell.
        /// </summary>
        public tk2dSprite bgIcon;

        /// <summary>
        /// Picture of the part in the cell.
        /// </summary>
        public tk2dSprite Icon;

        [SerializeField]
        private float border = 0.2f;

        private Transform elementTransformCache;

        public Action<BtnPartSlot> isDown;
        public Action<BtnPartSlot> isClick;

        private int posI;
        private int posJ;
        private CoreDataShop.PartType partType = CoreDataShop.PartType.None;
        private float rotatePosition;

        /// <summary>
        /// Row of the cell in the grid.
        /// </summary>
        public int PosI
        {
            get { return posI; }
        }

        /// <summary>
        /// Column of the cell in the grid.
        /// </summary>
        public int PosJ
        {
            get { return posJ; }
        }

        public CoreDataShop.PartType CurrentPartType
        {
            get { return partType; }
        }

        public float GetRotatePosition
        {
            get { return rotatePosition; }
        }

        public Transform elementTransform
        {
            get
            {
                if (elementTransformCache == null)
                {
                    elementTransformCache = gameObject.transform;
                }
                return elementTransformCache;
            }
        }

        /// <summary>
        /// The full width is twice the background's half-extent.
        /// </summary>
        public float Width
        {
            get { return 2 * bgIcon.GetBounds().extents.x; }
        }

        public float Height
        {
            get { return 2 * bgIcon.GetBounds().extents.y; }
        }

        public float Border
        {
            get { return border; }
        }

        private void Awake()
        {
            if (uiItem == null)
            {
                uiItem = GetComponent<tk2dUIItem>();
            }
            if (uiItem != null)
            {
                uiItem.OnDown += itemDown;
                uiItem.OnClick += itemClick;
            }
        }

        private void OnDestroy()
        {
            if (uiItem != null)
            {
                uiItem.OnDown -= itemDown;
                uiItem.OnClick -= itemClick;
            }
        }

        /// <summary>
        /// Places the cell at row i, column j; it starts empty.
        /// </summary>
        public void Init(int i, int j)
        {
            posI = i;
            posJ = j;
            ClearType();
        }

        /// <summary>
        /// Empties the cell and gives its background its normal colour back.
        /// </summary>
        public void ClearType()
        {
            partType = CoreDataShop.PartType.None;
            rotatePosition = 0f;
            if (Icon != null)
            {
                Icon.gameObject.SetActive(false);
            }
            if (bgIcon != null)
            {
                bgIcon.color = Color.white;
            }
        }

        /// <summary>
        /// Shows the part, turned by rotatePosition degrees. Like PartDnd, the cabin shows the
        /// equipped cockpit and the other parts use their PartType value as sprite id.
        /// </summary>
        public void SetType(CoreDataShop.PartType partType, float rotatePosition, bool showImage)
        {
            this.partType = partType;
            this.rotatePosition = rotatePosition;
            if (Icon == null)
            {
                return;
            }
            Icon.transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotatePosition));
            if (partType == CoreDataShop.PartType.cabin)
            {
                Icon.SetSprite(CoreDataShop.ActiveEquipmentPack[CoreDataShop.EquipmentPackType.cockpit]);
            }
            else
            {
                Icon.SetSprite((int)partType);
            }
            Icon.gameObject.SetActive(showImage);
        }

        private void itemDown()
        {
            if (isDown != null)
            {
                isDown(this);
            }
        }

        private void itemClick()
        {
            if (isClick != null)
            {
                isClick(this);
            }
        }
    }
}
