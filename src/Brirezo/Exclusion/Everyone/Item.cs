/*
 * Filters items for the EVERYONE age setting. Each check returns false when that setting is active
 * and the value is in its exclusion list, and true in every other case. It reads the Engine from
 * the DI container on each call.
 */
using System.Linq;
using Or.DI;
using Brirezo.Core;
using Brirezo.Services;

namespace Brirezo.Exclusion.Everyone {
	public static class Item {
		private static int[] m_effectType = new int[] {
			4
		};

		private static int[] m_itemShopId = new int[] {
			10102001
		};
	
		public static bool CheckEveryoneEffect(int effectType) {
			Brirezo.Core.Engine engine = Or.DI.Container.Get<Brirezo.Core.Engine>();
			if (engine.config.general.AGE_REQUIREMENTS == Brirezo.Types.AgeRequirements.EVERYONE) {
				// Exact match against the listed effect types; any match means the effect is
				// excluded.
				if(m_effectType.Where(i => i == effectType).ToArray().Length > 0) {
					return false;
				} else {
					return true;
				}
			} else {
				return true;
			}
		}

		public static bool CheckEveryoneId(int itemShopId) {
			Brirezo.Core.Engine engine = Or.DI.Container.Get<Brirezo.Core.Engine>();
			if (engine.config.general.AGE_REQUIREMENTS == Brirezo.Types.AgeRequirements.EVERYONE) {
				if(m_itemShopId.Where(i => i == itemShopId).ToArray().Length > 0) {
					return false;
				} else {
					return true;
				}
			} else {
				return true;
			}
		}

	}
}
