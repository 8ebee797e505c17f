/*
 * Builds player skills from JSON, either one object at a time or a whole collection at once. Every
 * key is optional: a missing one leaves its field at the default, with category, id and cost at 0,
 * name and description empty and bossOnly false.
 */
using System.Collections.Generic;
using Or.Serialization;
using Brirezo.Core;

namespace Brirezo.Models {

    public class PlayerSkill : Model {
		public int category;

        public int playerSkillId;

        public string playerSkillName = string.Empty;

        public string description = string.Empty;

        public int cost;

        public bool bossOnly;

        public PlayerSkill(JsonDictionary raw)
            : base(raw)
        {
        }

        protected override void Initialize(JsonDictionary raw)
        {
            // Category and bossOnly are assigned on both branches, while the other fields are only
            // written when their key exists.
            if (raw.ContainsKey("category")) {          
				category = (int) raw["category"];
			}else{
				category = 0;
			}
            if (raw.ContainsKey("player_skill_id"))
            {
                playerSkillId = (int)raw["player_skill_id"];
            }
            if (raw.ContainsKey("player_skill_name"))
            {
                playerSkillName = (string)raw["player_skill_name"];
            }
            if (raw.ContainsKey("description"))
            {
                description = (string)raw["description"];
            }
            if (raw.ContainsKey("cost"))
            {
                cost = (int)raw["cost"];
            }
            if (raw.ContainsKey("boss_only"))
            {
                bossOnly = (bool)raw["boss_only"];
            }
            else
            {
                bossOnly = false;
            }
        }

        /// <summary>
        /// Builds through GetList and then copies to an array; an empty collection gives an empty
        /// array.
        /// </summary>
        public static PlayerSkill[] GetArray(JsonCollection raw)
        {
            return GetList(raw).ToArray();
        }

        public static List<PlayerSkill> GetList(JsonCollection raw)
        {
            var list = new List<PlayerSkill>();
			// Each element is cast to JsonDictionary, so the collection must hold only objects.
			foreach(JsonDictionary raw_child in raw){
				list.Add(new PlayerSkill(raw_child));
			}
            return list;
        }
    }
}
