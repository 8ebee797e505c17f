/*
 * Holds the player's account status parsed from a server JSON dictionary: profile names, level and
 * experience, vitality, per-category box counts and limits, feature unlock flags, large boss state
 * and event data. SetStatus does all the parsing. It runs on construction through Initialize and
 * again on every Update, so each new payload overwrites earlier values. Keys read with bare casts
 * must be present. Keys guarded by ContainsKey keep their previous value when absent.
 * isFirstLogin, bgm and is_over_treasure_box_DungeonStart can also be changed from outside.
 */
using UnityEngine;
using Or.Serialization;
using System.Linq;

namespace Brirezo.Models
{
	public class UserStatus : Core.Model
	{
		public UserStatus (JsonDictionary raw) : base(raw) {}

		public string nickName { get; private set; }
		public string companyName { get; private set; }
		/// <summary>
		/// Uses companyName once the server sends a non-empty one, otherwise nickName. For example,
		/// nickname A with an empty company_name gives A.
		/// </summary>
		public string commonName { get { return isRenamed ? companyName : nickName; } }
		public bool isRenamed { get; private set; }

		public int deckMax { get; private set; }
		public int deckCostMax { get; private set; }
		public long exp { get; private set; }
		public int level { get; private set; }
		public int vitality { get; private set; }
		public int maxVitality { get; private set; }
		public long startExp { get; private set; }
		public long nextExp { get; private set; }
		public int looksLevel { get; private set; }

		public int tutorialStage { get; private set; }
		public bool isTerritoryOpened { get; private set; }
		public bool isBattleFieldOpened { get; private set; }
		public bool isDungeonOpened { get; private set; }
		public bool isExpanderOpened { get; private set; }
		public int cardCount { get; private set; }
		public int maxCardCount { get; private set; }
		/// <summary>
		/// The isOver* flags are copied from the payload, not computed by comparing a count with
		/// its max.
		/// </summary>
		public bool isOverCardBox { get; private set; }
		public int weaponCount { get; private set; }
		public int maxWeaponCount { get; private set; }
		public bool isOverWeaponBox { get; private set; }
		public int armorCount { get; private set; }
		public int maxArmorCount { get; private set; }
		public bool isOverArmorBox { get; private set; }
		public int accessoryCount { get; private set; }
		public int maxAccessoryCount { get; private set; }
		public bool isOverAccessoryBox { get; private set; }
		public int itemCount { get; private set; }
		public int maxItemCount { get; private set; }
		public bool isOverItemBox { get; private set; }
		public int costumeCount { get; private set; }
		public int maxCostumeCount { get; private set; }
		public bool isOverCostumeBox { get; private set; }
		public int expanderCount { get; private set; }
		public int maxExpanderCount { get; private set; }
		public bool isOverExpanderBox { get; private set; }
		public int runeCount { get; private set; }
		public int maxRuneCount { get; private set; }
		public bool isOverRuneBox { get; private set; }

		/// <summary>
		/// Kept as the raw string from request_at; nothing here parses it into a time.
		/// </summary>
		public string requestAt { get; private set; }

		//リロードで値が初期化されないように先につくっておくフラグ
		private bool _isFirstLogin = true;
		/// <summary>
		/// SetStatus never writes this flag, so Update leaves it alone; it starts true from the
		/// field initializer.
		/// </summary>
		public bool isFirstLogin {
			get{ return _isFirstLogin; }
			set{ _isFirstLogin = value;}
		}

		public JsonCollection effects { get; private set; }
		public JsonCollection events { get; private set; }
		public JsonDictionary eventSWF { get; private set; }
		public JsonDictionary eventBadge { get; private set; }
		public JsonCollection eventAttains { get; private set; }

		public bool is_dungeon_defcon_timeout { get; private set; }
		public int dungeon_defcon_level { get; private set; }

		public JsonObject eventPoints { get; private set; }

		public bool isTransmigrationOpened { get; private set; }

		public enum LARGEBOSS_STATUS
		{
			BOSS_WAIT = 0, // 未初期化
			BOSS_DEBUT = 1,// レリーズ済み
			BOSS_NOT_DEBUT = 2,// レリース未到達
		}
		public enum LARGEBOSSEVENT_STATUS
		{
			BOSS_WAIT = 0, // 未初期化
			BOSS_EVENT_TRUE = 1,// イベント中
			BOSS_EVENT_FALSE = 2,// 非イベント中
		}
		/// <summary>
		/// Re-derived on every SetStatus, so a payload without the large boss keys puts both back
		/// to BOSS_WAIT.
		/// </summary>
		private LARGEBOSS_STATUS 			isLargeBossOpened;
		private LARGEBOSSEVENT_STATUS 		isLargeBossAvailable;

