/*
 * Groups loaded sounds by category and drives loading through a SoundLoader taken from the DI
 * container. Load and LoadWait turn keys into paths through the subclass's GetPath. The voice
 * loaders build paths from card ids and voice names through SoundHelper. The callback forms end in
 * SoundLoader.Load, and the Wait forms return the loader's Coroutine so a caller can yield on it.
 * The volume and Mute setters store the value, then push it into the matching wrappers in
 * m_loader.sounds, which are chosen by a substring of each key.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;
using Or;
using Or.Serialization;
using Brirezo.Services;
using Brirezo.Helpers;

namespace Brirezo.Sound
{
	public abstract class Sound
	{
		/// <summary>
		/// The value reaches only wrappers already loaded. Sounds loaded later take their volume
		/// from settings in SoundLoader.OnLoaded and SoundWrapper.Start.
		/// </summary>
		public float seVolume
		{
			set
			{
				m_seVolume = value;
				ApplyToSe((SoundWrapper sound) => {
					sound.Volume = m_seVolume;
				});
			}

			get { return m_seVolume; }
		}

		public float bgmVolume
		{
			set
			{
				m_bgmVolume = value;
				ApplyToBgm((SoundWrapper sound) => {
					sound.Volume = m_bgmVolume;
				});
			}

			get { return m_bgmVolume; }
		}

		public float voiceVolume
		{
			set
			{
				m_voiceVolume = value;
				ApplyToVoice((SoundWrapper sound) => {
					sound.Volume = m_voiceVolume;
				});
			}
			get { return m_voiceVolume; }
		}


		/// <summary>
		/// Setting true zeroes Volume on every loaded wrapper. Setting false only records the flag,
		/// so each wrapper keeps Volume 0 until a volume setter writes it again.
		/// </summary>
		public bool Mute
		{
			set
			{
				m_mute = value;
				if (m_mute == true) {
					ApplyToAll((SoundWrapper sound) =>
					{
						sound.Volume = 0f;
					});
				}
			}

			get { return m_mute; }
		}

		protected SoundLoader m_loader;
		private float m_seVolume = 1f;
		private float m_bgmVolume = 1f;
		private float m_voiceVolume = 1f;
		private bool m_mute = false;
		/// <summary>
		/// This is the number of numbered voices requested per character by LoadCardVoiceAll and
		/// the fairy loaders. With 20, the names run from v001 to v020.
		/// </summary>
		private int m_maxVoiceCount = 20;

		public Sound()
		{
			m_loader = Or.DI.Container.Get<SoundLoader>();
		}

		public void Load(string key, System.Action callback = null)
		{
			Load(new string[]{ key }, callback);
		}

		/// <summary>
		/// Keys go through GetPath before loading, so the loader only ever sees full paths.
		/// </summary>
		public void Load(string[] keys, System.Action callback = null)
		{
			string[] paths = keys
				.Select(i => GetPath(i))
				.ToArray();

			LoadAtPath(paths, callback);
		}

		public Coroutine LoadWait(string key)
		{
			return LoadWait(new string[] { key });
		}

		public Coroutine LoadWait(string[] keys)
		{
			string[] paths = keys
				.Select(i => GetPath(i))
				.ToArray();

			return m_loader.LoadWait(paths);
		}

		public Coroutine LoadAtPath(string path)
		{
			return LoadAtPath(new string[]{  path });
		}

		public Coroutine LoadAtPath(string[] paths)
		{
			return m_loader.LoadWait(paths);
		}

		public void LoadAtPath(string path, System.Action callback)
		{
			LoadAtPath(new string[] { path }, callback);
		}

		public void LoadAtPath(string[] paths, System.Action callback)
		{
			m_loader.Load(paths, callback);
		}

		public void LoadVoice(int[] cardIds, string[] voiceNames, System.Action callback = null)
		{
			// The array holds every card/voice pair, filled card by card. For example, cardIds
			// {1,2} with names {a,b} gives (1,a),(1,b),(2,a),(2,b).
			string[] paths = new string[cardIds.Length * voiceNames.Length];
			int cnt = 0;
			for (int i = 0; i < cardIds.Length; ++i) {
				for (int j = 0; j < voiceNames.Length; ++j) {
					paths[cnt] = SoundHelper.GetCharaVoicePath(cardIds[i].ToString(), voiceNames[j]);
					cnt++;
				}
			}
			m_loader.Load(paths, callback);
		}

		public Coroutine LoadVoiceWait(int[] cardIds, string[] voiceNames, System.Action callback = null)
		{
			string[] paths = new string[cardIds.Length * voiceNames.Length];
			int cnt = 0;
			for (int i = 0; i < cardIds.Length; ++i) {
				for (int j = 0; j < voiceNames.Length; ++j) {
					paths[cnt] = SoundHelper.GetCharaVoicePath(cardIds[i].ToString(), voiceNames[j]);
					cnt++;
				}
			}
			return m_loader.LoadWait(paths);
		}

		public Coroutine LoadFairyVoiceWait(string[] voiceNames, System.Action callback = null)
		{
			string[] paths = new string[voiceNames.Length];
			for (int i = 0; i < voiceNames.Length; ++i) {
				paths[i] = SoundHelper.GetCharaVoicePath("fairy", voiceNames[i]);
			}
			return m_loader.LoadWait(paths);
		}

		public void LoadCardVoiceAll(int[] cardIds, System.Action callback = null)
		{
			// 全ボイスサイズ格納
			string[] paths = new string[cardIds.Length * m_maxVoiceCount];
			int cnt = 0;
			for (int i = 0; i < cardIds.Length; ++i) {
				// One-digit numbers get "v00" and two-digit ones get "v0", so 7 becomes v007 and
				// 12 becomes v012.
				for (int j = 1; j <= m_maxVoiceCount; ++j) {
					if (j >= 1 && j < 10) {
						// For j == 7, a card id whose decimal text contains 106 or 107 gets v107
						// in place of v007.
						if (j == 7 && // res/9/CharactersVoice/20106004.v107.mp3がバグってるので
							(cardIds[i].ToString().IndexOf("106") >= 0 ||
							cardIds[i].ToString().IndexOf("107") >= 0)) {
							paths [cnt] = SoundHelper.GetCharaVoicePath (cardIds [i].ToString (), "v107");
						}
						else {
							paths[cnt] = SoundHelper.GetCharaVoicePath(cardIds[i].ToString(), "v00" + j);
						}
					}
					else {
						paths[cnt] = SoundHelper.GetCharaVoicePath(cardIds[i].ToString(), "v0" + j);
					}
					cnt++;
				}
			}
			m_loader.Load(paths, callback);
		}

		public Coroutine LoadCardVoiceAllWait(JsonDictionary card, System.Action callback = null)
		{
			int cardId = (int)card["card_id"];
			// One path is built per name in the card's voices array, so only the listed voices
			// load, not a fixed v001..v020 range.
			string[] paths = ((JsonCollection)card["voices"]).ConvertAll((JsonObject i) => {
				return SoundHelper.GetCharaVoicePath(cardId, (string)i);
			}).ToArray();
			return m_loader.LoadWait(paths);
		}

		public void LoadFairyVoiceAll(System.Action callback = null)
		{
			// The fairy list covers v001..v020.
			string[] paths = new string[m_maxVoiceCount];
			// 妖精レーダー関係で使う妖精ボイス格納
			for (int j = 1; j <= m_maxVoiceCount; ++j) {
				if (j >= 1 && j < 10) {
					// j starts at 1, so slot j - 1 keeps the array zero-based: v001 lands in
					// paths[0].
					paths[j - 1] = SoundHelper.GetCharaVoicePath("fairy", "v00" + j);
				} else {
					paths[j - 1] = SoundHelper.GetCharaVoicePath("fairy", "v0" + j);
				}
			}
			m_loader.Load(paths, callback);
		}

		public Coroutine LoadFairyVoiceAllWait(System.Action callback = null)
		{
			string[] paths = new string[m_maxVoiceCount];
			// 妖精レーダー関係で使う妖精ボイス格納
			for (int j = 1; j <= m_maxVoiceCount; ++j) {
				if (j >= 1 && j < 10) {
					paths[j - 1] = SoundHelper.GetCharaVoicePath("fairy", "v00" + j);
				} else {
					paths[j - 1] = SoundHelper.GetCharaVoicePath("fairy", "v0" + j);
				}
			}
			return m_loader.LoadWait(paths);
		}

		protected void ApplyToAll(System.Action<SoundWrapper> onApply)
		{
			var sounds = m_loader.sounds;
			foreach(var i in sounds)
			{
				onApply(i.Value);
			}
		}

		protected void ApplyToBgm(System.Action<SoundWrapper> onApply)
		{
			var sounds = m_loader.sounds;
			foreach(var i in sounds)
			{
				// Only a match at index 1 or later counts, because the test is > 0.
				if(i.Key.IndexOf("BGM") > 0)
				{
					onApply(i.Value);
				}
			}
		}

		protected void ApplyToSe(System.Action<SoundWrapper> onApply)
		{
			var sounds = m_loader.sounds;
			foreach(var i in sounds)
			{
				if(i.Key.IndexOf("SE") > 0)
				{
					onApply(i.Value);
				}
			}
		}

		protected void ApplyToVoice(System.Action<SoundWrapper> onApply)
		{
			var sounds = m_loader.sounds;
			foreach(var i in sounds)
			{
				// Characters voiceも考慮
				if(i.Key.IndexOf("CharactersVoice") >= 0)
				{
					onApply(i.Value);
				}
			}
		}

		protected abstract string GetPath(string key);

		private int GetMuteMagni()
		{
			return 0;
		}

		public void Remove(string key)
		{
			var path = GetPath(key);
			if(string.IsNullOrEmpty(path)) return;

			// The path is cut at its first '.', the same cut SoundLoader.GetKey makes, so a/b.mp3
			// is removed under the key a/b.
			var name = path.Split(new char[]{ '.' }).FirstOrDefault();
			m_loader.Remove(name);
		}
	}
}
