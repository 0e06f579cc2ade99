/*
 * Rover part component that bundles the part's serialized info, properties and connector, its
 * footprint of grid cells and a saved pose. SaveTransform copies position, rotation and scale into
 * partTransformData, and UpdateTransform writes them back, so a pose can be restored later.
 * OnPartDestroy starts as an empty delegate and can be invoked without a null check.
 */
namespace RC.CarElement
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;

    public class Part : MonoBehaviour
    {
        public enum DestroyReason
        {
            Collision,
            Lava,
        }

        [SerializeField]
        private PartInfo info;
        [SerializeField]
        private PartProperties properties;
        [SerializeField]
        private Connector connector;
        /// <summary>
        /// Integer cell offsets the part covers. GetCellByRotation gives the offset for a rotated
        /// part.
        /// </summary>
        [SerializeField]
        public List<PartMatrixCell> PartMatrix = new List<PartMatrixCell>();

        private int partIndex;
        private int id;
        /// <summary>
        /// The saved pose starts at the origin with no rotation and unit scale. Calling
        /// UpdateTransform before any SaveTransform moves the part there.
        /// </summary>
        private PartCheckPointData partTransformData = new PartCheckPointData(Vector3.zero, Quaternion.identity, Vector3.one);
        private Vector2 moodResistance = Vector2.one;

        public PartInfo Info
        {
            get { return info; }
        }

        public PartProperties Properties
        {
            get { return properties; }
            set { properties = value; }
        }

        public Connector Connector
        {
            get { return connector; }
            set { connector = value; }
        }

        public float PartSize
        {
            // Fixed at 2.56 for every part, whatever its scale.
            get { return 2.56f; }
        }

        public int PartIndex { get { return partIndex; } set { partIndex = value; } }

        public int Id { get { return id; } set { id = value; } }

        public Vector2 MoodResistance { get { return moodResistance; } set { moodResistance = value; } }

        public System.Action<DestroyReason> OnPartDestroy = (destroyReason) => { };

        public void SaveTransform()
        {
            partTransformData.pos = transform.position;
            partTransformData.rot = transform.rotation;
            partTransformData.scale = transform.localScale;
        }

        public void UpdateTransform()
        {
            transform.position = partTransformData.pos;
            transform.rotation = partTransformData.rot;
            transform.localScale = partTransformData.scale;
        }

        [System.Serializable]
        public class PartMatrixCell
        {
            public int Xoffset;
            public int Yoffset;

            [HideInInspector]
            public DataItem.PartSlot partSlot;

            public PartMatrixCell(int Xoffs, int Yoffs)
            {
                Xoffset = Xoffs;
                Yoffset = Yoffs;
            }

            /// <summary>
            /// Returns a rotated copy and leaves both cells untouched. The angle is truncated to
            /// whole quarter turns, and each turn maps (x, y) to (-y, x). At 180 degrees, (1, 0)
            /// becomes (0, 1) and then (-1, 0). An angle of 45 gives zero turns, and negative
            /// angles also give none because the loop never runs.
            /// </summary>
            public PartMatrixCell GetCellByRotation(float rotation, PartMatrixCell targetCell)
            {
                var tempCell = new PartMatrixCell(targetCell.Xoffset, targetCell.Yoffset);

                int rotations = (int)(rotation / 90f);

                for (int i = 0; i < rotations; i++)
                {
                    rotateCell(tempCell);
                }

                return tempCell;
            }

            private PartMatrixCell rotateCell(PartMatrixCell cell)
            {
                int tempX = cell.Xoffset;

                int tempY = cell.Yoffset;

                cell.Xoffset = -tempY;
                cell.Yoffset = tempX;

                return cell;
            }
        }

        public class PartCheckPointData
        {
            public Vector3 pos;
            public Quaternion rot;
            public Vector3 scale;

            public Connector connector;

            public PartCheckPointData(Vector3 Pos, Quaternion Rot, Vector3 Scale)
            {
                pos = Pos;
                rot = Rot;
                scale = Scale;
            }
        }
    }
}
