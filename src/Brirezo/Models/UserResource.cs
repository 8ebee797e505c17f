/*
 * Keeps the user's current resource amounts and their caps. Initialize and Update read the same
 * twelve keys with the same casts, so a dictionary either fills a new object through the
 * constructor or refreshes an existing one in place through Update. Every key is required in both.
 */
using Or.Serialization;
using Or.DI;

using Brirezo.Core;

namespace Brirezo.Models {
	public class UserResource : Model {
		public UserResource (JsonDictionary raw) : base (raw) { }

        /// <summary>
        /// Magic is read as int, while every other amount and cap is long.
        /// </summary>
        public int magic { get; private set; }

        public long money { get; private set; }

        public long food { get; private set; }

        public long wood { get; private set; }

        public long stone { get; private set; }

        public long iron { get; private set; }

        public long battleCoin { get; private set; }

        public long maxFood { get; private set; }

        public long maxWood { get; private set; }

        public long maxStone { get; private set; }

        public long maxIron { get; private set; }

        public long maxBattleCoin { get; private set; }

        protected override void Initialize(JsonDictionary raw) {
            magic = (int)raw["magic"];
			money = (long)raw["money"];
			food = (long)raw["food"];
			wood = (long)raw["wood"];
			stone = (long)raw["stone"];
			iron = (long)raw["iron"];
			battleCoin = (long)raw["battle_coin"];
			maxFood = (long)raw["max_food"];
			maxWood = (long)raw["max_wood"];
			maxStone = (long)raw["max_stone"];
			maxIron = (long)raw["max_iron"];
			maxBattleCoin = (long)raw["max_battle_coin"];
		}


		/// <summary>
		/// Overwrites all twelve values in the same order as Initialize, so holders can keep one
		/// instance while the amounts change.
		/// </summary>
		public void Update (JsonDictionary raw) {
            magic = (int)raw["magic"];
			money = (long)raw["money"];
			food = (long)raw["food"];
			wood = (long)raw["wood"];
			stone = (long)raw["stone"];
			iron = (long)raw["iron"];
			battleCoin = (long)raw["battle_coin"];
			maxFood = (long)raw["max_food"];
			maxWood = (long)raw["max_wood"];
			maxStone = (long)raw["max_stone"];
			maxIron = (long)raw["max_iron"];
			maxBattleCoin = (long)raw["max_battle_coin"];

		}

	}
}
