/*
 * Models one card, filling its many fields from a JSON dictionary through ModelHelper.ParamFactory
 * with a fallback for each field, and deriving equipment slots, image ids and skill data from the
 * equipments list. Update can be called again on an existing card to refresh it, which also clears
 * the cached policy names. Computed properties report growth state and whether the card may be
 * released. Policy names are looked up lazily in the MasterService master data obtained from the
 * Container.
 */
using Brirezo.Core;
using Brirezo.Queries;
using Brirezo.Services;
using Brirezo.Helpers;

using Or.DI;
using Or.Serialization;

using UnityEngine;

using UniLinq;

namespace Brirezo.Models {
	public class Card : Model {
		
		public long         cardSeqId;            // カードの固有のid
		public long         cardId;               // カード固有のゲームで使用されるid
		public long         level;                // カード現在のレベル
		public long         jobRank;              // カードの現在のクラスランク
		public long         costumeJobRank;       // コスチュームカードの現在のクラスランク
		public long         str;                  // ちから
		public long         inte;                 // 知恵
		public long         vit;                  // 生命力
		public long         dex;                  // 器用さ
		public long         agi;                  // 素早さ
		public long         pie;                  // 敬虔さ
		public long         luk;                  // 運
		public long         exp;                  // 現在の経験値
		public bool         locked;               // カードがロックされているかどうか
		public bool         isNew;                // 新規カードかどうか
		public long         extensionCount;       // 拡張ポイント
		public string       cardName;             // カード名
		public long         rarity;               // レアリティ
		public long         cost;                 // コスト
		public long         jobId;                // ジョブID
		public long         policyType;           // 基本方針
		public long         vsBossPolicyType;     // ボス戦用基本方針
		public long         baseJobRank;          // ベースとなる就職回数
		public long         maxJobRank;           // 有効な最大就職回数
		public string       description;          // カードプロフィールの説明文
		public long         maxLevel;             // 現在以上にカードが成長する上でのレベルの上限
		public long         deckIndex;            // 編成における配置番号
		public bool         leader;               // カードが冒険者編成でリーダーに配置されているかどうか
		public long         baseExp;              // 現在の成長度の基準値
		public long         nextExp;              // 現在の経験値が次のレベルに至るまで要求される値
		public bool         canPromote;           // 就職が可能かどうか
		public string       assignedBuildingId;   // 所属している支部拠点ID
		public string       hash;                 // カード詳細を使用する際に必要なパラメータ
		public string       imgDir;               // カードの画像URI
		public bool         commonImaged;         // カードの画像が共通の画像かどうか
		public bool         costumeCommonImaged;  // コスチュームカードの画像が共通の画像かどうか
		public bool         hasVoice;             // カードのキャラクターボイスが存在するかどうか
		public long         maxExtensionCount;    // カードの拡張可能な回数
		public bool         assigned;             // カードが所属拠点に支給されているかどうか
		public long         attack;               // 物理攻撃値
		public long         defence;              // 物理防御値
		public long         mattack;              // 魔法攻撃値
		public long         mdefence;             // 魔法防御値
		public long         evasion;              // 回避率
		public long         critical;             // 攻撃時にクリティカルを発動する確率
		public long         maxHp;                // 現在の最大hp
		public long         weaponId;             // 装備する武具のグラフィックのID
		public long         costumeId;            // 装備する衣装カードのグラフィックのID
		public JsonObject   extensions;           // カードの拡張情報
		public long         slot;                 // スロット
		public bool         mainCard;             // 主人公であるかどうか

		public long         transmigrationCount;     // 転生回数
		public long         maxTransmigrationCount;  // 最大転生回数
		public string       honorName;               // 称号名
		public string       honorCode;               // 称号効果コード
		public string       honorColor;              // 称号表示カラー
        public string      event_building_id;               // カードの配属拠点, for sorting whether assigned or not
        public bool        isEventAssign;                   // for sorting EventAssign or not

		public Or.Serialization.JsonCollection m_disable_parts;	//いずれかの部位が装備禁止であるか情報

		public long         cardNo;
		public long         cardPrice;
		public string       synthesisMessage;
		public bool         material;
		
		public Card(JsonDictionary raw) : base(raw) {
		}
		
		/// <summary>
		/// Set from card_ability on every Update, and null when that key is missing or null.
		/// </summary>
		public JsonDictionary cardAbility { get; private set; }

