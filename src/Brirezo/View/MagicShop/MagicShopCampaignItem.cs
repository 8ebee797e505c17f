/*
 * Displays one bargain shop entry and reports clicks: SetItem fills the texts and stores the item,
 * and the button wired in Start raises OrderEvent with that stored dictionary.
 */
using System;
using Brirezo.Components.UI;
using Or.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.View.MagicShop
{
	public class MagicShopCampaignItem : MonoBehaviour
	{
		public Text goodsName;
		public Text period;
		public NumericText normalPrice;
		public Text originalPrice;
		public UnityEngine.UI.Image background;
		public Button orderButton;
		private JsonDictionary _item;
		public event Action<JsonDictionary> OrderEvent;

		// Use this for initialization
		void Start()
		{
			orderButton.onClick.AddListener(OnClickOrder);
		}

		void OnClickOrder()
		{
			if (OrderEvent != null)
			{
				OrderEvent(_item);
			}
		}

		public void SetItem(JsonDictionary item)
		{

			//noteから期間だけを取ってきてる
			period.text = item["note"].ToString().Split(new string[] { "!" }, StringSplitOptions.RemoveEmptyEntries)[0];
			goodsName.text = (string)item["name"];
			// normalPrice shows the server's original_price, and originalPrice shows price. The
			// period text above is the note up to its first '!', so a note of "A!B" gives "A".
			normalPrice.text = (string)item["original_price"];
			originalPrice.text = (string)item["price"];

			_item = item;
		}
	}
}
