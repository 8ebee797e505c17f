/*
 * Lays out one lucky-bag shop card from a server item. It picks the inspector-set sprites and size
 * whose itemShopId matches item_shop_id, and shows a gold icon when the price key is money. Detail
 * and buy clicks are forwarded as events carrying the current item. Initialize wires the buttons
 * and must run first; UpdateLuckybag later swaps in a fresh item and only re-checks sold-out
 * state. A sold-out card is greyed with both buttons disabled, and a flag stops that from being
 * applied twice.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using System;
using Or.DI;
using Brirezo.Services;
using Brirezo.Models;
using Brirezo.Components.UI;

namespace Brirezo.Views.Event17010101 {
	public class LuckybagItem : MonoBehaviour {

		/// <summary>
		/// Visual settings per shop id, set in the inspector. Each item_shop_id shown needs an
		/// entry, because a missing one leaves itemResource null when Initialize reads it.
		/// </summary>
		[SerializeField]
		LuckybagItemGroup[] m_itemGroup;

		/// <summary>
		/// Set once sold-out styling is applied and never cleared, so the card stays sold out even
		/// if a later update reports it available.
		/// </summary>
		private bool m_soldOuted = false;

		public UnityEngine.UI.Image		itemIcon;
		public UnityEngine.UI.Image        luckybagBg;
		public UnityEngine.UI.Image        luckybagName;
		public GameObject	onlyOne;
		public GameObject	soldOut;
		public GameObject	StoneIcon;
		public GameObject	GoldIcon;
		public Text			needCount;
		public Button		detailButton;
		public Button		buyButton;

		public JsonDictionary _item { get; private set; }

		private System.Action<JsonDictionary> m_orderEvent;
		public event System.Action<JsonDictionary> OrderEvent
		{
			add { m_orderEvent += value; } remove { m_orderEvent -= value; }
		}

		private System.Action<JsonDictionary> m_detailEvent;
		public event System.Action<JsonDictionary> DetailEvent
		{
			add { m_detailEvent += value; } remove { m_detailEvent -= value; }
		}

		public Coroutine Initialize(JsonDictionary item)
		{
			_item = item;

			LuckybagItemGroup itemResource = m_itemGroup.Where (i => i.itemShopId == (int)item ["item_shop_id"]).FirstOrDefault ();
			itemIcon.sprite = itemResource.itemIconSprite;

			luckybagBg.sprite = itemResource.background;
			luckybagBg.SetNativeSize ();

			luckybagName.sprite = itemResource.itemNameSprite;
			luckybagName.SetNativeSize ();

			var layout = GetComponent<LayoutElement> ();
			layout.minWidth = itemResource.width;
			layout.minHeight = itemResource.height;

			// Only the first key of the price dictionary is used; any key other than money leaves
			// the icons as the prefab set them.
			var priceType  = _item ["price"].dictionary.Keys.First();
			if (priceType.ToString () == "money") {
				StoneIcon.SetActive (false);
				GoldIcon.SetActive (true);
			}
			needCount.text = _item ["price"].dictionary [priceType].ToString();

			// Each Initialize call adds one more click subscription to each button, so one call
			// per card gives one event per click.
			detailButton.OnClickAsObservable ().Subscribe (_ => {
				OnClickDetailButton ();
			});

			buyButton.OnClickAsObservable ().Subscribe (_ => {
				OnClickOrder ();
			});

			CheckSoldOut ();
			CheckOnlyOne ();

			return null;
		}

        public Coroutine UpdateLuckybag(JsonDictionary item)
        {
			_item = item;

            CheckSoldOut();

            return null;
        }

		void CheckOnlyOne() {
			// available_count is read as a string; only the exact text "1" shows the only-one
			// badge, and nothing hides it again.
			if ((string)_item ["available_count"] == "1") {
				onlyOne.SetActive (true);
			}
		}

		void CheckSoldOut()
		{
			// Example: if available is false on the first check, every child UIColorMatrix is
			// greyed at 0.7, both buttons are disabled and the sold-out mark shows; later calls
			// return early.
			if ((bool)_item ["available"]) { return; }
			if (m_soldOuted) { return; }

			foreach (var colorMatrix in gameObject.GetComponentsInChildren<UIColorMatrix>())
			{
				colorMatrix.colorMatrix = Brirezo.Components.UI.ColorMatrix.Grayscale(0.7f);
			}
			m_soldOuted = true;

			detailButton.interactable = false;
			buyButton.interactable = false;

			soldOut.SetActive ( true );

		}

		void OnClickOrder()
		{
			if (m_orderEvent != null) {
				m_orderEvent (_item);
			}
		}

		void OnClickDetailButton()
		{
			if (m_detailEvent != null) {
				m_detailEvent (_item);
			}
		}

        /// <summary>
        /// Inspector-serialised entry matching an item_shop_id to its sprites and to the card's
        /// minimum layout width and height.
        /// </summary>
        [Serializable]
        public class LuckybagItemGroup
        {
			public int itemShopId;
			public Sprite itemIconSprite;
			public Sprite itemNameSprite;
			public Sprite background;
			public int height;
			public int width;
        }
    }
}
