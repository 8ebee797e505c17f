/*
 * Holds battle data shared across the battle screen, keeping the raw JSON beside the parsed
 * fields. The units collection is required. Commands is optional, and when it is present each
 * command dictionary is stamped with its position in the list. The four flags default to false
 * when their keys are missing.
 */
using System.Collections.Generic;

using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Helpers;

using Or.Serialization;
using Or.DI;

using UnityEngine;

using UniLinq;

namespace Brirezo.Models {
	public class BattleSharedData : Model {

		public JsonDictionary       raw         { get; private set; }

		// commandsJson     : コマンド情報
		// unitsJson        : ユニット情報
		// hasPresident     : 編成（陣形のこと）を選択可能か
		// isSkip           : スキップ可能か
		// isChallenger     : 挑戦者（世界樹挑戦及び蜃気楼迷宮）かどうか
		public JsonCollection       commandsJson { get; private set; }
		public JsonCollection       unitsJson    { get; protected set; }
		public bool                 hasPresident { get; private set; }
		public bool                 isSkip       { get; private set; }
		public bool                 isChallenger { get; private set; }
		public bool                 hasRule      { get; private set; }

		public BattleSharedData(JsonDictionary raw) : base(raw) {
		}
		
		protected override void Initialize(JsonDictionary raw) {

			this.raw = raw;

            commandsJson = raw.ContainsKey("commands") ? (JsonCollection)raw["commands"] : null;
            if (commandsJson != null) {
				// Any existing command_index is removed before it is added again, so the stored
				// value equals the entry's position; the third command, for example, gets 2. This
				// changes the dictionaries inside raw, which the raw property also exposes.
				for ( int i = 0; i < commandsJson.Count; i++ ) {
					if (commandsJson[i].dictionary.ContainsKey("command_index")) {
						commandsJson[i].dictionary.Remove("command_index");
					}
					commandsJson[i].dictionary.AddObject( "command_index", i );
				}
			}

			unitsJson    = (JsonCollection)raw["units"];
			hasPresident = raw.ContainsKey("has_president") ? (bool)raw["has_president"] : false;
			isSkip       = raw.ContainsKey("skip") ? (bool)raw["skip"] : false;
			isChallenger = raw.ContainsKey("is_challenger") ? (bool)raw["is_challenger"] : false;
			hasRule      = raw.ContainsKey("has_rule") ? (bool)raw["has_rule"] : false;
		}
	}
}
