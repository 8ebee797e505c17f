/*
 * Keeps a dungeon's cells as the raw JSON collection taken from the required cells key, without
 * parsing individual cells; Initialize reads nothing else from the dictionary.
 */
using System.Collections.Generic;

using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Queries;

using Or.Serialization;

namespace Brirezo.Models {
	public class Dungeon : Model {
		
		public string          background       { get; private set; }
		public string          battleBackground { get; private set; }

		// バフデバフリスト
		public List<string>    buffs        { get; private set; }
		public List<string>    debuffs      { get; private set; }

		// 敵ユニット
		// KeyはマスのenemyIndexとぴったりあるように注意
		public Dictionary< int, Unit > enemys {
			get; private set;
		}

		public JsonCollection  cells        { get; private set; }

		public Dungeon(JsonDictionary raw) : base(raw) {
		}

		protected override void Initialize(JsonDictionary raw) {
			cells = (JsonCollection)raw["cells"];
		}
	}
}
