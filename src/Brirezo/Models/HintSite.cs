/*
 * Reads hint site settings in which neither key is required: the enabled entry becomes enable,
 * which is false when it is missing, and url falls back to an empty string.
 */
using Brirezo.Core;

using Or.Serialization;

namespace Brirezo.Models {
	public class HintSite : Model {
		public bool enable { get; private set; }
		public string url { get; private set; }

		public HintSite(JsonDictionary raw) : base(raw) {
		}
		
		protected override void Initialize(JsonDictionary raw) {
			if (raw.ContainsKey("enabled")) {
				enable = (bool)raw["enabled"];
			} else {
				enable = false;
			}
			
			if (raw.ContainsKey("url")) {
				url = (string)raw["url"];
			} else {
				url = string.Empty;
			}
		}
	}
}