		/// <summary>
		/// Setting the list derives weapon, armor, accessory and costume from part numbers 0 to 3,
		/// taking the first matching entry for each; a part with no entry becomes null.
		/// </summary>
		public JsonCollection equipments {
			get {
				return m_equipments;
			}
			set {
				m_equipments = value;
				weapon = (JsonDictionary)m_equipments.Where(i => (int)i.dictionary["part"] == 0).FirstOrDefault();
				armor = (JsonDictionary)m_equipments.Where(i => (int)i.dictionary["part"] == 1).FirstOrDefault();
				accessory = (JsonDictionary)m_equipments.Where(i => (int)i.dictionary["part"] == 2).FirstOrDefault();
				costume = (JsonDictionary)m_equipments.Where(i => (int)i.dictionary["part"] == 3).FirstOrDefault();
			}
		}
		/// <summary>
		/// Assigning this field directly skips the slot derivation that the equipments setter
		/// performs.
		/// </summary>
		public  JsonCollection m_equipments;
		public JsonDictionary weapon { get; private set; }
		public JsonDictionary armor { get; private set; }
		public JsonDictionary accessory { get; private set; }
		public JsonDictionary costume { get; private set; }
		/// <summary>
		/// Construction and later refreshes share one code path.
		/// </summary>
		protected override void Initialize(JsonDictionary raw) {
			Update( raw );
		}

