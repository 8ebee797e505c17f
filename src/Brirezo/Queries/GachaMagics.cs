/*
 * gachaMagic is the first row's magic value, or int.MaxValue when the table has no rows.
 */
using Brirezo.Core;
using Brirezo.Models;
using System.Linq;

namespace Brirezo.Queries
{
	public class GachaMagics : Query<GachaMagic>
	{
		public GachaMagics () { }

		public int gachaMagic {
			get {
				GachaMagic model = rows.FirstOrDefault ();
				return (model != null) ? model.magic : int.MaxValue;
			}
		}
	}
}
