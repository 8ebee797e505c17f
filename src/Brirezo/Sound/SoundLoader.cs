/*
 * Loads audio clips as bundle assets and keeps one AudioSource plus SoundWrapper GameObject per
 * clip under this component, keyed by the path up to its first '.'. Every load goes through
 * CreateRequest, which skips keys already requested, then hands the batch to a ParallelRequest.
 * OnLoaded builds the object when a clip arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using Brirezo.Services;
using Brirezo.Helpers;
using Or;

namespace Brirezo.Sound
{
	public class SoundLoader : MonoBehaviour
	{
		public Dictionary<string, SoundWrapper> sounds
		{
			get
			{
				return m_sounds;
			}
		}

		private Dictionary<string, SoundWrapper> m_sounds = new Dictionary<string, SoundWrapper>();
		/// <summary>
		/// A key is added here when the request is made, before the clip arrives. If OnLoaded gets
		/// a null clip, the key stays here without a sounds entry, and later loads of that path are
		/// skipped.
		/// </summary>
		private List<string> m_loadedKeys = new List<string>();

		public void Load(string path, System.Action callback = null)
		{
			var req = new ParallelRequest();
			CreateRequest(req, path);
			req.Request(() => {
				if(callback != null)
				{
					callback();
				}
			});
		}

		public void Load(string[] paths, System.Action callback = null)
		{
			var req = new ParallelRequest();
			CreateRequest(req, paths);
			req.Request(() => {
				if(callback != null)
				{
					callback();
				}
			});
		}

		public Coroutine LoadWait(string path)
		{
			var req = new ParallelRequest();
			CreateRequest(req, path);
			return req.RequestWait(null);
		}

		public Coroutine LoadWait(string[] paths)
		{
			var req = new ParallelRequest();
			CreateRequest(req, paths);
			return req.RequestWait(null);
		}

		private void OnLoaded(string path, AudioClip clip)
		{
			if(clip == null) return;

			var key = GetKey(path);
			var go = new GameObject(key);
			go.transform.parent = transform;

			var source = go.AddComponent<AudioSource>();
			source.playOnAwake = false;
			source.clip = clip;

			var wrapper = go.AddComponent<SoundWrapper>() as SoundWrapper;

			// Add throws on a duplicate key, but CreateRequest's key check keeps a key from being
			// requested twice.
			sounds.Add(key, wrapper);

			var settings = Or.DI.Container.Get<UserSettingsService>();
			// Mute wins over category. The name tests run in order BGM, SE, CharactersVoice, and a
			// name matching none keeps the default volume.
			if (settings.mute) {
				source.volume = 0.0f;
				wrapper.Volume = 0.0f;
			} else if (go.name.ToString().IndexOf ("BGM") >= 0) {
				source.volume = (float)settings.bgmVolume;
				wrapper.Volume = (float)settings.bgmVolume;
			} else if (go.name.ToString().IndexOf ("SE") >= 0) {
				source.volume = (float)settings.seVolume;
				wrapper.Volume = (float)settings.seVolume;
			} else if (go.name.ToString().IndexOf ("CharactersVoice") >= 0) {
				source.volume = (float)settings.voiceVolume;
				wrapper.Volume = (float)settings.voiceVolume;
			}
		}



		public void Remove(string key)
		{
			if(string.IsNullOrEmpty(key) || sounds.ContainsKey(key) == false) return;

			GameObject.Destroy(sounds[key].gameObject);
			sounds.Remove(key);
			m_loadedKeys.Remove(key);
		}

		public void RemoveAll()
		{
			// The keys are copied to an array first because Remove shrinks m_loadedKeys while the
			// loop runs.
			var keys = m_loadedKeys.ToArray();
			foreach(var key in keys)
			{
				Remove(key);
			}
		}

		private void CreateRequest(ParallelRequest req, string path)
		{
			var key = GetKey(path);

			if(m_loadedKeys.Contains(key) == false)
			{
				m_loadedKeys.Add(key);
				req.LoadBundleAssetAsync<AudioClip>(path, OnLoaded, true);
			}
		}

		private void CreateRequest(ParallelRequest req, string[] paths)
		{
			System.Array.ForEach(paths, (i) => {
				CreateRequest(req, i);
			});
		}

		private static string GetKey(string path)
		{
			// Empty pieces are dropped, so the key is the first non-empty piece:
			// "res/BGM/title.mp3" becomes "res/BGM/title".
			var split = path.Split(new string[]{ "." },
				System.StringSplitOptions.RemoveEmptyEntries );
			return split[0];
		}

	}
}