        public void Update( JsonDictionary raw ) {
			// Each Get is given the key and a fallback whose type matches the field, such as 0L
			// for long fields, false for flags and string.Empty for strings.
			var converter = new ModelHelper.ParamFactory( raw );
			cardSeqId            = converter.Get( "card_seq_id"            , 0L                   );
			cardId               = converter.Get( "card_id"                , 0L                   );
			level                = converter.Get( "level"                  , 0L                   );
			jobRank              = converter.Get( "job_rank"               , 0L                   );
			costumeJobRank       = converter.Get( "costume_job_rank"       , 0L                   );
			str                  = converter.Get( "str"                    , 0L                   );
			inte                 = converter.Get( "inte"                   , 0L                   );
			vit                  = converter.Get( "vit"                    , 0L                   );
			dex                  = converter.Get( "dex"                    , 0L                   );
			agi                  = converter.Get( "agi"                    , 0L                   );
			pie                  = converter.Get( "pie"                    , 0L                   );
			luk                  = converter.Get( "luk"                    , 0L                   );
			exp                  = converter.Get( "exp"                    , 0L                   );
			// locked arrives as a number, and only exactly 1 counts as locked; 0 or 2, for
			// example, give false.
			locked               = converter.Get( "locked"                 , 0L   ) == 1L;
			isNew                = converter.Get( "new"                    , false                );
			extensionCount       = converter.Get( "extension_count"        , 0L                   );
			cardName             = converter.Get( "card_name"              , string.Empty         );
			rarity               = converter.Get( "rarity"                 , 0L                   );
			cost                 = converter.Get( "cost"                   , 0L                   );
			jobId                = converter.Get( "job_id"                 , 0L                   );
			policyType           = converter.Get( "policy_type"            , 0L                   );
			vsBossPolicyType     = converter.Get( "vs_boss_policy_type"    , 0L                   );
			// Clearing the cached names makes policyName and BossPolicyName look them up again for
			// the new policy types.
			m_policyName         = null;
			m_BossPolicyName     = null;
			baseJobRank          = converter.Get( "base_job_rank"          , 0L                   );
			maxJobRank           = converter.Get( "max_job_rank"           , 0L                   );
			description          = converter.Get( "description"           , string.Empty         );
			maxLevel             = converter.Get( "max_level"              , 0L                   );
			// With the -1 fallback, a card without deck_index counts as outside any deck for
			// canLayoff.
			deckIndex            = converter.Get( "deck_index"             , -1L                  );
			leader               = converter.Get( "leader"                 , false                );
			baseExp              = converter.Get( "base_exp"               , 0L                   );
			nextExp              = converter.Get( "next_exp"               , 0L                   );
			canPromote           = converter.Get( "can_promote"            , false                );
			assignedBuildingId   = converter.Get( "assigned_building_id"   , string.Empty         );
			hash                 = converter.Get( "hash"                   , string.Empty         );
			imgDir               = converter.Get( "img_dir"                , string.Empty         );
			hasVoice             = converter.Get( "has_voice"              , false                );
			maxExtensionCount    = converter.Get( "max_extension_count"    , 0L                   );                     
			assigned             = converter.Get( "assigned"               , false                );
			attack               = converter.Get( "attack"                 , 0L                   );
			mattack              = converter.Get( "mattack"                , 0L                   );
			defence              = converter.Get( "defence"                , 0L                   );
			mdefence             = converter.Get( "mdefence"               , 0L                   );
			evasion              = converter.Get( "evasion"                , 0L                   );
			critical             = converter.Get( "critical"               , 0L                   );
			maxHp                = converter.Get( "max_hp"                 , 0L                   );
			slot                 = converter.Get( "slot"                   , -1L                  );
			// Like locked, main_card is numeric and only exactly 1 marks the main card.
			mainCard             = converter.Get( "main_card"              , 0L                   ) == 1L;

			// extensions keeps its previous value when the key is absent or null, whereas
			// cardAbility and m_disable_parts are reset.
			if ( raw.ContainsKey( "extensions" ) && raw[ "extensions" ] != null ) {
				extensions = raw[ "extensions" ];
			}
			
			// When equipments is absent or null, weapon and the other slots keep the values from
			// an earlier Update.
			if (raw.ContainsKey("equipments") && raw["equipments"] != null) {
				equipments = (JsonCollection)raw["equipments"];
				weapon = (JsonDictionary)equipments.Where(i => (int)i.dictionary["part"] == 0).FirstOrDefault();
				armor = (JsonDictionary)equipments.Where(i => (int)i.dictionary["part"] == 1).FirstOrDefault();
				accessory = (JsonDictionary)equipments.Where(i => (int)i.dictionary["part"] == 2).FirstOrDefault();
				costume = (JsonDictionary)equipments.Where(i => (int)i.dictionary["part"] == 3).FirstOrDefault();
			}

			// weaponId and commonImaged are refreshed only when a weapon is equipped, and
			// common_imaged counts as true only when its text is "1"; costume follows the same
			// rule.
			if(weapon != null) {
				weaponId     = (long)weapon["image_id"];
				commonImaged = weapon["common_imaged"].ToString() == "1";
            }
			if(costume != null) {
				costumeId          = (long)costume["image_id"];
				costumeCommonImaged = costume["common_imaged"].ToString() == "1";
            }

            if (raw.ContainsKey("card_ability") && raw["card_ability"] != null) {
                cardAbility = (JsonDictionary)raw["card_ability"];
            } else {
                cardAbility = null;
            }

			cardNo               = converter.Get( "card_no"                , -1L   );
			cardPrice            = converter.Get( "price"                  , 0L    );
			synthesisMessage     = converter.Get( "synthesis_message"      , string.Empty );
			material             = converter.Get( "material"               , false );
			transmigrationCount  = converter.Get( "transmigration_count"   , 0L    );
			maxTransmigrationCount = converter.Get( "max_transmigration_count", 0L    );
			honorName            = converter.Get( "honor_name"             , string.Empty );
			honorCode            = converter.Get( "honor_code"             , string.Empty );
			honorColor           = converter.Get( "honor_color"            , string.Empty );

            isEventAssign   = false;
            event_building_id = converter.Get("event_building_id" , string.Empty );
            // Cards placed in the conquest or sacred_mountain event building are marked assigned,
            // which also blocks canLayoff, and flagged with isEventAssign.
            if (event_building_id == "conquest" || event_building_id == "sacred_mountain")
            {
                assigned  = true;
                isEventAssign = true;
            }

			// Reset first so that a refresh without disable_parts clears the previous list.
			m_disable_parts = null;
			if ( raw.ContainsKey( "disable_parts" ) && raw[ "disable_parts" ] != null ) {
				m_disable_parts =  (JsonCollection)raw[ "disable_parts" ];
			}
		}
		
		public string GetEquipmentImageUri( string type, string size = "small" ) {
			return string.Empty;
        }
		
		// @return: jsondictionary
		public object GetFrontSkill() {
			if(null != weapon && (bool)weapon["front_skill"]) {
                return weapon["front_skill"];
            }
            
            return null;
        }
        
        // @return: スキル名
        public string GetFrontSkillName() {
			// Reads skill_name from the weapon's front_skill entry, and returns an empty string
			// when there is no weapon or no front skill.
			if(null != weapon && null != weapon["front_skill"]) {
                return (string)weapon["front_skill"]["skill_name"];
            }
            
            return string.Empty;
        }
        
