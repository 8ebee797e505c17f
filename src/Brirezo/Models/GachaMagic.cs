/*
 * Reads the required integer magic value from a JSON dictionary into a read-only property.
 */
using Brirezo.Core;

using Or.Serialization;

namespace Brirezo.Models {
	public class GachaMagic : Model {
		public int                  magic               { get; private set; }
		
		public GachaMagic(JsonDictionary raw) : base(raw) {
		}
		
		protected override void Initialize(JsonDictionary raw) {
			magic = (int)raw["magic"];
		}
	}
}
