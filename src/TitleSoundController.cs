/*
 * Plays one of several title songs, each on its own AudioSource, and lights only the indicator for
 * the selected index. Init reads the saved index, numbers each button by its position in
 * btn_active and subscribes OnClick. A click saves the new index to user settings, applies mute
 * and volume to that source, and restarts playback. The index is used directly on bgm and
 * btn_lights, so both need at least as many entries as btn_active.
 */
using UnityEngine;
using Or.DI;
using Brirezo.Services;
using Brirezo.Core;
using UnityEngine.UI;
using UniRx;
using DI = Or.DI;

public class TitleSoundController : MonoBehaviour {

	public AudioSource[] bgm;
	public GameObject[] btn_lights;
	public Button[] btn_active;
	private int m_songID;
	public CanvasGroup btnsetRoot;

	public void Init(){
		UserSettingsService settings = DI.Container.Get<UserSettingsService>();
		this.m_songID = settings.opThemeSong;

		// Only the selected source gets mute and volume; switching songs later applies them to
		// the new source.
		this.bgm[this.m_songID].mute = settings.mute;
		this.bgm[this.m_songID].volume = (float)settings.bgmVolume;

		int i = 0;
		foreach( Button b in this.btn_active )
		{
			b.GetComponent<TitleSoundButton> ().setSongID(i);
			b.GetComponent<TitleSoundButton> ().ButtonClickEvent += this.OnClick;
			b.onClick.AddListener (b.GetComponent<TitleSoundButton> ().OnClick);
			i++;
		}

		this.setButtonLights ();

	}

	public void TitleSoundFinish(){
		this.titleBGMstop ();
		this.btnsetRoot.blocksRaycasts = false;
	}

	//曲を再生
	public void titleBGMplay(){
		// Stopping every local source and the shared service BGM first ensures only the selected
		// song is heard.
		this.titleBGMstop ();
		DI.Container.Get<SoundService> ().Bgm.Stop ();
		this.bgm [this.m_songID].Play ();
		this.setButtonLights ();

	}

	//曲を停止
	public void titleBGMstop(){
		foreach (AudioSource b in this.bgm) {
			b.Stop();
		}
	}

	public void setButtonLights(){
		int i = 0;
		i = 0;
		// Example: with m_songID 2 and four lights, only the third light is active.
		foreach( GameObject l in this.btn_lights )
		{
			bool active = false;
			if (this.m_songID == i) {
				active = true;
			}
			l.SetActive(active);
			i++;
		}
	}

	//---------ボタン押したら-------//
	public void OnClick(int _songID)
	{
		this.m_songID = _songID;
		UserSettingsService settings = DI.Container.Get<UserSettingsService>();

		settings.opThemeSong = this.m_songID;
		this.bgm[this.m_songID].mute = settings.mute;
		this.bgm[this.m_songID].volume = (float)settings.bgmVolume;

		this.titleBGMplay ();
	}
}