        // @return: スキルカウント
        public int GetFrontSkillCount() {
			// The skill count is the front skill's skill_point, and 0 when it is absent.
			if(null != weapon && null != weapon["front_skill"]) {
                return (int)weapon["front_skill"]["skill_point"];
            }
            
            return 0;
        }
		
		public string GetBackSkill() {
			if(null != weapon && null != weapon[ "back_skill" ] ) {
                return (string)weapon[ "back_skill" ];
            }
            
            return null;
        }
        
        // @return: スキル名
        public string GetBackSkillName() {
			// Reads skill_name and skill_point from the weapon's back_skill entry, with the same
			// fallbacks as the front-skill getters.
			if(null != weapon && null !=  weapon["back_skill"]) {
                return (string)weapon["back_skill"]["skill_name"];
            }
            
            return string.Empty;
        }
        
        // @return: スキルカウント
        public int GetBackSkillCount() {
			if(null != weapon && null != weapon["back_skill"]) {
                return (int)weapon["back_skill"]["skill_point"];
            }
            
            return 0;
        }

		/// <summary>
		/// Looks up the job master row for this card's jobId at its current jobRank, with both
		/// values narrowed to int.
		/// </summary>
		public Job GetJob() {
			var master = Container.Get<MasterService>();
			return master.Get<Jobs>().Get( (int)jobId, (int)jobRank );
		}
		
		/// <summary>
		/// True at the level cap while the job rank is still below its maximum; for example, level
		/// 50 of 50 at rank 2 of 3 gives true.
		/// </summary>
		public bool canClassUp {
			get {
				return level >= maxLevel && jobRank < maxJobRank;
			}
		}
		
		/// <summary>
		/// True at the level cap once the job rank is maxed, while transmigrationCount is still
		/// below its maximum; canClassUp and canCareerUp can never both be true because they need
		/// opposite jobRank conditions.
		/// </summary>
		public bool canCareerUp {
			get {
				return level >= maxLevel && jobRank >= maxJobRank && transmigrationCount < maxTransmigrationCount;
			}
		}
		
		/// <summary>
		/// True whenever either advancement is open.
		/// </summary>
		public bool tintExpGauge {
			get {
				return this.canClassUp || this.canCareerUp;
			}
		}
		
		/// <summary>
		/// Progress between baseExp and nextExp: exp 150, base 100 and next 300 give 50 / 200 =
		/// 0.25, and a nextExp of 0 reads as 1.
		/// </summary>
		public float expRatio {
			get {
                return nextExp != 0 ? (float)(exp - baseExp) / (float)(nextExp - baseExp) : 1f;
			}
		}

		/// <summary>
		/// The card can be released only when it is outside any deck (negative deckIndex), is not
		/// the main card, is not assigned, including by event assignment, and is not locked.
		/// </summary>
		public bool canLayoff {
			get {
				return this.deckIndex < 0 && !this.mainCard && !this.assigned && !this.locked;
			}
		}

        /// <summary>
        /// MemberwiseClone is shallow: the copy shares the JSON objects for extensions, equipments,
        /// equipment slots, cardAbility and disabled parts with the original, and also keeps its
        /// cached policy names.
        /// </summary>
        public Card Clone() {
            return (Card)base.MemberwiseClone();
        }

        private string m_policyName = null;
        public string policyName
        {
            get 
            {
                // Cached on first read; Update clears the cache so it follows a new policyType.
                if (m_policyName == null)
                {
                    // Searches the PolicyTypes master rows for a matching policyType. A miss
                    // caches an empty string, which is non-null, so the lookup is not repeated
                    // until the next Update.
                    var policyType = Container.Get<MasterService>().Get<PolicyTypes>().rows.Find(i => i.policyType == this.policyType);
                    m_policyName = (policyType == null) ? string.Empty : policyType.policyName;
                }
                return m_policyName;
            }
        }

        private string m_BossPolicyName = null;
        public string BossPolicyName
        {
            get
            {
                // Same lazy lookup as policyName, but keyed by vsBossPolicyType.
                if (m_BossPolicyName == null)
                {
                    PolicyType vsBossPolicyType = Container.Get<MasterService>().Get<PolicyTypes>().rows.Find(i => i.policyType == this.vsBossPolicyType);
                    m_BossPolicyName = (vsBossPolicyType == null) ? string.Empty : vsBossPolicyType.policyName;
                }
                
                return m_BossPolicyName;
            }
        }
	}
}
