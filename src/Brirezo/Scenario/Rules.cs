/*
 * Holds scenario and battle constants, such as speeds, costs, BGM, sound and voice resource names
 * and prize-box rarity keys. It also holds small pure or random rules that decide when voices play
 * and which sound a bad state uses.
 */
using System;
using Brirezo.Battle;

namespace Brirezo.Scenario
{
	public static class Rules
	{
		public const float BASE_FPS = 30;
		public const float AUTO_SPEED = 2f;
		public const float AUTO2_SPEED = 1f;

		public const int RETRY_NEEDMAGIC = 2;

		public const int RECOVERVITALITY_NEEDMAGIC = 5;

		public const int PRESIDENT_JOB_ID = -1;

		public const string BGM_QUESTRESULT = "quest_result";
		public const string BGM_BATTLEFIELD = "battle3";
		public const string BGM_BATTLEFIELD_BOSS = "battle2";

		//common se_sample.aab / sample_se_system
		public const string SOUND_PLAYERSKILLBUTTON = "_26010101";// システム 技発動
		public const string SOUND_PLAYERSKILL = "_26010201";// システム 技発動
		public const string SOUND_WIN = "_30890100";// 戦闘勝利
		public const string SOUND_LOSE = "_30730100";// 戦闘敗北
		public const string SOUND_GIVEUP = "_30730200";// 降参して終了
		public const string SOUND_CLEAR = "_30720100";// クエストクリア
		public const string SOUND_DROP = "_30710100";// ドロップ
		public const string SOUND_MISS = "_20000001";// ミス
		public const string SOUND_PROTECT = "_27010401";// 守備 技スキル発動成功
		public const string SOUND_COUNTUP = "_30800600";// 獲得報酬出現
		public const string SOUND_FIRSTPRIZE = "_30902400";// 初回ボーナス
		public const string SOUND_LEVELUP = "_30750100";// レベルアップ
		public const string SOUND_RUN = "_30800001";// 行進ループ
		public const string SOUND_ENCOUNT1 = "_30800032";// エンカウント1
		public const string SOUND_ENCOUNT2 = "_30800026";// エンカウント2
		public const string SOUND_ESCAPE = "_30730150";// 逃走成功
		public const string SOUND_BUFF = "_26010202";// 能力アップ
		public const string SOUND_DEBUFF = "_25011001";// デバフ
		public const string SOUND_LARGEBOSS_DESTRUCT1 = "_20080802";// 大ボス死亡爆発音1
		public const string SOUND_LARGEBOSS_DESTRUCT2 = "_20080302";// 大ボス死亡爆発音2

		//class_voice.aab
		public const string VOICE_ATTACK = "v006";//攻撃
		public const string VOICE_CRITICAL = "v007";//致命
		public const string VOICE_DAMAGE = "v008";//被攻撃
		public const string VOICE_AVOID = "v009";//回避
		public const string VOICE_DEATH = "v010";//戦闘不能
		public const string VOICE_WIN = "v011";//戦闘勝利
		public const string VOICE_LEVELUP = "v012";//レベルアップ
		public const string VOICE_GACHA = "v020";//ガチャ
		public const string VOICE_ABILITY = "v023";//能力アップ
		public const string VOICE_HIDE = "v029";//隠れる
		public const string VOICE_HIDE_2 = "v033";//隠れる


		public const string PRIZE_FORMAT = "×{0}";

		public const string PRIZEBOX_RARITY_BRONZE = "1";
		public const string PRIZEBOX_RARITY_SILVER = "2";
		public const string PRIZEBOX_RARITY_GOLD = "3";



		public const float BATTLEFIELD_DEFAULT_ZOOM = 297f;

		/// <summary>
		/// Both bounds are exclusive, so only ids from 40000001 to 49999999 return true.
		/// </summary>
		public static bool IsNotPaletteUnit (long cardId)
		{
			return cardId > 40000000 && cardId < 50000000;
		}

		public static bool CanPlayAttackVoice ()
		{
			// Random.Range with float bounds can return either end, so this passes about 35% of
			// the time.
			return UnityEngine.Random.Range (0f, 1f) <= 0.35f;
		}

		/// <summary>
		/// Job ids 106 and 108 never get a critical voice. All other jobs pass about half the time.
		/// </summary>
		public static bool CanPlayCriticalVoice (int jobId)
		{
			switch (jobId) {
			case 106: // タンク
			case 108: // ヒーラー
				return false;
			default:
				return UnityEngine.Random.Range (0f, 1f) <= 0.5f;
			}
		}

		/// <summary>
		/// For example, with maxLife 100 the half mark is 50. nowLife 60 with damage 20 gives a
		/// previous value of 40, so this returns true. nowLife 40 would return false.
		/// </summary>
		public static bool CanPlayDamageVoice (int nowLife, int maxLife, int damage)
		{
			// 以前の体力
			float previous = nowLife - damage;

			// 体力半分
			float half = maxLife * 0.5f;

			// 半分以上の体力から、半分以下になったとき再生
			return nowLife >= half && previous < half;
		}

		/// <summary>
		/// Applies only to card 10239001. With maxLife 100 the threshold is 30. nowLife 40 with
		/// damage 15 gives 25, which is above 0, below 30 and with nowLife over 30, so it returns
		/// true.
		/// </summary>
		public static bool CanPlaySpecialVoice10239001 (int cardId, int nowLife, int maxLife, int damage)
		{
			if (cardId != 10239001) {
				return false;
			}

			// 以前の体力
			float previous = nowLife - damage;

			// 体力30%
			float half = maxLife * 0.3f;

			// 0%で返ってくると処理終わっちゃうので、0の場合はNGにしとく、それから体力３０以下から３割超えたときだけ再生
			return previous > 0 && previous < half && nowLife > half;
		}

		public static bool CanPlayAvoidVoice ()
		{
			return UnityEngine.Random.Range (0f, 1f) <= 0.35f;
		}

		/// <summary>
		/// Picks uniformly among living units on the "right" side. The integer Random.Range
		/// excludes its upper bound. At least one such unit must exist, because indexing an empty
		/// array throws.
		/// </summary>
		public static int GetWinVoiceCardId (BattleUnit[] units)
		{
			BattleUnit[] candidates = Array.FindAll (units, (i) => {
				return (i.side == "right" && false == i.isDeath);
			});

			var candidate = candidates [UnityEngine.Random.Range (0, candidates.Length)];
			return candidate.cardId;
		}

		/// <summary>
		/// States not listed here return string.Empty.
		/// </summary>
		public static string GetBadStateSoundName (string state)
		{
			switch (state) {
			case "poison":
				return "_25010101";
			case "palsy":
				return "_25010201";
			case "stun":
				return "_25010301";
			case "stone":
				return "_25010701";
			case "blind":
				return "_25010501";
			case "silent":
				return "_25010401";
			case "curse":
				return "_25010601";
			case "confusion":
				return "_25010801";
			case "charm":
				return "_25010901";
			default:
				break;
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns 0.8 seconds normally, or about 0.533 seconds (0.8 / 1.5) when fast-forward is
		/// on.
		/// </summary>
		public static float GetBattleFieldMoveTime (bool fastForward)
		{
			return 0.8F / (fastForward == true ? 1.5F : 1F);
		}


	}
}
