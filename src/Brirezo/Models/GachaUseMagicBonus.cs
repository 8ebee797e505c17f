/*
 * Parses one bonus item's id, quantity, image id and name from a JSON dictionary; all four keys
 * are required, with the ids read as long and the quantity as int.
 */
using Brirezo.Core;

using Or.Serialization;

namespace Brirezo.Models {
	public class GachaUseMagicBonus : Model {
		public long             ItemId      { get; private set; }
		public int              Quantity    { get; private set; }
		public long             ImageId     { get; private set; }
		public string           ItemName    { get; private set; }
		
		public GachaUseMagicBonus(JsonDictionary raw) : base(raw) {
		}
		
		protected override void Initialize(JsonDictionary raw) {
			ItemId      = (long)raw[ "item_id"  ];
			Quantity    = (int)raw[ "quantity"  ];
			ImageId     = (long)raw[ "image_id" ];
			ItemName    = (string)raw[ "item_name"   ];
		}
	}
}
