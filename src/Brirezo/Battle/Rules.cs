/*
 * Holds battle constants and small decision helpers. The constants cover music, sound effect and
 * voice identifiers, fast-forward speeds and costs. The helpers decide whether a voice plays,
 * either by chance or by whether a hit crosses a life threshold. They also map bad states to
 * sounds and give move durations.
 */
using System;
using UnityEngine;
using Brirezo.Battle.Helpers;
using Brirezo.Helpers;
using Or.Serialization;

namespace Brirezo.Battle
{
	public static class Rules
    {
		/// <summary>
		/// Both bounds are exclusive, so 40000000 and 50000000 themselves return false.
		/// </summary>
		public static bool IsNotPaletteUnit(long cardId)
		{
			return 40000000L < cardId && cardId < 50000000L;
		}

		public const float BASE_FPS = 30;
		public const float FASTFORWARD_SPEED = 1.5f;
		public const float FASTFORWARD_TALK_SPEED = 2.0f;

		public const int RETRY_NEEDMAGIC = 2;
		public const int RECOVERVITALITY_NEEDMAGIC = 5;

		public const int PRESIDENT_JOB_ID = -1;

		public const string BGM_QUESTRESULT = "quest_result";
		public const string BGM_BATTLEFIELD = "battle3";
		public const string BGM_BATTLEFIELD_BOSS = "battle2";

		public const string SOUND_PLAYERSKILLBUTTON = "_26010101"; // プレイヤースキルボタン
		public const string SOUND_PLAYERSKILL = "_26010201";		// プレイヤースキル
		public const string SOUND_WIN = "_30890100"; // WIN
		public const string SOUND_LOSE = "_30730100"; // LOSE
		public const string SOUND_GIVEUP = "_30730200"; // GIVEUP
		public const string SOUND_CLEAR = "_30720100"; // CLEAR
		public const string SOUND_DROP = "_30710100"; // DROP
		public const string SOUND_MISS = "_20000001";		// 攻撃スキルMISS時に再生するSE
		public const string SOUND_PROTECT = "_27010401";	// 庇われた時に再生するSE
        public const string SOUND_COUNTUP = "_30800600";	// ラウンド数の+表示
		public const string SOUND_FIRSTPRIZE = "_30902400";	// 初回報酬の表示
		public const string SOUND_LEVELUP				= "_30750100";	// レベルアップ時の表示
		public const string SOUND_RUN = "_30800001";		// 逃げる時に流すSE
		public const string SOUND_ENCOUNT1 = "_30800032";	// エンカウント時に流すSE_1
		public const string SOUND_ENCOUNT2 = "_30800026";	// エンカウント時に流すSE_2
		public const string SOUND_ESCAPE = "_30730150"; // ラウンド失敗時に流すSE（逃走パターン）
		public const string SOUND_BUFF = "_26010202";		// バフが発動した際に流すSE
		public const string SOUND_DEBUFF = "_25011001";		// デバフが発動した際に流すSE
		public const string SOUND_LARGEBOSS_DESTRUCT1 = "_20080802";	// 巨大ボスの破壊SE・0.8秒ブラックアウト有時
		public const string SOUND_LARGEBOSS_DESTRUCT2 = "_20080302";	// 巨大ボスの破壊SE・ブラックアウト無時

		public const string VOICE_ATTACK = "v006"; // 攻撃。
		public const string VOICE_CRITICAL = "v007";	// クリティカル
		public const string VOICE_DAMAGE = "v008";	// 大ダメージ(HPが50ダメージで50%以下)
		public const string VOICE_AVOID = "v009";	// 回避
		public const string VOICE_DEATH = "v010";	// 撃破ボイス
		public const string VOICE_WIN = "v011";		// 戦闘勝利
		public const string VOICE_LEVELUP = "v012"; // レベルアップ
		public const string VOICE_GACHA = "v020";	// 召喚画面のボイス
		public const string VOICE_ABILITY = "v023";	// スキル使用
		public const string VOICE_HIDE		= "v029";	// 潜伏
		public const string VOICE_HIDE_2		= "v033";	// 潜伏
		public const string PRIZE_FORMAT = "×{0}"; // お宝個数に付ける文字

		public const string PRIZEBOX_RARITY_BRONZE = "1";
		public const string PRIZEBOX_RARITY_SILVER = "2";
		public const string PRIZEBOX_RARITY_GOLD = "3";
		public const string PRIZEBOX_RARITY_PLATINUM = "4";

