using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Button with two pictures that a subclass switches between.
    /// </summary>
    public class TooltipBtn : BaseButton
    {
        [SerializeField]
        protected tk2dSprite btnFirstSprite;

        [SerializeField]
        protected tk2dSprite btnSecondSprite;
    }
}
