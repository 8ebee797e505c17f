/*
 * Get returns the first row whose Rarity equals the argument, or null when none matches.
 */
using Brirezo.Core;
using Brirezo.Models;
using System.Linq;

namespace Brirezo.Queries
{
	public class CardPriceItems : Query<CardPriceItem>
	{
		public CardPriceItems () { }

		public CardPriceItem Get (int Rarity)
		{
			return rows.Where (i => i.Rarity == Rarity).FirstOrDefault ();
		}
	}
}
