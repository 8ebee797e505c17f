/*
 * Plain holder of the map and battle fast-forward flags for a dungeon, plus a PrizeBoxes instance
 * created with each object.
 */
using Brirezo;
using Brirezo.Core;
using Brirezo.Dungeon;
using Brirezo.Models;
using Brirezo.Services;
using Or;
using Or.DI;

namespace Brirezo.Dungeon {
	public class SharedData {
		public bool mapFastforward;
		public bool battleFastforward;
		public PrizeBoxes prizeBoxes = new PrizeBoxes();
	}
}
