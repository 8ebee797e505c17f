/*
 * Runs the options popup. It connects the volume sliders and the mute and power-save toggles to
 * the user settings service, and when the user status has effect 501, it shows the BGM player
 * entry that opens BgmPlayerPopupAction. Volume and mute changes are applied at once, while power
 * save is read from its toggle and saved only on close. Turning mute off reloads and restarts the
 * sound, and OnBgmPlayerMenuChange re-reads the status to refresh the BGM button sprite.
 */
using System;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Models;
using UniRx;
using UnityEngine;
using Or.DI;
using System.Collections;

namespace Brirezo.Views
{
  public class OptionAction : Brirezo.Core.Action<OptionView>
  {
    UserStatus m_status;

    void OnViewAdd()
    {
      m_status = engine.user.status;

      view.header.backButton.interactable = true;
      view.header.closeButton.interactable = true;
      view.header.backButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
      view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());

      view.bgmSlider.onValueChanged.AsObservable().Subscribe(value => OnValueChangedBgm(value));
      view.voiceSlider.onValueChanged.AsObservable().Subscribe(value => OnValueChangedVoice(value));
      view.effectSlider.onValueChanged.AsObservable().Subscribe(value => OnValueChangedEffect(value));
      view.muteOnToggle.onValueChanged.AsObservable().Subscribe(value => OnValueChangedMute(value));
      var settings = Container.Get<UserSettingsService>();
      // The stored volumes are assigned after subscribing, so the handlers update the percentage
      // texts, because a Slider raises onValueChanged when its value changes.
      view.bgmSlider.value = settings.bgmVolume;
      view.voiceSlider.value = settings.voiceVolume;
      view.effectSlider.value = settings.seVolume;
      ToggleChange();

      // サウンドトラッキング機能関連
      if (CheckItemSoundTrack()) {
        view.Scroll.enabled = true;
        view.BgmPlayerItem.gameObject.SetActive(true);
        // The BGM button gets its enabled sprite only when a BGM is stored; otherwise it keeps the
        // sprite set in the view.
        if(m_status.bgm != string.Empty && m_status.bgm != null) {
          view.BgmPlayerButtonImage.sprite = view.BgmPlayerButtonEnabledImage;
        }
        view.BgmPlayerButton.OnClickAsObservable().Subscribe(_ => OnClickBgmPlayerButton());
      } else {
        view.Scroll.enabled = false;
        Destroy(view.ScrollBrinker);
        view.BgmPlayerItem.gameObject.SetActive(false);
      }
    }

    /// ボタンの種類
    private void ToggleChange()
    {
      var settings = Container.Get<UserSettingsService>();
      // Each pair is set explicitly so that exactly one toggle of the pair is on.
      if (settings.mute) {
        view.muteOnToggle.isOn = true;
        view.muteOffToggle.isOn = false;
      } else {
        view.muteOnToggle.isOn = false;
        view.muteOffToggle.isOn = true;
      }

      if (settings.powerSave) {
        view.powerSaveOnToggle.isOn = true;
        view.powerSaveOffToggle.isOn = false;
      } else {
        view.powerSaveOnToggle.isOn = false;
        view.powerSaveOffToggle.isOn = true;
      }
    }

    /// 閉じるボタンを押した時の処理
    private void OnClickCloseButton()
    {
      var settings = Container.Get<UserSettingsService>();
      // Volumes and mute were already applied as they changed; only power save is copied here
      // before saving.
      settings.powerSave = view.powerSaveOnToggle.isOn;
      settings.Save();

      RemoveSelf();
    }

    /// スライドバーが動く
    private void OnValueChangedBgm(float value)
    {
      var settings = Container.Get<UserSettingsService>();
      // The slider value is rounded to a whole percent for both the label and the setting: 42.6
      // shows "43%" and stores 43.
      view.bgmText.text = string.Format("{0:0}%", value);
      settings.bgmVolume = Convert.ToUInt32(value);
      settings.ApplySettings();
    }

    /// スライドバーが動く
    private void OnValueChangedVoice(float value)
    {
      var settings = Container.Get<UserSettingsService>();
      view.voiceText.text = string.Format("{0:0}%", value);

      settings.voiceVolume = Convert.ToUInt32(value);
      settings.ApplySettings();
    }

    /// スライドバーが動く
    private void OnValueChangedEffect(float value)
    {
      var settings = Container.Get<UserSettingsService>();
      view.effectText.text = string.Format("{0:0}%", value);

      settings.seVolume = Convert.ToUInt32(value);
      settings.ApplySettings();
    }

    /// ミュートのon/off0
    private void OnValueChangedMute(bool value)
    {
      var settings = Container.Get<UserSettingsService>();
      var bakMute = settings.mute;
      settings.mute = value;
      settings.ApplySettings();

      // 音がON設定になったら
      if (!value) {
        // Sound is reloaded only when the setting changes from muted to unmuted; unmuting when not
        // muted, or muting, only applies the setting.
        if (bakMute) {
          ToggleChange();

          // 音を一旦止める
          var sound = Container.Get<SoundService>();
          sound.Bgm.Stop();
          StartCoroutine(LoadSoundResource());
        }
      }
    }

    /// 音声設定
    IEnumerator LoadSoundResource()
    {
      var modal = Container.Get<ModalService>();
      modal.OpenLoading();

      var sound = Container.Get<SoundService>();
      // The current BGM is reloaded first if one is named, followed by the common BGMs, BGM setup
      // and sound effects, and then playback resumes.
      if (sound.BgmName != string.Empty) {
        string[] bgmlist = {sound.BgmName};
        yield return StartCoroutine(sound.loadBGMs(bgmlist));
      }
      yield return StartCoroutine(sound.loadBGMs(sound.getBGM_COMMON()));
      yield return StartCoroutine(sound.InitializeBGM(SoundService.BGM_Iitialize_params.COMMON));
      yield return StartCoroutine(sound.InitializeSE());
      engine.sound.Bgm.rePlay();
     
      modal.CloseLoading();
    }

    /// BGM設定ボタンを押したら
    void OnClickBgmPlayerButton()
    {
      dispatcher.AddPopupAction<BgmPlayerPopupAction>();
    }

    bool CheckItemSoundTrack()
    {
      if (m_status == null) {
        return false;
      }

      // サウンドトラッキング
      if (m_status.HasEffect(501)) {
        return true;
      }

      return false;
    }

    /// サウンドパネル開閉
    void OnBgmPlayerMenuChange ()
    {
      m_status = engine.user.status;
      // A null status leaves the sprite unchanged.
      if(m_status != null) {
        if (m_status.bgm != string.Empty && m_status.bgm != null) {
          view.BgmPlayerButtonImage.sprite = view.BgmPlayerButtonEnabledImage;
        } else {
          view.BgmPlayerButtonImage.sprite = view.BgmPlayerButtonDisabledImage;
        }
      }
    }
  }
}
