/*
 * Queues asset bundle URIs and loads them through one parallel request, puts loaded textures into
 * the sprite cache, and loads then plays sound effects and voices while tracking which keys it has
 * loaded. AddLoadUri writes each new URI into both the pending map and the loaded map. Load or
 * LoadWait turns the pending map into a ParallelRequest and empties it, so a URI is requested once
 * unless Cleanup drops it. The loaded map outlives the request: the texture callbacks read frames,
 * loop and unloadable from it, and Cleanup removes only entries marked unloadable. Sound and voice
 * keys are kept in lists so repeat plays skip the load and UnloadAllBattleSounds can remove them.
 */
namespace Brirezo.Talk
{
	using Brirezo.Components;
	using Brirezo.Helpers;
	using Brirezo.Services;
	using Or.DI;
	using Or.UI;
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class TalkResourceLoader : MonoBehaviour
	{
		/// <summary>
		/// True while URIs added by AddLoadUri are waiting for the next Load or LoadWait.
		/// </summary>
		public bool existsAsyncLoadInfo
		{
			get { return m_loadableInfos.Count > 0; }
		}

		/// <summary>
		/// Keys whose load has been started; a later play of the same key calls its callback
		/// without loading again, and UnloadAllBattleSounds removes each one from the sound service
		/// and empties the list.
		/// </summary>
		private List<string> m_loadedSoundKeys = new List<string>();
		private List<string> m_loadedVoiceKeys = new List<string>();

		/// <summary>
		/// Pending entries only; cleared each time a request is built from them.
		/// </summary>
		protected Dictionary<string, LoadInfo> m_loadableInfos = new Dictionary<string, LoadInfo>();
		/// <summary>
		/// Every entry ever added and not yet dropped by Cleanup; it blocks duplicate adds and
		/// supplies settings to the texture callbacks after loading.
		/// </summary>
		protected Dictionary<string, LoadInfo> m_loadedInfos = new Dictionary<string, LoadInfo>();

		/// <summary>
		/// Set to true the first time settings show mute or a volume of zero or less; from then on
		/// the play methods return at once without reading settings, and nothing in this class sets
		/// them back to false.
		/// </summary>
		private bool isSeMute =false;
		private bool isVoiceMute = false;

		public LWFPlayer effectPrefab;

		protected enum LoadType
		{
			BUNDLE,
			EXTERNAL,
			EXTERNAL_PALETTE,
		}

		/// <summary>
		/// Per-URI load settings; the two-argument constructor leaves frames and loop at 0.
		/// </summary>
		protected class LoadInfo
		{
			public readonly LoadType type;
			public readonly int frames;
			public readonly int loop;
			public readonly bool unloadable;

			public LoadInfo(LoadType type, bool unloadable)
			{
				this.type = type;
				this.unloadable = unloadable;
			}

			public LoadInfo(LoadType type, int frames, int loop, bool unloadable)
			{
				this.type = type;
				this.frames = frames;
				this.loop = loop;
				this.unloadable = unloadable;
			}
		}

		/// <summary>
		/// 読み込み済み情報をクリアする.
		/// </summary>
		public void Cleanup()
		{
			SpriteCacheService spriteCache = Or.DI.Container.Get<SpriteCacheService>();

			// Every sprite is removed from the cache with the false argument, while only
			// unloadable entries leave m_loadedInfos below, so entries not marked unloadable stay
			// and AddLoadUri keeps ignoring those URIs.
			spriteCache.RemoveAll(false);

			// Keys are collected first because removing from a Dictionary while enumerating its
			// Keys throws InvalidOperationException.
			List<string> unloadableInfos = new List<string>();

			foreach (string uri in m_loadedInfos.Keys)
			{
				if (m_loadedInfos[uri].unloadable)
				{
					unloadableInfos.Add(uri);
				}
			}

			unloadableInfos.ForEach((string i) => { m_loadedInfos.Remove(i); });
		}

		/// <summary>
		/// 読み込みURI情報を追加.
		/// </summary>
		/// <param name="uri">URI.</param>
		public void AddLoadUri(string uri, bool unloadable)
		{
			// A URI already known is ignored, so it is neither queued again nor passed to
			// Dictionary.Add, which would throw on a duplicate key.
			if (m_loadedInfos.ContainsKey(uri))
			{
				return;
			}
			var info = new LoadInfo(LoadType.BUNDLE, unloadable);
			m_loadedInfos.Add(uri, info);
			m_loadableInfos.Add(uri, info);
		}

		/// <summary>
		/// データを読み込む.
		/// </summary>
		/// <param name="onDone">読み込み終了コールバック.</param>
		public void Load(ParallelRequest.OnDone onDone = null)
		{
			// The request is built from the pending map before it is cleared; URIs added while
			// this load runs go into the next request.
			var request = CreateRequest(m_loadableInfos);
			m_loadableInfos.Clear();
			request.Request(() =>
			{
				if (onDone != null)
				{
					onDone();
				}
			});
		}

		public Coroutine LoadWait()
		{
			var request = CreateRequest(m_loadableInfos);
			m_loadableInfos.Clear();
			return request.RequestWait();
		}

		private ParallelRequest CreateRequest(Dictionary<string, LoadInfo> infos)
		{
			var request = new ParallelRequest();
			foreach (var uri in infos.Keys)
			{
				var info = infos[uri];
				switch (info.type)
				{
				case LoadType.BUNDLE:
					// The bundle name is the URI up to its last slash, e.g. "a/b/c" loads bundle
					// "a/b"; a URI with no slash gives index -1 and Substring throws
					// ArgumentOutOfRangeException.
					request.LoadBundleAsync(uri.Substring(0, uri.LastIndexOf("/")));
					break;
				case LoadType.EXTERNAL:
					request.LoadExternal<Texture2D>(uri, (string path, Texture2D texture) => { OnLoadedTexture2D(path, texture); });
					break;
				case LoadType.EXTERNAL_PALETTE:
					request.LoadExternal<PaletteImageTexture>(uri, (string path, PaletteImageTexture texture) => { OnLoadedPaletteImageTexture(path, texture); });
					break;
				}
			}
			return request;
		}

		private void OnLoadedPaletteImageTexture(string path, PaletteImageTexture asset)
		{
			// The lookup key is the loaded path from its first "/img" onward, e.g.
			// "root/img/x.png" becomes "/img/x.png"; it must match the URI given to AddLoadUri or
			// the dictionary indexer throws KeyNotFoundException.
			var uri = path.Substring(path.IndexOf("/img"));
			var info = m_loadedInfos[uri];
			Or.DI.Container.Get<SpriteCacheService>().Add(
				uri,
				info.frames,
				info.loop,
				info.unloadable,
				asset
			);
		}

		private void OnLoadedTexture2D(string path, Texture2D asset)
		{
			// Same key rule as OnLoadedPaletteImageTexture.
			var uri = path.Substring(path.IndexOf("/img"));
			var info = m_loadedInfos[uri];
			Or.DI.Container.Get<SpriteCacheService>().Add(
				uri,
				info.frames,
				info.loop,
				info.unloadable,
				asset
			);
		}

		public void LoadAndPlaySound(string key)
		{
			if (isSeMute)
			{
				return;
			}
			UserSettingsService settingSrv = Or.DI.Container.Get<UserSettingsService>();
			if (settingSrv.mute || settingSrv.seVolume <= 0)
			{
				isSeMute = true;
				return;
			}

			// The callback plays the sound after it loads, or runs at once when the key was loaded
			// before.
			LoadSound(key, () =>
			{
				Or.DI.Container.Get<SoundService>().Se.Play(key);
			});
		}

		public void LoadAndPlayVoice(int cardId, string key)
		{
			if (isVoiceMute)
			{
				return;
			}
			UserSettingsService settingSrv = Or.DI.Container.Get<UserSettingsService>();
			if (settingSrv.mute || settingSrv.voiceVolume <= 0)
			{
				isVoiceMute = true;
				return;
			}
			LoadVoice(cardId, key, () =>
			{
				Or.DI.Container.Get<SoundService>().Voice.Play(cardId, key);
			});
		}

		public void UnloadAllBattleSounds()
		{
			var soundService = Or.DI.Container.Get<SoundService>();
			var seSound = soundService.Se;
			m_loadedSoundKeys.ForEach((string i) => { seSound.Remove(i); });
			m_loadedSoundKeys.Clear();

			var voiceSound = soundService.Voice;
			m_loadedVoiceKeys.ForEach((string i) => { ((Brirezo.Sound.Sound) voiceSound).Remove(i); });
			m_loadedVoiceKeys.Clear();
		}

		/// <summary>
		/// The key is recorded before the load starts, so a second call made while the first load
		/// is still running goes straight to its callback.
		/// </summary>
		private void LoadSound(string key, System.Action callback = null)
		{
			if (m_loadedSoundKeys.Contains(key))
			{
				if (callback != null)
				{
					callback();
				}
				return;
			}
			m_loadedSoundKeys.Add(key);
			Or.DI.Container.Get<SoundService>().Se.Load(key, callback);
		}

		private void LoadVoice(int cardId, string voiceName, System.Action callback = null)
		{
			// Voices are tracked by the path built from card id and voice name, so the same name
			// for two cards is loaded and removed separately.
			string key = SoundHelper.GetCharaVoicePath(cardId, voiceName);

			if (m_loadedVoiceKeys.Contains(key))
			{
				if (callback != null)
				{
					callback();
				}
				return;
			}
			m_loadedVoiceKeys.Add(key);
			Or.DI.Container.Get<SoundService>().Voice.LoadAtPath(key, callback);
		}
	}
}
