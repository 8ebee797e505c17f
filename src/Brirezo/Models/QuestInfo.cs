/*
 * Reads one quest's settings from JSON: its kind and name, chapter and stage, the deck to use, the
 * win and lose conditions, flags, and the resources it needs and awards. Every key is optional.
 * Missing ones leave fields at their defaults, and the three flags fall back to false.
 */
using System.Collections.Generic;
using UnityEngine;
using Or.Serialization;
using Brirezo.Core;

namespace Brirezo.Models {
    public class QuestInfo : Model {

        public string questKind;

        public string questName;

        public int chapterId;

        public int stageId;

        public int deckIndex;

        public bool restart;

        public bool skip;

        public string win_condition;

        public string lose_condition;

        public bool isCutResource;

        /// <summary>
        /// Only resources with a positive amount are kept, so any key present here maps to more
        /// than 0.
        /// </summary>
        public Dictionary<string, int> needResource = new Dictionary<string, int>();

        public Dictionary<string, int> prizeResource = new Dictionary<string, int>();

        public QuestInfo(JsonDictionary raw)
            : base(raw)
        {
        }

        protected override void Initialize(JsonDictionary raw)
        {
            if (raw.ContainsKey("quest_kind"))
            {
                questKind = (string) raw["quest_kind"];
            }
            if (raw.ContainsKey("quest_name"))
            {
                questName = (string)raw["quest_name"];
            }
            if (raw.ContainsKey("chapter_id"))
            {
                chapterId = (int)raw["chapter_id"];
            }
            if (raw.ContainsKey("stage_id"))
            {
                stageId = (int)raw["stage_id"];
            }
            if (raw.ContainsKey("deck_index"))
            {
                deckIndex = (int)raw["deck_index"];
            }
            // A null value is skipped as well as a missing key; {"food": 100, "wood": 0} yields
            // needResource {food: 100}.
            if (raw.ContainsKey("assumed_resource") && raw["assumed_resource"] != null)
            {
                foreach(var p in raw["assumed_resource"].dictionary)
                {
                    if((int)p.Value > 0)
                        needResource.Add(p.Key, (int)p.Value);
                }
            }
            if (raw.ContainsKey("prize_resource") && raw["prize_resource"] != null)
            {
                foreach (var p in raw["prize_resource"].dictionary)
                {
                    if ((int)p.Value > 0)
                        prizeResource.Add(p.Key, (int)p.Value);
                }
            }
            // Once "rule" is present, both nested conditions must be present too.
            if (raw.ContainsKey("rule"))
            {
                win_condition = (string)raw["rule"]["win_condition"];
                lose_condition = (string)raw["rule"]["lose_condition"];
            }
            // These three flags are assigned whether or not their key exists.
            restart = raw.ContainsKey("restart") ? (bool)raw["restart"] : false;
            skip = raw.ContainsKey("skip") ?  (bool)raw["skip"] : false;
            isCutResource = raw.ContainsKey("is_cut_resource") ? (bool)raw["is_cut_resource"] : false;
        }
    }
}