		public const float BATTLEFIELD_DEFAULT_ZOOM = 297;

		public static bool CanPlayAttackVoice()
		{
			// UnityEngine.Random.Range(0f, 1f) という書き方もあるが、0f＜　＋ 1f＞　以下となり
			// １ではないためRange( 0f, 1f )＜＝　0.35f　というちょっと違う処理に変更する
			return UnityEngine.Random.Range(0f, 1f) <= 0.35f;
		}

		/// <summary>
		/// Job ids 106 and 108 never get a critical voice; all others get roughly a 50% chance.
		/// </summary>
		public static bool CanPlayCriticalVoice(int jobId)
		{
			if (jobId == 106 || jobId == 108)
			{
				return false;
			}
			// UnityEngine.Random.Range(0f, 1f) という書き方もあるが、0f＜　＋ 1f＞　以下となり
			// １ではないためRange( 0f, 1f )＜＝　0.5f　というちょっと違う処理に変更する
			return UnityEngine.Random.Range(0f, 1f) <= 0.5f;
		}

		/// <summary>
		/// True only for the hit that takes life from half or more to below half. With maxLife 100,
		/// nowLife 60 and damage 15, past is 45 and the result is true; a unit already below half
		/// gets false.
		/// </summary>
		public static bool CanPlayDamageVoice(int nowLife, int maxLife, int damage)
		{
			var past = nowLife - damage;
			var half = (float)maxLife * 0.5f;
			return (float)nowLife >= half && (float)past < half;
		}

		// 定員1/3ボイス
		public static bool CanPlaySpecialVoice10239001(int cardId, int nowLife, int maxLife, int damage)
		{
			if (cardId != 10239001) return false;
			var past = nowLife - (float)damage;
			var third = (float)maxLife * 0.3f;
			return past > 0f && (float)past < third && (float)nowLife > third;
		}

		// 勇者オーリン1/5ボイス
		public static bool CanPlaySpecialVoice10840009(int cardId, int nowLife, int maxLife, int damage)
		{
			if (cardId != 10840009) return false;
			var past = nowLife - (float)damage;
			var fifth = (float)maxLife * 0.2f;
			return past > 0f && (float)past < fifth && (float)nowLife > fifth;
		}

		// タタカウメイド満タンボイス
		public static bool CanPlaySpecialVoice10650005(int cardId, int nowLife, int maxLife)
		{
			if (cardId != 10650005) return false;
			// Only an exactly full life counts.
			return (float)nowLife == (float)maxLife;
		}

		// おじょさまお嬢様籠絡ボイス
		public static bool CanPlaySpecialVoice10140010(int cardId, string[] badStates)
		{
			// Array.IndexOf throws on a null array, so badStates must not be null.
			if (cardId != 10140010) return false;
			return Array.IndexOf( badStates, "charm" ) >= 0;
		}

		public static bool CanPlayAvoidVoice()
		{
			// UnityEngine.Random.Range(0f, 1f) という書き方もあるが、0f＜　＋ 1f＞　以下となり
			// １ではないためRange( 0f, 1f )＜＝　0.35f　というちょっと違う処理に変更する
			return UnityEngine.Random.Range(0f, 1f) <= 0.35f;
		}

		/// <summary>
		/// Only surviving units on the "right" side are considered for the victory voice.
		/// </summary>
		public static void PlayWinVoice(BattleEngine engine, BattleUnit[] units)
		{
			var filteredUnits = Array.FindAll(units, (BattleUnit i) => i.side == "right" && !i.isDeath); 
			SpecialVoiceHelper.LoadAndPlaySpecialVoiceWin(engine, filteredUnits);
		}

		public static string GetBadStateSoundName(string state)
		{
			switch (state)
			{
				case "poison": return "_25010101";
				case "palsy": return "_25010201";
				case "stun": return "_25010301";
				case "stone": return "_25010701";
				case "blind": return "_25010501";
				case "silent": return "_25010401";
				case "curse": return "_25010601";
				case "confusion": return "_25010801";
				case "charm": return "_25010901";
				// Unknown states give an empty string rather than a sound id.
				default: return string.Empty;
			}
		}

		/// <summary>
		/// Gives 0.8 normally and 0.8 / 1.5, about 0.533, when fast-forwarding.
		/// </summary>
		public static float GetBattleFieldMoveTime(bool fastForward)
		{
			return 0.8f / (!fastForward ? 1 : FASTFORWARD_SPEED);
		}
	}
}
