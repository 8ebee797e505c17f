/*
 * Reads only the first row. url falls back to an empty string and enable to false when no rows
 * exist.
 */
using Brirezo.Core;
using Brirezo.Models;
using System.Linq;

namespace Brirezo.Queries
{
	public class HintSite : Query<Brirezo.Models.HintSite>
	{
		public HintSite () { }
		public string url {
			get {
				Brirezo.Models.HintSite model = rows.FirstOrDefault ();
				return (model != null) ? model.url : string.Empty;
			}
		}
		public bool enable {
			get {
				Brirezo.Models.HintSite model = rows.FirstOrDefault ();
				return (model != null) && model.enable;
			}
		}
	}
}
