/*
 * Picks and plays one-off character voice lines in battle and at deck setup. It decides from which
 * cards are on the "right" side, which voice keys each card lists in a voices dictionary, and
 * per-key played flags kept in UserSettingsService. LoadSpecialVoiceBattle walks a fixed priority
 * chain of CheckVoice predicates. Some predicates set their own flag and play their line; others
 * only return true, and the caller then stores the card id in the shared static
 * m_specialVoiceCardId and calls OnPlaySpecialVoiceBattle, which flags, plays "v029" and saves.
 * Damage and win handlers fall back to the generic "v008" and "v011" lines. LoadAndPlayVoice is a
 * coroutine that loads two clips, picks one with the deck checks, waits for playback to end, then
 * removes it.
 */
using Brirezo.Battle;
using Brirezo.Models;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using System.Collections;
using UniLinq;
using UnityEngine;

namespace Brirezo.Helpers
{
	public static class SpecialVoiceHelper
	{
		/// <summary>
		/// Card id handed from a chooser to OnPlaySpecialVoiceBattle through shared static state,
		/// so it must be set right before that call. 0 means nothing is selected and makes
		/// OnPlaySpecialVoiceBattle do nothing.
		/// </summary>
		private static int m_specialVoiceCardId;

		/// <summary>
		/// Has two modes. With features given, only the 10349001 check runs. Without features, it
		/// acts only when _round is 1 and tries the checks in a fixed order, and the first one that
		/// plays returns. voices maps a card id string to the collection of voice keys that card
		/// has. When voices is null, the voices-based checks are skipped and only the two unit-only
		/// checks at the end run.
		/// </summary>
		public static void LoadSpecialVoiceBattle(BattleEngine engine, JsonCollection features = null, JsonDictionary voices = null, int _round = 0)
		{
			// Cleared first so an id picked by an earlier call is never replayed by this one.
			m_specialVoiceCardId = 0;
			if (features == null)
			{
				// The round must be exactly 1. For example, round 2 with features null returns at
				// once and plays nothing.
				if (_round != 1)
				{
					return;
				}
				if (voices != null)
				{
					// A flag that is already set means this line has played before, so its
					// predicate is not even evaluated and the chain moves on.
					if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10650005"))
					{
						if (CheckVoice10650005(engine, voices))
						{
							m_specialVoiceCardId = 10650005;
							OnPlaySpecialVoiceBattle(engine);
							return;
						}
					}
					// These predicates keep their own "_1"/"_2" flags and play the voice
					// themselves, so here the caller only stops the chain when they return true.
					if (CheckVoice10850009(engine, voices))
					{
						return;
					}
					if (CheckVoice10740008(engine, voices))
					{
						return;
					}
					// Sits after 10850009 and 10740008, so if one of those plays first, this line
					// waits for a later round-1 call.
					if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10140010"))
					{
						if (CheckVoice10140010(engine, voices))
						{
							m_specialVoiceCardId = 10140010;
							OnPlaySpecialVoiceBattle(engine);
							return;
						}
					}
					if (CheckVoice10350006(engine, voices))
					{
						return;
					}
					if (CheckVoice10550006(engine, voices))
					{
						return;
					}
					// Ordered ahead of the 10850006/10850007/10340008 group. When both 10840009
					// and 10850006 qualify, only 10840009 plays in this call.
					if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10840009"))
					{
						if (CheckVoice10840009(engine, voices))
						{
							m_specialVoiceCardId = 10840009;
							OnPlaySpecialVoiceBattle(engine);
							return;
						}
					}
					// Example: with living 10850006 and 10850007 on the right and neither flag
					// set, this branch wins. After its flag is saved, a later round-1 call reaches
					// 10850007 instead.
					if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10850006"))
					{
						if (CheckVoice10850006(engine, voices))
						{
							m_specialVoiceCardId = 10850006;
							OnPlaySpecialVoiceBattle(engine);
							return;
						}
					}
					if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10850007"))
					{
						if (CheckVoice10850007(engine, voices))
						{
							m_specialVoiceCardId = 10850007;
							OnPlaySpecialVoiceBattle(engine);
							return;
						}
					}
					if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10340008"))
					{
						if (CheckVoice10340008(engine, voices))
						{
							m_specialVoiceCardId = 10340008;
							OnPlaySpecialVoiceBattle(engine);
							return;
						}
					}
				}
				// Reached when voices is null or when no earlier check played. Neither of these
				// two checks reads voices.
				if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10639001"))
				{
					if (CheckVoice10639001(engine))
					{
						m_specialVoiceCardId = 10639001;
						OnPlaySpecialVoiceBattle(engine);
						return;
					}
				}
				if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10449001"))
				{
					// Last link in the chain, so nothing follows and no return is needed.
					if (CheckVoice10449001(engine))
					{
						m_specialVoiceCardId = 10449001;
						OnPlaySpecialVoiceBattle(engine);
					}
				}
			}
			else if (CheckVoice10349001(engine, features))
			{
				// Feature mode. Setting the quest manager flag after playback makes
				// CheckVoice10349001 return false on later calls that use the same
				// questCommandManager.
				m_specialVoiceCardId = 10349001;
				OnPlaySpecialVoiceBattle(engine);
				engine.questCommandManager.isPlaySpecialVoice10349001 = true;
			}
		}

