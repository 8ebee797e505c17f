/*
 * Mutable settings with defaults: map and battle fast-forward off, route visualization on, and a
 * new PrizeBoxes instance.
 */
using Brirezo.Models;

namespace Brirezo.Battlefield
{
	public class SharedData
	{
		public bool mapFastforward = false;
		public bool battleFastforward = false;

		public PrizeBoxes prizeBoxes = new PrizeBoxes();

		public bool visualizeRoute = true;
	}
}
