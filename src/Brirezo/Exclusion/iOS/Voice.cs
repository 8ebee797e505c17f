/*
 * Tells whether a voice clip may play. Under the EVERYONE age setting, a key equal to one of the
 * listed paths returns false; every other key, or any other setting, returns true.
 */
using System.Linq;
using Or.DI;
using Brirezo.Core;
using Brirezo.Services;

namespace Brirezo.Exclusion.iOS {
	public static class Voice {
		private static string[] m_exclusionVoice = new string[] {
			"CharactersVoice/fairy/v009",
			"CharactersVoice/fairy/v010"
		};
	
		public static bool CheckVoice(string voiceKey) {
			Brirezo.Core.Engine engine = Or.DI.Container.Get<Brirezo.Core.Engine>();
			if (engine.config.general.AGE_REQUIREMENTS == Brirezo.Types.AgeRequirements.EVERYONE) {
				if(m_exclusionVoice.Where(i => i == voiceKey).ToArray().Length > 0) {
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
