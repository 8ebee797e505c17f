/*
 * Inspector references for the shop screen: the two entry prefabs, the layout group that holds the
 * entries, the close and detail buttons, and the campaign banner image.
 */
using Brirezo.Components.UI;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class MagicShopView : Brirezo.Core.View
	{

		public GameObject ShopItem;
		public GameObject campaignShopItem;
		public Brirezo.Components.UI.ScrollRect scrollRect;
		public HorizontalLayoutGroup items;
		public Button closeButton;
		public Button detailButton;
		public UnityEngine.UI.Image CampaignBannerImage;
	}
}
