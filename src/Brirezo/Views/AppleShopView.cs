/*
 * References for the Apple shop screen: an item prefab, a scroll area with a horizontal item row,
 * four buttons and a campaign banner image.
 */
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Components.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
    public class AppleShopView : Brirezo.Core.View
    {
        /// <summary>
        /// Prefab object for shop entries, placed in the items row.
        /// </summary>
        public GameObject ShopItem;

        public Brirezo.Components.UI.ScrollRect scrollRect;

        public HorizontalLayoutGroup items;

        public Button fundButton;
        public Button specificButton;
        public Button closeButton;
        public Button detailButton;

        public UnityEngine.UI.Image CampaignBannerImage;
    }
}
