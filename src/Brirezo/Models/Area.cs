/*
 * Maps an area's id and name from the area_id and area_name entries of a JSON dictionary; both
 * keys must be present.
 */
using Brirezo.Core;

using Or.Serialization;

namespace Brirezo.Models {
	public class Area : Model {
		public int                  areaId          { get; private set; }
		public string               areaName        { get; private set; }
		
		public Area(JsonDictionary raw) : base(raw) {
		}
		
		protected override void Initialize(JsonDictionary raw) {
			areaId     = (int)raw["area_id"];
			areaName   = (string)raw["area_name"];
		}
	}
}
