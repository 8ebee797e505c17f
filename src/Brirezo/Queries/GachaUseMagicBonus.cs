/*
 * Get returns the first row, or null when empty; the model type is fully qualified because this
 * class has the same name.
 */
using Brirezo.Core;
using Brirezo.Models;
using System.Linq;

namespace Brirezo.Queries
{
	public class GachaUseMagicBonus : Query<Brirezo.Models.GachaUseMagicBonus>
	{
		public GachaUseMagicBonus ()
		{ }

		public Brirezo.Models.GachaUseMagicBonus Get ()
		{
			return rows.FirstOrDefault();
		}
	}
}
