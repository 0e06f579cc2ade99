using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Base of the menu planes laid out in a row by the plane generators and shops. A plane takes
    /// TotalWidth = Width + 2 * Border along the row.
    /// </summary>
    public abstract class BasePlane : MonoBehaviour
    {
        [SerializeField]
        protected tk2dSprite backgroundSprite;

        /// <summary>
        /// Width of the background sprite.
        /// </summary>
        public virtual float Width
        {
            get { return backgroundSprite != null ? backgroundSprite.GetBounds().size.x : 0f; }
        }

        public virtual float Height
        {
            get { return backgroundSprite != null ? backgroundSprite.GetBounds().size.y : 0f; }
        }

        /// <summary>
        /// Space kept on each side of the plane.
        /// </summary>
        public virtual float Border
        {
            get { return 0f; }
        }

        public float TotalWidth
        {
            get { return Width + 2 * Border; }
        }

        public float TotalHeight
        {
            get { return Height + 2 * Border; }
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// The plane comes into view.
        /// </summary>
        public virtual void OnEnter()
        {
        }

        /// <summary>
        /// The plane goes out of view.
        /// </summary>
        public virtual void OnExit()
        {
        }
    }
}
