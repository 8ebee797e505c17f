/*
 * Inspector references for the grill item picker popup: the list entry prefab and its parent, the
 * scroll area, the bake button with its disabled counterpart, the item and equipment detail
 * windows, and the supply and material tab buttons.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Views.Item;

namespace Brirezo.Views
{
	public class Event17072801ItemPopupView : Brirezo.Core.View
	{
		public GameObject ListItem;
		public Button closeButton;
		public Brirezo.Components.UI.ScrollRect itemsScrollRect;//リストのスクロール
		public GameObject items;//リスト要素の親
		public Brirezo.Views.Item.ItemSortButton itemSortButton;
		
		public Button bakeButton;
		public GameObject bakeButton_dis;
		public GameObject ItemWindowObj;
		public GameObject EquipmentWindowObj;
		public Button matterialButton;
		public Button SupplyButton;
	}
}