		public bool isLARGE_BOSS_RELEASE()
		{
			// True whenever is_large_boss_opened was present in the last payload, whether its
			// value was true or false.
			if(isLargeBossOpened != LARGEBOSS_STATUS.BOSS_WAIT)return true;
			return false;
		}
		public bool isLARGE_BOSS_DEBUT()
		{
			// True only when the key was present and true.
			if(isLargeBossOpened == LARGEBOSS_STATUS.BOSS_DEBUT)return true;
			return false;
		}
		public bool isLARGE_BOSS_EVENT_OPEN()
		{
			// Both BOSS_WAIT (key absent) and BOSS_EVENT_FALSE give false.
			if(isLargeBossAvailable == LARGEBOSSEVENT_STATUS.BOSS_EVENT_TRUE)return true;
			return false;
		}
		public bool HasEffect(int effectType) { return GetEffect(effectType) != null; }
		/// <summary>
		/// Returns the first effect whose effect_type equals the argument, or null when none
		/// matches. HasEffect relies on that null, and effects is never null after SetStatus.
		/// </summary>
		public JsonDictionary GetEffect(int effectType)
		{
			return (JsonDictionary)effects.Where(a => (int)a["effect_type"] == effectType).FirstOrDefault();
		}



		/// <summary>
		/// Set from bgm_file_name only when that key is present, so a value set by Changebgm
		/// survives any Update that lacks the key.
		/// </summary>
		public string bgm{  get; private set; }
		public void Changebgm( string _key ) { 
			bgm = _key;
		}

		// ===================
		// 後から追加したデータ
		// ===================
		public int treasure_count { get; private set; }
		public int max_treasure_count { get; private set; }
		public bool is_over_treasure_box { get; private set; }

		public bool dungeon_various_buff { get; private set; }
		/// <summary>
		/// Public setter, and SetStatus never writes it, so only callers decide its value.
		/// </summary>
		public bool is_over_treasure_box_DungeonStart {  get; set; }

		protected override void Initialize (JsonDictionary raw) { SetStatus(raw); }

		public void Update (JsonDictionary raw) { SetStatus(raw); }

