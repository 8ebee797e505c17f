/*
 * Static checks on a card's JSON, used by CollectionListPage to set the voice-stone and gift icons
 * of a cell.
 */
using System.Collections.Generic;
using Or.Serialization;
using UniLinq;

namespace Brirezo.Views
{
	public class CollectionUtility
	{
        /// <summary>
        /// A card has a voice stone when its voices list contains this exact string.
        /// </summary>
        public const string VOICE_STONE_VOICE = "v016";

        /// <summary>
        /// Situation ids that count as gifts.
        /// </summary>
        public static readonly List<int> GIFT_SITUATIONS = new List<int>() {
            15021401,
            15021402,
            15121101,
            16012901,
            16012902,
            16120902,
            17021001,
            17021002
        };

        public static bool HasVoiceStone(Or.Serialization.JsonDictionary card) {
            // A card without a voices key has no voice stone; otherwise each entry is compared as
            // a string.
            if (!card.ContainsKey("voices")) {
                return false;
            }
            Or.Serialization.JsonCollection voices = (Or.Serialization.JsonCollection) card["voices"];
            return voices.Any(row => (string) row == VOICE_STONE_VOICE);
        }

        public static bool HasGifts(Or.Serialization.JsonDictionary card) {
            // A card without a situations key has no gifts; otherwise each entry is cast to int
            // and looked up in GIFT_SITUATIONS.
            if (!card.ContainsKey("situations")) {
                return false;
            }
            Or.Serialization.JsonCollection situations = (Or.Serialization.JsonCollection) card["situations"];
            return situations.Any(row => GIFT_SITUATIONS.Contains((int) row));
        }

	}
}
