/*
 * Plays loaded character and fairy voices through the loader's wrappers, matched by the path up to
 * the first '.'. Each play ducks the BGM and unducks it in onFinish. GetPath yields null, so the
 * inherited key-based Remove returns without removing anything.
 */
using UnityEngine;
using System.Collections.Generic;
using Brirezo.Services;
using Or;
using UniLinq;
using Brirezo.Helpers;

namespace Brirezo.Sound
{
	public class Voice : Sound
	{
		public Voice() : base()
		{

		}

		protected override string GetPath(string key)
		{
			return null;
		}

		// mp3が読み込まれているかを返す
		public bool isLoadVoice(int cardId, string key = "")
		{
			// The path is cut at its first '.' so it matches the loader's dictionary key.
			var keys = SoundHelper.GetCharaVoicePath(cardId.ToString(), key).Split(new string[]{ "." },
				System.StringSplitOptions.RemoveEmptyEntries );
			if (m_loader.sounds.ContainsKey (keys [0]) == false) {
				return false;
			}
			return true;
		}

		// キャラのボイスを再生(BGMはダッキングする)
		public void Play(int cardId, string key = "", bool once = true)
		{
			var service = Or.DI.Container.Get<SoundService>();
			var keys = SoundHelper.GetCharaVoicePath(cardId.ToString(), key).Split(new string[]{ "." },
				System.StringSplitOptions.RemoveEmptyEntries );

			if (m_loader.sounds.ContainsKey (keys [0]) == false) {
				// A voice that is not loaded is skipped silently. BGM is not ducked.
				return;
			}

			// BGM Ducking.
			service.Bgm.Duck();
			
			SoundWrapper wrapper = m_loader.sounds[keys[0]];
			// onFinish runs when a non-looping voice ends or when it is stopped. Passing once =
			// false loops the voice, so the unduck waits for Stop.
			System.Action onFinish = () => {
				service.Bgm.UnDuck();
			};
			wrapper.Play(once, 0f, 0f, onFinish);
		}

		// 妖精レーダー内の妖精ボイスを再生(BGMはダッキングする)
		public void PlayFairy(string key, bool once = true)
		{
			var service = Or.DI.Container.Get<SoundService>();
			var keys = SoundHelper.GetCharaVoicePath("fairy", key).Split(new string[]{ "." },
				System.StringSplitOptions.RemoveEmptyEntries );

			if (m_loader.sounds.ContainsKey (keys [0]) == false) {
				return;
			}
			// A key rejected by Brirezo.Exclusion.iOS.Voice.CheckVoice is not played.
			if (!Brirezo.Exclusion.iOS.Voice.CheckVoice(keys[0])) {
				return;
			}

			// BGM Ducking.
			service.Bgm.Duck();

			SoundWrapper wrapper = m_loader.sounds[keys[0]];
			System.Action onFinish = () => {
				service.Bgm.UnDuck();
			};
			wrapper.Play(once, 0f, 0f, onFinish);
		}

		// 全キャラボイスを停止する
		public void Stop()
		{
			ApplyToAll((SoundWrapper wrapper) => { 
				if(wrapper.name.ToString().IndexOf("CharactersVoice") >= 0) { wrapper.Stop(); }
			});
		}


		// シーン上の全てのボイスを止める
		public void StopAll()
		{
			ApplyToAll((SoundWrapper wrapper) => {
				// This stops every loaded wrapper, BGM and SE included, not only voices.
				wrapper.Stop ();
			});
		}

		public void Remove(int[] cardIds)
		{
		}
			

		// 再生中でないロード済みの全ボイスを解放
		public void RemoveAll()
		{
			// The keys are snapshotted because m_loader.Remove changes the dictionary during the
			// loop.
			string[] voiceKeys = m_loader.sounds.Keys.Where(i => i.IndexOf("CharactersVoice") >= 0).ToArray();
			foreach (string key in voiceKeys) {
				if (m_loader.sounds [key].gameObject.GetComponent<AudioSource> ().isPlaying == false) {
					m_loader.Remove (key);
				}
			}

		}

	}



}