		void SetStatus (JsonDictionary raw)
		{

			nickName = (string)raw["nickname"];
			companyName = (string)raw["company_name"];
			// An empty company name means not renamed; companyName must be non-null here.
			isRenamed = companyName.Length > 0;
			deckMax = (int)raw["deck_max"];
			deckCostMax = (int)raw["deck_cost_max"];
			level = (int)raw["level"];
			// Experience values are read as long; level and the other counters are int.
			exp = (long)raw["exp"];
			vitality = (int)raw["vitality"];
			maxVitality = (int)raw["max_vitality"];
			startExp = (long)raw["start_exp"];
			nextExp = (long)raw["next_exp"];
			looksLevel = (int)raw["looks_level"];

			tutorialStage = (int)raw["tutorial_stage"];
			isTerritoryOpened = (bool)raw["is_territory_opened"];
			isBattleFieldOpened = (bool)raw["is_battlefield_opened"];
			cardCount = (int)raw["card_count"];
			maxCardCount = (int)raw["max_card_count"];
			isOverCardBox = (bool)raw["is_over_card_box"];
			weaponCount = (int)raw["weapon_count"];
			maxWeaponCount = (int)raw["max_weapon_count"];
			isOverWeaponBox = (bool)raw["is_over_weapon_box"];
			armorCount = (int)raw["armor_count"];
			maxArmorCount = (int)raw["max_armor_count"];
			isOverArmorBox = (bool)raw["is_over_armor_box"];
			accessoryCount = (int)raw["accessory_count"];
			maxAccessoryCount = (int)raw["max_accessory_count"];
			isOverAccessoryBox = (bool)raw["is_over_accessory_box"];
			itemCount = (int)raw["item_count"];
			maxItemCount = (int)raw["max_item_count"];
			isOverItemBox = (bool)raw["is_over_item_box"];
			costumeCount = (int)raw["costume_count"];
			maxCostumeCount = (int)raw["max_costume_count"];
			isOverCostumeBox = (bool)raw["is_over_costume_box"];
			expanderCount = (int)raw["expander_count"];
			maxExpanderCount = (int)raw["max_expander_count"];
			isOverExpanderBox = (bool)raw["is_over_expander_box"];
			runeCount = (int)raw["rune_count"];
			maxRuneCount = (int)raw["max_rune_count"];
			isOverRuneBox = (bool)raw["is_over_rune_box"];

			requestAt = (string)raw["request_at"];

			// ===================
			// 後から追加したデータ
			// ===================
			if (raw.ContainsKey("treasure_count")) { 
				// When a treasure key is missing, the earlier value stays, or zero/false before
				// any payload has carried it.
				treasure_count = (int)raw["treasure_count"];
			}

			if (raw.ContainsKey("max_treasure_count")) {
				max_treasure_count = (int)raw["max_treasure_count"];
			}

			if (raw.ContainsKey("is_over_treasure_box")) {
				is_over_treasure_box = (bool)raw["is_over_treasure_box"];
			}

			if( raw.ContainsKey("expander_count") ){
				expanderCount = ( int )raw["expander_count"];
			}
			if( raw.ContainsKey("max_expander_count") ){
				maxExpanderCount = ( int )raw["max_expander_count"];
			}
			if( raw.ContainsKey("is_over_expander_box") ){
				isOverExpanderBox = ( bool )raw["is_over_expander_box"];
			}

			if( raw.ContainsKey("rune_count") ){
				runeCount = ( int )raw["rune_count"];
			}
			if( raw.ContainsKey("max_rune_count") ){
				maxRuneCount = ( int )raw["max_rune_count"];
			}
			if( raw.ContainsKey("is_over_rune_box") ){
				isOverRuneBox = ( bool )raw["is_over_rune_box"];
			}

			if( raw.ContainsKey("is_dungeon_defcon_timeout") ){
				is_dungeon_defcon_timeout = ( bool )raw["is_dungeon_defcon_timeout"];
			}

			if( raw.ContainsKey("dungeon_defcon_level") ){
				dungeon_defcon_level = ( int )raw["dungeon_defcon_level"];
			}

			if( raw.ContainsKey("is_dungeon_opened") ){
				isDungeonOpened = ( bool )raw["is_dungeon_opened"];
			}

			if( raw.ContainsKey("is_expander_opened") ){
				isExpanderOpened = ( bool )raw["is_expander_opened"];
			}

			if( raw.ContainsKey("bgm_file_name") ){
				bgm = ( string )raw["bgm_file_name"];
			}

			// Unlike the other guarded fields, a missing key resets this to false instead of
			// keeping the old value.
			isTransmigrationOpened = raw.ContainsKey("is_transmigration_opened") && (bool)raw["is_transmigration_opened"];

			// ダンジョンの強化（おみくじの効果）
			if( raw.ContainsKey("dungeon_various_buff") ){
				// has_buff is read only when dungeon_various_buff holds a non-null dictionary that
				// contains it; otherwise the flag keeps its previous value.
				var a = ( JsonDictionary )raw[ "dungeon_various_buff" ];
				if( a != null ){
					if( a.ContainsKey( "has_buff" ) ){
						dungeon_various_buff = ( bool )a[ "has_buff" ];
					}
				}
			}

			// Three-way mapping: absent gives BOSS_WAIT, true gives BOSS_DEBUT, false gives
			// BOSS_NOT_DEBUT.
			if( raw.ContainsKey("is_large_boss_opened" ) ){
				if( (bool)raw["is_large_boss_opened"] == true ){
					isLargeBossOpened = LARGEBOSS_STATUS.BOSS_DEBUT;
				}else{
					isLargeBossOpened = LARGEBOSS_STATUS.BOSS_NOT_DEBUT;
				}
			}else{
				isLargeBossOpened = LARGEBOSS_STATUS.BOSS_WAIT;
			}

			// Same three-way mapping for availability, into LARGEBOSSEVENT_STATUS.
			if( raw.ContainsKey("is_large_boss_available" ) == true ){
				if( (bool)raw["is_large_boss_available"] == true)isLargeBossAvailable = LARGEBOSSEVENT_STATUS.BOSS_EVENT_TRUE;
				else									isLargeBossAvailable = LARGEBOSSEVENT_STATUS.BOSS_EVENT_FALSE;
			}else{
				isLargeBossAvailable = LARGEBOSSEVENT_STATUS.BOSS_WAIT;
			}

			// A null effects value is replaced by an empty collection so GetEffect can always
			// enumerate it. A null events, event_swf, event_attains or event_badge value stays
			// null. These five keys are indexed directly, without ContainsKey.
			effects = (raw["effects"] == null) ? new JsonCollection(null) : (JsonCollection)raw["effects"];
			events = (raw["events"] == null) ? null : (JsonCollection)raw["events"];
			eventSWF = (raw["event_swf"] == null) ? null : (JsonDictionary)raw["event_swf"];
			eventAttains = (raw["event_attains"] == null) ? null : (JsonCollection)raw["event_attains"];
			eventBadge = (raw["event_badge"] == null) ? null : (JsonDictionary)raw["event_badge"];
		}
	}
}
