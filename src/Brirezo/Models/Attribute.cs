/*
 * Maps an attribute's id, name and opposing attribute id from a JSON dictionary; each key is
 * required and cast directly, so a missing or mistyped entry fails during construction.
 */
using Brirezo.Core;

using Or.Serialization;

namespace Brirezo.Models {
	public class Attribute : Model {
		public int                  attributeId     { get; private set; }
		public string               attributeName   { get; private set; }
		public int                  antiAttributeId { get; private set; }
		
		public Attribute(JsonDictionary raw) : base(raw) {
		}
		
		protected override void Initialize(JsonDictionary raw) {
			attributeId     = (int)raw["attribute_id"];
			attributeName   = (string)raw["attribute_name"];
			antiAttributeId = (int)raw["anti_attribute_id"];
		}
	}
}
