/*
 * Parses an item entry with rarity, item id, quantity, image id and name from a JSON dictionary;
 * each key is required and cast directly, with the item and image ids read as long and the rest as
 * int or string.
 */
using Brirezo.Core;

using Or.Serialization;

namespace Brirezo.Models {
	public class CardPriceItem : Model {
		public int              Rarity      { get; private set; }
		public long             ItemId      { get; private set; }
		public int              Quantity    { get; private set; }
		public long             ImageId     { get; private set; }
		public string           ItemName    { get; private set; }
		
		public CardPriceItem(JsonDictionary raw) : base(raw) {
		}
		
		protected override void Initialize(JsonDictionary raw) {
			Rarity      = (int)raw[ "rarity"   ];
			ItemId      = (long)raw[ "item_id"  ];
			Quantity    = (int)raw[ "quantity"  ];
			ImageId     = (long)raw[ "image_id" ];
			ItemName    = (string)raw[ "item_name"   ];
		}
	}
}