		/// <summary>
		/// True when a living 10650005 is on the right, its voices entry lists "v029", and at least
		/// one of 10850009, 10740008 or 10140010 is alive on the right. It plays nothing itself;
		/// the caller flags and plays. A card with no voices entry gives false.
		/// </summary>
		private static bool CheckVoice10650005(BattleEngine engine, JsonDictionary voices)
		{
			BattleUnit[] all = engine.unitManager.GetAll("right");
			BattleUnit battleUnit = all.FirstOrDefault((BattleUnit i) => i.cardId == 10650005 && !i.model.isDeath);
			if (battleUnit != null)
			{
				string key = battleUnit.cardId.ToString();
				if (!voices.ContainsKey(key))
				{
					return false;
				}
				JsonCollection collection = voices[key].collection;
				// Where(...).FirstOrDefault() != null acts as a membership test for the "v029"
				// key.
				if (collection.Where((JsonObject i) => (string)i == "v029").FirstOrDefault() != null)
				{
					BattleUnit[] array = all;
					if (array.Where((BattleUnit i) => (i.cardId == 10850009 && !i.model.isDeath) || (i.cardId == 10740008 && !i.model.isDeath) || (i.cardId == 10140010 && !i.model.isDeath)).FirstOrDefault() != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Holds two lines, each with its own flag. "v029" needs a living 10550006 and is tried
		/// first; "v033" needs a living 10650005. The first one that qualifies is flagged and
		/// played, and true is returned. This method does not call Save itself.
		/// </summary>
		private static bool CheckVoice10850009(BattleEngine engine, JsonDictionary voices)
		{
			BattleUnit[] all = engine.unitManager.GetAll("right");
			BattleUnit battleUnit = all.FirstOrDefault((BattleUnit i) => i.cardId == 10850009 && !i.model.isDeath);
			if (battleUnit != null)
			{
				string key = battleUnit.cardId.ToString();
				if (!voices.ContainsKey(key))
				{
					return false;
				}
				if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10850009_1"))
				{
					JsonCollection collection = voices[key].collection;
					if (collection.Where((JsonObject i) => (string)i == "v029").FirstOrDefault() != null)
					{
						BattleUnit[] array = all;
						if (array.Where((BattleUnit i) => i.cardId == 10550006 && !i.model.isDeath).FirstOrDefault() != null)
						{
							// The flag is set before playback so the same line is not chosen again
							// by this check.
							Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10850009_1", isPlay: true);
							engine.resources.LoadAndPlayVoice(battleUnit.cardId, "v029");
							return true;
						}
					}
				}
				// Reached when the first line is already flagged, has no "v029" key, or has no
				// partner. Example: with flag "_1" set and a living 10650005, "v033" plays here.
				if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10850009_2"))
				{
					JsonCollection collection = voices[key].collection;
					if (collection.Where((JsonObject i) => (string)i == "v033").FirstOrDefault() != null)
					{
						BattleUnit[] array = all;
						if (array.Where((BattleUnit i) => i.cardId == 10650005 && !i.model.isDeath).FirstOrDefault() != null)
						{
							Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10850009_2", isPlay: true);
							engine.resources.LoadAndPlayVoice(battleUnit.cardId, "v033");
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Same two-line pattern for 10740008. "v029" needs any right-side unit with the "kemomin"
		/// feature; "v033" needs a living 10650005.
		/// </summary>
		private static bool CheckVoice10740008(BattleEngine engine, JsonDictionary voices)
		{
			BattleUnit[] all = engine.unitManager.GetAll("right");
			BattleUnit battleUnit = all.FirstOrDefault((BattleUnit i) => i.cardId == 10740008 && !i.model.isDeath);
			if (battleUnit != null)
			{
				string key = battleUnit.cardId.ToString();
				if (!voices.ContainsKey(key))
				{
					return false;
				}
				if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10740008_1"))
				{
					JsonCollection collection = voices[key].collection;
					if (collection.Where((JsonObject i) => (string)i == "v029").FirstOrDefault() != null)
					{
						BattleUnit[] array = all;
						// The feature test ignores isDeath and looks at every right unit,
						// including 10740008 itself.
						if (array.Where((BattleUnit i) => i.features.Where((JsonObject j) => (string)j == "kemomin").FirstOrDefault() != null).FirstOrDefault() != null)
						{
							Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10740008_1", isPlay: true);
							engine.resources.LoadAndPlayVoice(battleUnit.cardId, "v029");
							return true;
						}
					}
				}
				if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10740008_2"))
				{
					JsonCollection collection = voices[key].collection;
					if (collection.Where((JsonObject i) => (string)i == "v033").FirstOrDefault() != null)
					{
						BattleUnit[] array = all;
						if (array.Where((BattleUnit i) => i.cardId == 10650005 && !i.model.isDeath).FirstOrDefault() != null)
						{
							Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10740008_2", isPlay: true);
							engine.resources.LoadAndPlayVoice(battleUnit.cardId, "v033");
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Mirrors CheckVoice10650005 with partner set 10850009, 10740008 and 10650005. It only
		/// reports a match; the caller flags and plays.
		/// </summary>
		private static bool CheckVoice10140010(BattleEngine engine, JsonDictionary voices)
		{
			BattleUnit[] all = engine.unitManager.GetAll("right");
			BattleUnit battleUnit = all.FirstOrDefault((BattleUnit i) => i.cardId == 10140010 && !i.model.isDeath);
			if (battleUnit != null)
			{
				string key = battleUnit.cardId.ToString();
				if (!voices.ContainsKey(key))
				{
					return false;
				}
				JsonCollection collection = voices[key].collection;
				if (collection.Where((JsonObject i) => (string)i == "v029").FirstOrDefault() != null)
				{
					BattleUnit[] array = all;
					if (array.Where((BattleUnit i) => (i.cardId == 10850009 && !i.model.isDeath) || (i.cardId == 10740008 && !i.model.isDeath) || (i.cardId == 10650005 && !i.model.isDeath)).FirstOrDefault() != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Two-line pattern for 10350006. "v029" needs a living 10650005; "v033" needs any right
		/// unit, alive or not, with the "mechanical" feature.
		/// </summary>
		private static bool CheckVoice10350006(BattleEngine engine, JsonDictionary voices)
		{
			BattleUnit[] all = engine.unitManager.GetAll("right");
			BattleUnit battleUnit = all.FirstOrDefault((BattleUnit i) => i.cardId == 10350006 && !i.model.isDeath);
			if (battleUnit != null)
			{
				string key = battleUnit.cardId.ToString();
				if (!voices.ContainsKey(key))
				{
					return false;
				}
				if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10350006_1"))
				{
					JsonCollection collection = voices[key].collection;
					if (collection.Where((JsonObject i) => (string)i == "v029").FirstOrDefault() != null)
					{
						BattleUnit[] array = all;
						if (array.Where((BattleUnit i) => i.cardId == 10650005 && !i.model.isDeath).FirstOrDefault() != null)
						{
							Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10350006_1", isPlay: true);
							engine.resources.LoadAndPlayVoice(battleUnit.cardId, "v029");
							return true;
						}
					}
				}
				if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10350006_2"))
				{
					JsonCollection collection = voices[key].collection;
					if (collection.Where((JsonObject i) => (string)i == "v033").FirstOrDefault() != null)
					{
						BattleUnit[] array = all;
						if (array.Where((BattleUnit i) => i.features.Where((JsonObject j) => (string)j == "mechanical").FirstOrDefault() != null).FirstOrDefault() != null)
						{
							Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10350006_2", isPlay: true);
							engine.resources.LoadAndPlayVoice(battleUnit.cardId, "v033");
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Two-line pattern for 10550006. "v029" needs a living 10350006; "v033" needs any right
		/// unit with the "makyo" feature, whether or not it is dead.
		/// </summary>
		private static bool CheckVoice10550006(BattleEngine engine, JsonDictionary voices)
		{
			BattleUnit[] all = engine.unitManager.GetAll("right");
			BattleUnit battleUnit = all.FirstOrDefault((BattleUnit i) => i.cardId == 10550006 && !i.model.isDeath);
			if (battleUnit != null)
			{
				string key = battleUnit.cardId.ToString();
				if (!voices.ContainsKey(key))
				{
					return false;
				}
				if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10550006_1"))
				{
					JsonCollection collection = voices[key].collection;
					if (collection.Where((JsonObject i) => (string)i == "v029").FirstOrDefault() != null)
					{
						BattleUnit[] array = all;
						if (array.Where((BattleUnit i) => i.cardId == 10350006 && !i.model.isDeath).FirstOrDefault() != null)
						{
							Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10550006_1", isPlay: true);
							engine.resources.LoadAndPlayVoice(battleUnit.cardId, "v029");
							return true;
						}
					}
				}
				if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10550006_2"))
				{
					JsonCollection collection = voices[key].collection;
					if (collection.Where((JsonObject i) => (string)i == "v033").FirstOrDefault() != null)
					{
						BattleUnit[] array = all;
						if (array.Where((BattleUnit i) => i.features.Where((JsonObject j) => (string)j == "makyo").FirstOrDefault() != null).FirstOrDefault() != null)
						{
							Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10550006_2", isPlay: true);
							engine.resources.LoadAndPlayVoice(battleUnit.cardId, "v033");
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when a living 10840009 lists "v029" and a living 10550006 or 10850009 is also on
		/// the right. The caller flags and plays.
		/// </summary>
		private static bool CheckVoice10840009(BattleEngine engine, JsonDictionary voices)
		{
			BattleUnit[] all = engine.unitManager.GetAll("right");
			BattleUnit battleUnit = all.FirstOrDefault((BattleUnit i) => i.cardId == 10840009 && !i.model.isDeath);
			if (battleUnit != null)
			{
				string key = battleUnit.cardId.ToString();
				if (!voices.ContainsKey(key))
				{
					return false;
				}
				JsonCollection collection = voices[key].collection;
				if (collection.Where((JsonObject i) => (string)i == "v029").FirstOrDefault() != null)
				{
					BattleUnit[] array = all;
					if (array.Where((BattleUnit i) => (i.cardId == 10550006 && !i.model.isDeath) || (i.cardId == 10850009 && !i.model.isDeath)).FirstOrDefault() != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Handles damage voices for right-side units only. Three card ids get a special line; when
		/// one plays, the method returns. Every other case falls through to the generic "v008",
		/// which plays only if Rules.CanPlayDamageVoice allows it. Card ids and life values are
		/// cast from the model to int for the Rules calls.
		/// </summary>
		public static void LoadAndPlaySpecialVoiceDamage(BattleEngine engine, BattleUnit unit, Unit model, int value, string[] badStates)
		{
			if (unit.side != "right")
			{
				return;
			}
			switch (model.cardId)
			{
			case 10239001L:
				// 10239001 plays once across sessions because its flag is saved at once. The
				// 10840009 and 10140010 cases keep no flag, so they can play each time their rule
				// passes.
				if (Rules.CanPlaySpecialVoice10239001((int)model.cardId, (int)model.nowLife, (int)model.maxLife, value) && !Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10239001"))
				{
					engine.resources.LoadAndPlayVoice((int)model.cardId, "v029");
					Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10239001", isPlay: true);
					Container.Get<UserSettingsService>().Save();
					return;
				}
				break;
			case 10840009L:
				// Reads engine.voices rather than a passed dictionary and requires that 10840009
				// lists "v033".
				if (Rules.CanPlaySpecialVoice10840009((int)model.cardId, (int)model.nowLife, (int)model.maxLife, value) && engine.voices.ContainsKey("10840009"))
				{
					JsonCollection collection = engine.voices["10840009"].collection;
					if (collection.Where((JsonObject i) => (string)i == "v033").FirstOrDefault() != null)
					{
						engine.resources.LoadAndPlayVoice((int)model.cardId, "v033");
						return;
					}
				}
				break;
			case 10140010L:
				// Unlike the others, this rule is decided by the badStates names and not by life
				// values.
				if (Rules.CanPlaySpecialVoice10140010((int)model.cardId, badStates) && engine.voices.ContainsKey("10140010"))
				{
					JsonCollection collection = engine.voices["10140010"].collection;
					if (collection.Where((JsonObject i) => (string)i == "v033").FirstOrDefault() != null)
					{
						engine.resources.LoadAndPlayVoice((int)model.cardId, "v033");
						return;
					}
				}
				break;
			}
			// Also reached by the three special cards when their rule fails or their "v033" key is
			// missing.
			if (Rules.CanPlayDamageVoice((int)model.nowLife, (int)model.maxLife, value))
			{
				engine.resources.LoadAndPlayVoice((int)model.cardId, "v008");
			}
		}

		/// <summary>
		/// Plays the win voice. A right-hand 10650005 that passes Rules.CanPlaySpecialVoice10650005
		/// and lists "v033" takes priority and returns at once. Otherwise a random unit plays
		/// "v011".
		/// </summary>
		public static void LoadAndPlaySpecialVoiceWin(BattleEngine engine, BattleUnit[] units)
		{
			for (int i = 0; i < units.Length; i++)
			{
				if (units[i].cardId == 10650005)
				{
					if (Rules.CanPlaySpecialVoice10650005(units[i].cardId, (int)units[i].model.nowLife, (int)units[i].model.maxLife) && engine.voices.ContainsKey("10650005"))
					{
						JsonCollection collection = engine.voices["10650005"].collection;
						if (collection.Where((JsonObject j) => (string)j == "v033").FirstOrDefault() != null)
						{
							engine.resources.LoadAndPlayVoice(units[i].cardId, "v033");
							return;
						}
					}
				}
			}
			// The int Random.Range excludes its upper bound, so the index lies in 0..Length-1.
			// units must hold at least one element.
			int cardId = units[UnityEngine.Random.Range(0, units.Length)].cardId;
			engine.resources.LoadAndPlayVoice(cardId, "v011");
			// The flag key is the bare card id string, the same format LoadSpecialVoiceBattle
			// checks. Example: if 10140010 is picked, flag "10140010" is set and its round-1
			// battle line is skipped afterward.
			Container.Get<UserSettingsService>().setIsPlaySpecialVoice(cardId.ToString(), isPlay: true);
			Container.Get<UserSettingsService>().Save();
		}

		/// <summary>
		/// Returns false once the quest manager flag is set. Otherwise it is true when features
		/// contains "nature" and a 10349001 unit is on the right, alive or dead. The first "nature"
		/// entry decides, and an empty features collection gives false.
		/// </summary>
		private static bool CheckVoice10349001(BattleEngine engine, JsonCollection features)
		{
			if (!engine.questCommandManager.isPlaySpecialVoice10349001)
			{
				BattleUnit[] all = engine.unitManager.GetAll("right");
				BattleUnit battleUnit = all.FirstOrDefault((BattleUnit i) => i.cardId == 10349001);
				for (int i = 0; i < features.Count; i++)
				{
					if ((string)features[i] != "nature")
					{
						continue;
					}
					if (battleUnit != null)
					{
						return true;
					}
					break;
				}
			}
			return false;
		}

		/// <summary>
		/// True when 10639001 is on the right and any left-side unit has the "skeleton" feature.
		/// Neither side checks isDeath.
		/// </summary>
		private static bool CheckVoice10639001(BattleEngine engine)
		{
			BattleUnit[] all = engine.unitManager.GetAll("right");
			BattleUnit battleUnit = all.FirstOrDefault((BattleUnit i) => i.cardId == 10639001);
			if (battleUnit != null)
			{
				all = engine.unitManager.GetAll("left");
				BattleUnit battleUnit2 = all.FirstOrDefault((BattleUnit i) => i.features.Where((JsonObject j) => (string)j == "skeleton").FirstOrDefault() != null);
				if (battleUnit2 != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when both 10449001 and 10140005 are on the right, regardless of isDeath.
		/// </summary>
		private static bool CheckVoice10449001(BattleEngine engine)
		{
			BattleUnit[] all = engine.unitManager.GetAll("right");
			BattleUnit battleUnit = all.FirstOrDefault((BattleUnit i) => i.cardId == 10449001);
			if (battleUnit != null)
			{
				BattleUnit[] array = all;
				if (array.FirstOrDefault((BattleUnit i) => i.cardId == 10140005) != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Plays the line chosen in m_specialVoiceCardId. Every case in the branches below does the
		/// same thing: it sets the flag named by the id string and plays "v029" for that id.
		/// </summary>
		private static void OnPlaySpecialVoiceBattle(BattleEngine engine)
		{
			if (m_specialVoiceCardId == 0)
			{
				return;
			}
			// If that id's "v029" clip is loaded and still playing, it returns before setting any
			// flag or saving, so the line remains eligible in a later call.
			if (Container.Get<Brirezo.Sound.SoundLoader>().sounds.ContainsKey("CharactersVoice/" + m_specialVoiceCardId + "/v029") && Container.Get<Brirezo.Sound.SoundLoader>().sounds["CharactersVoice/" + m_specialVoiceCardId + "/v029"].gameObject.GetComponent<AudioSource>().isPlaying)
			{
				return;
			}
			int cardId = m_specialVoiceCardId;
			if (cardId == 10850006)
			{
				Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10850006", isPlay: true);
				engine.resources.LoadAndPlayVoice(m_specialVoiceCardId, "v029");
			}
			else if (cardId == 10850007)
			{
				Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10850007", isPlay: true);
				engine.resources.LoadAndPlayVoice(m_specialVoiceCardId, "v029");
			}
			else
			{
				switch (cardId)
				{
				case 10639001:
					Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10639001", isPlay: true);
					engine.resources.LoadAndPlayVoice(m_specialVoiceCardId, "v029");
					break;
				case 10449001:
					Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10449001", isPlay: true);
					engine.resources.LoadAndPlayVoice(m_specialVoiceCardId, "v029");
					break;
				case 10749001:
					Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10749001", isPlay: true);
					engine.resources.LoadAndPlayVoice(m_specialVoiceCardId, "v029");
					break;
				case 10340008:
					Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10340008", isPlay: true);
					engine.resources.LoadAndPlayVoice(m_specialVoiceCardId, "v029");
					break;
				case 10840009:
					Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10840009", isPlay: true);
					engine.resources.LoadAndPlayVoice(m_specialVoiceCardId, "v029");
					break;
				case 10650005:
					Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10650005", isPlay: true);
					engine.resources.LoadAndPlayVoice(m_specialVoiceCardId, "v029");
					break;
				case 10140010:
					Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10140010", isPlay: true);
					engine.resources.LoadAndPlayVoice(m_specialVoiceCardId, "v029");
					break;
				}
			}
			// Persists whatever flag was set above. This is the only Save on this path.
			Container.Get<UserSettingsService>().Save();
		}

		/// <summary>
		/// Coroutine for deck setup. It first waits for both "v019" and "v029" of the card to load.
		/// The choice defaults to "v019". A deck check returning false switches it to "v029", and
		/// only when isSpecialVoice is false and the card is one of the three listed ids. After
		/// Play, it polls each frame until the AudioSource stops, then removes the clip.
		/// </summary>
		public static IEnumerator LoadAndPlayVoice(Card setCard, JsonDictionary deckCards, bool isSpecialVoice)
		{
			yield return Container.Get<SoundService>().Voice.LoadVoiceWait(new int[1] { (int)setCard.cardId }, new string[2] { "v019", "v029" }, null);
			bool specialVoice = true;
			if (!isSpecialVoice)
			{
				switch (setCard.cardId)
				{
				case 10849001L:
					specialVoice = CheckSpecialVoice10849001(setCard.cardId, deckCards, isSpecialVoice);
					break;
				case 10539001L:
					specialVoice = CheckSpecialVoice10539001(setCard.cardId, deckCards, isSpecialVoice);
					break;
				case 10149001L:
					specialVoice = CheckSpecialVoice10149001(setCard.cardId, deckCards, isSpecialVoice);
					break;
				}
			}
			string vkey = null;
			if (specialVoice)
			{
				vkey = "v019";
			}
			else
			{
				vkey = "v029";
			}
			Container.Get<SoundService>().Voice.Play((int)setCard.cardId, vkey, true);
			// If the loader holds no entry under that key, the coroutine neither waits nor removes
			// and ends right after Play.
			if (Container.Get<Brirezo.Sound.SoundLoader>().sounds.ContainsKey("CharactersVoice/" + setCard.cardId + "/" + vkey))
			{
				while (Container.Get<Brirezo.Sound.SoundLoader>().sounds["CharactersVoice/" + setCard.cardId + "/" + vkey].gameObject.GetComponent<AudioSource>().isPlaying)
				{
					yield return null;
				}
				Container.Get<SoundService>().Voice.Remove("CharactersVoice/" + setCard.cardId + "/" + vkey);
			}
		}

		/// <summary>
		/// Returns false, which selects "v029", only when some deck card has a correlation group
		/// named "wag-aiz" whose positions include "student". A mismatched id, a missing "cards"
		/// key or isSpecialVoice set to true all give true.
		/// </summary>
		public static bool CheckSpecialVoice10849001(long cardId, JsonDictionary deckCards, bool isSpecialVoice)
		{
			if (cardId != 10849001 || !deckCards.ContainsKey("cards") || isSpecialVoice)
			{
				return true;
			}
			JsonCollection collection = deckCards["cards"].collection;
			return (JsonDictionary)collection.Where((JsonObject i) => i.dictionary.ContainsKey("correlation") && i.dictionary["correlation"].dictionary.ContainsKey("groups") && i.dictionary["correlation"].dictionary["groups"].collection.Count > 0 && i.dictionary["correlation"].dictionary["groups"].collection.Where((JsonObject j) => j.dictionary.ContainsKey("group_name") && (string)j.dictionary["group_name"] == "wag-aiz" && j.dictionary.ContainsKey("positions") && j.dictionary["positions"].collection.Where((JsonObject k) => (string)k == "student").FirstOrDefault() != null).FirstOrDefault() != null).FirstOrDefault() == null;
		}

		/// <summary>
		/// Returns false when any deck card has base_job_rank of at least 5 and a card_id whose
		/// text contains "105" anywhere. For example, card_id 10539001 with rank 5 matches at index
		/// 0, giving false and so "v029".
		/// </summary>
		public static bool CheckSpecialVoice10539001(long cardId, JsonDictionary deckCards, bool isSpecialVoice)
		{
			if (cardId != 10539001 || !deckCards.ContainsKey("cards") || isSpecialVoice)
			{
				return true;
			}
			return (JsonDictionary)deckCards["cards"].collection.Where((JsonObject i) => i.dictionary.ContainsKey("base_job_rank") && (int)i.dictionary["base_job_rank"] >= 5 && i.dictionary["card_id"].ToString().IndexOf("105") >= 0).FirstOrDefault() == null;
		}

		/// <summary>
		/// Counts deck cards whose "stature" is below 1700 and reads that key on every card.
		/// Example: statures 1650 and 1600 give a count of 2, so the result is true ("v019"). A
		/// single short card gives false ("v029").
		/// </summary>
		public static bool CheckSpecialVoice10149001(long cardId, JsonDictionary deckCards, bool isSpecialVoice)
		{
			if (cardId != 10149001 || !deckCards.ContainsKey("cards") || isSpecialVoice)
			{
				return true;
			}
			JsonCollection collection = deckCards["cards"].collection;
			int shortCardCount = collection.Count((JsonObject i) => (int)i.dictionary["stature"] < 1700);
			if (shortCardCount > 1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Damage-voice variant for a right-side unit. If the 10239001 rule passes and the line has
		/// not been flagged, it plays "v029" and saves the flag. If the line is already flagged, or
		/// the rule fails, "v008" plays when Rules.CanPlayDamageVoice allows it.
		/// </summary>
		public static void LoadAndPlaySpecialVoice10239001(BattleEngine engine, BattleUnit unit, Unit model, int value)
		{
			if (unit.side == "right" && Rules.CanPlaySpecialVoice10239001((int)model.cardId, (int)model.nowLife, (int)model.maxLife, value))
			{
				if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10239001"))
				{
					engine.resources.LoadAndPlayVoice((int)model.cardId, "v029");
					Container.Get<UserSettingsService>().setIsPlaySpecialVoice("10239001", isPlay: true);
					Container.Get<UserSettingsService>().Save();
				}
				else if (unit.side == "right" && Rules.CanPlayDamageVoice((int)model.nowLife, (int)model.maxLife, value))
				{
					engine.resources.LoadAndPlayVoice((int)model.cardId, "v008");
				}
			}
			else if (unit.side == "right" && Rules.CanPlayDamageVoice((int)model.nowLife, (int)model.maxLife, value))
			{
				engine.resources.LoadAndPlayVoice((int)model.cardId, "v008");
			}
		}

		/// <summary>
		/// Does not check any condition itself. It sets the shared id and plays through
		/// OnPlaySpecialVoiceBattle, and the conditions are in CheckSpecialVoice10749001.
		/// </summary>
		public static void LoadAndPlaySpecialVoice10749001(BattleEngine engine)
		{
			m_specialVoiceCardId = 10749001;
			OnPlaySpecialVoiceBattle(engine);
		}

		/// <summary>
		/// True when cardId is 10130003 or 10149001, flag "10749001" is unset, and a right-side
		/// 10749001 is not dead and has nowLife above 0.
		/// </summary>
		public static bool CheckSpecialVoice10749001(BattleEngine engine, int cardId)
		{
			if (cardId == 10130003 || cardId == 10149001)
			{
				if (!Container.Get<UserSettingsService>().getIsPlaySpecialVoice("10749001"))
				{
					BattleUnit[] all = engine.unitManager.GetAll("right");
					BattleUnit battleUnit = all.FirstOrDefault((BattleUnit i) => i.cardId == 10749001 && !i.model.isDeath);
					if (battleUnit != null && battleUnit.model.nowLife > 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when a living 10850006 lists "v029" and a living 10850007 or 10340008 is on the
		/// right.
		/// </summary>
		private static bool CheckVoice10850006(BattleEngine engine, JsonDictionary voices)
		{
			BattleUnit[] all = engine.unitManager.GetAll("right");
			BattleUnit battleUnit = all.FirstOrDefault((BattleUnit i) => i.cardId == 10850006 && !i.model.isDeath);
			if (battleUnit != null)
			{
				string key = battleUnit.cardId.ToString();
				if (!voices.ContainsKey(key))
				{
					return false;
				}
				JsonCollection collection = voices[key].collection;
				if (collection.Where((JsonObject i) => (string)i == "v029").FirstOrDefault() != null)
				{
					BattleUnit[] array = all;
					if (array.Where((BattleUnit i) => (i.cardId == 10850007 && !i.model.isDeath) || (i.cardId == 10340008 && !i.model.isDeath)).FirstOrDefault() != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when a living 10850007 lists "v029" and a living 10850006 is on the right.
		/// </summary>
		private static bool CheckVoice10850007(BattleEngine engine, JsonDictionary voices)
		{
			BattleUnit[] all = engine.unitManager.GetAll("right");
			BattleUnit battleUnit = all.FirstOrDefault((BattleUnit i) => i.cardId == 10850007 && !i.model.isDeath);
			if (battleUnit != null)
			{
				string key = battleUnit.cardId.ToString();
				if (!voices.ContainsKey(key))
				{
					return false;
				}
				JsonCollection collection = voices[key].collection;
				if (collection.Where((JsonObject i) => (string)i == "v029").FirstOrDefault() != null)
				{
					BattleUnit[] array = all;
					if (array.Where((BattleUnit i) => i.cardId == 10850006 && !i.model.isDeath).FirstOrDefault() != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when a living 10340008 lists "v029" and a living 10850006 or 10850007 is on the
		/// right. It is last in the chain, so it plays only after the flags of the earlier members
		/// of its group are set.
		/// </summary>
		private static bool CheckVoice10340008(BattleEngine engine, JsonDictionary voices)
		{
			BattleUnit[] all = engine.unitManager.GetAll("right");
			BattleUnit battleUnit = all.FirstOrDefault((BattleUnit i) => i.cardId == 10340008 && !i.model.isDeath);
			if (battleUnit != null)
			{
				string key = battleUnit.cardId.ToString();
				if (!voices.ContainsKey(key))
				{
					return false;
				}
				JsonCollection collection = voices[key].collection;
				if (collection.Where((JsonObject i) => (string)i == "v029").FirstOrDefault() != null)
				{
					BattleUnit[] array = all;
					if (array.Where((BattleUnit i) => (i.cardId == 10850006 && !i.model.isDeath) || (i.cardId == 10850007 && !i.model.isDeath)).FirstOrDefault() != null)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
