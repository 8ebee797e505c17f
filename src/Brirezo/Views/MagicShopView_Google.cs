/*
 * Google Play shop screen references: the same fields as MagicShopView plus specificButton, which
 * MagicShopAction_Google wires to open its fixed web page.
 */
using Brirezo.Components.UI;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class MagicShopView_Google : Brirezo.Core.View
	{

		public GameObject ShopItem;
		public GameObject campaignShopItem;
		public Brirezo.Components.UI.ScrollRect scrollRect;
		public HorizontalLayoutGroup items;
		public Button specificButton;
		public Button closeButton;
		public Button detailButton;
		public UnityEngine.UI.Image CampaignBannerImage;
	}
}
