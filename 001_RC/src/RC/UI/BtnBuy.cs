/*
 * Shop purchase button that shows a price in coins and raises its click event only for a tap.
 * Pressing records the pointer position. Releasing sends the click only when the pointer has moved
 * less than mouseMoveOffset pixels on both axes, so a drag that starts on the button does not
 * count.
 */
using System;
using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Кнопка покупки в магазине.
    /// </summary>
    public class BtnBuy: BaseButton
    {
        [SerializeField] private ShadowTextMesh costTextMesh;
        
        private int costCache;

        private bool isClicked;
        private Vector3 startClickPosition;
        private const float mouseMoveOffset = 10f;


        /// <summary>
        /// The setter stores the price and rewrites the label as the formatted number followed by
        /// the coin suffix.
        /// </summary>
        public int cost
        {
            get
            {
                return costCache;
            }
            
            set
            {
                costCache = value;
                costTextMesh.setText(TextFormatter.FormatNumber(costCache) + TextPresets.COINS);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
        }
        
        protected override void onBtnDown(tk2dUIItem item)
        {
            base.onBtnDown(item);

            startClickPosition = Input.mousePosition;
            isClicked = true;
        }

        protected override void onBtnUp(tk2dUIItem item)
        {
            base.onBtnUp(item);
            
            // isClicked guards against a release with no matching press on this button. A move of,
            // for example, 12 pixels in x cancels the click; the flag is always reset afterwards.
            if (isClicked)
            {
                if (Math.Abs(Input.mousePosition.x - startClickPosition.x) < mouseMoveOffset)
                {
                    if (Math.Abs(Input.mousePosition.y - startClickPosition.y) < mouseMoveOffset)
                    {
                        sendOnButtonClickEvent(this);
                    }
                }
            }
            
            isClicked = false;
        }
    }
}
