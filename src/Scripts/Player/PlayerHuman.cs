/*
 * Human player that keeps its resource display in step with its resources: each override of add,
 * remove and set calls the base method and then redraws the display, and Start draws the starting
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace SplashRoyale
{
    class PlayerHuman : Player
    {
        [Header("UI")]
        public Transform HandParent;

       
        public Image NextCardImage;
        public Text NextCardCost;
        public Text ResourceText;
        public List<Image> ResourceImages;
     
        protected override void Start()
        {
            base.Start();
            UpdateResourcesUI();
        }

    
        protected void UpdateResourcesUI()
        {
        
            // Slots below the integer part are drawn full, the slot at the integer part shows the
            // fraction, and later slots are empty. With 3.4 and an integer part of 3, slots 0–2
            // are full, slot 3 shows 0.4 and the rest show 0. At the maximum the partial step is
            // skipped, so ResourceImages, which needs RESOURCE_MAX entries, is not overrun.
            int rInt = GetResourceInt();
            for (int i = 0; i < GameConstants.RESOURCE_MAX; i++)
            {
                if (i <= rInt)
                {
                    ResourceImages[i].fillAmount = 1;
                }
                else
                {
                    ResourceImages[i].fillAmount = 0;
                }
            }

            if (rInt < GameConstants.RESOURCE_MAX)
            {
                ResourceImages[rInt].fillAmount = Resources - rInt;
            }

            ResourceText.text = rInt.ToString();
        }

        #region Resources

        public override void AddResources(float value)
        {
            base.AddResources(value);
            UpdateResourcesUI();
        }

        public override bool RemoveResources(float value)
        {
            bool removed = base.RemoveResources(value);
            UpdateResourcesUI();
            return removed;
        }

        public override void SetResources(float value)
        {
            base.SetResources(value);
            UpdateResourcesUI();
        }
        #endregion
    }
}
