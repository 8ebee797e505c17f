/*
 * Counts prize boxes by rarity, where the rarity strings "1" to "4" map to bronze, silver, gold
 * and platinum. Counts come from JSON or start at zero. Add and SetCount each change one count and
 * then raise NotifyEvent with this object.
 */
using Or.Serialization;
using Brirezo.Core;

namespace Brirezo.Models {
    public class PrizeBoxes : Model {

        public int bronze;

        public int silver;

        public int gold;

        public int platinum;

        public event System.Action<PrizeBoxes> NotifyEvent;

        /// <summary>
        /// Leaves all four counts at 0.
        /// </summary>
        public PrizeBoxes() : base() { }

        public PrizeBoxes(JsonDictionary raw) : base(raw) { }

        protected override void Initialize(JsonDictionary raw) {
            // A null dictionary keeps the counts as they are, and a missing rarity key reads as 0.
            if (raw == null) return;
            bronze = (raw.ContainsKey("1")) ? (int)raw["1"] : 0;
            silver = (raw.ContainsKey("2")) ? (int)raw["2"] : 0;
            gold = (raw.ContainsKey("3")) ? (int)raw["3"] : 0;
            platinum = (raw.ContainsKey("4")) ? (int)raw["4"] : 0;
        }

        /// <summary>
        /// An unknown rarity matches no case, so no count changes, but listeners are still
        /// notified; e.g. Add("3") turns gold 2 into 3.
        /// </summary>
        public void Add(string rarity) {
            switch (rarity) {
                case "1":
                    this.bronze += 1;
                    break;
                case "2":
                    this.silver += 1;
                    break;
                case "3":
                    this.gold += 1;
                    break;
                case "4":
                    this.platinum += 1;
                    break;
            }
            // NotifyEvent has no default handler, so it is only raised when at least one listener
            // is subscribed.
            if (NotifyEvent != null) NotifyEvent(this);
        }
        /// <summary>
        /// Overwrites one count rather than adding to it; as with Add, an unknown rarity still
        /// raises the event.
        /// </summary>
        public void SetCount(string rarity, int _count)
        {
            switch (rarity)
            {
                case "1":
                    this.bronze = _count;
                    break;
                case "2":
                    this.silver = _count;
                    break;
                case "3":
                    this.gold = _count;
                    break;
                case "4":
                    this.platinum = _count;
                    break;
            }
            if (NotifyEvent != null) NotifyEvent(this);
        }
    }
}
