/*
 * Builds the BGM selection popup from the server's BGM list, previews tracks as the player picks
 * them, and saves the choice when the popup closes. OnViewLoad creates one BgmPlayerItem per list
 * entry and routes its SelectedEvent to OnSelected, which tracks the choice in m_selectedID and
 * m_saveBgmName. The reset button runs BGMReset, which clears every selection and sets
 * m_isResetFinish so that CloseAction skips the server update; any later pick clears that flag
 * again. On close, the BGM that was playing when the popup opened is replayed, or a close event is
 * broadcast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Components;
using Brirezo.Core;
using Brirezo.Commands;
using Brirezo.Models;
using Brirezo.Services;
using Brirezo.Helpers;
using Or.DI;
using Or.Serialization;
using UnityEngine.UI;
using UniRx;
using UniLinq;

namespace Brirezo.Views
{
  public class BgmPlayerPopupAction : Brirezo.Core.Action<BgmPlayerPopupView>
  {
    GameObject[] m_buttonObjs;
    /// <summary>
    /// Holds the selected item index plus one, so 0 means no selection; when item 2 is selected,
    /// this stores 3.
    /// </summary>
    int m_selectedID;
    /// <summary>
    /// Counts the created items and gives each one its index; it advances only for non-null
    /// entries.
    /// </summary>
    int m_count;
    /// <summary>
    /// Name of the BGM that was playing when the popup opened, used on close and after reset to
    /// decide what to play.
    /// </summary>
    string m_bgmNameBU;
    /// ユーザーステータス
    UserStatus m_status;
    string m_saveBgmName = string.Empty;
    bool m_isResetButton;
    bool m_isResetFinish;

    /// Viewの読み込み
    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      m_status = engine.user.status;
      m_bgmNameBU = Container.Get<SoundService>().BgmName;

      var response = engine.rpc.ObtainResponse();
      yield return engine.rpc.CallWait(BgmPlayer.GetBgmList(), response);
      // The reset button stays disabled until the loop below finds an entry matching the user's
      // current BGM.
      EnableResetButton(false);

      var isResult = false;
      if (response == null) {
        isResult = true;
      }

      if (response.result == null) {
        isResult = true;
      }

      if (isResult) {
        RemoveSelf();
        view.header.closeButton.interactable = true;
        view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
        view.ResetButton.OnClickAsObservable().Subscribe(_ => OnClickReset());
        yield break;
      }

      Container.Get<ModalService>().OpenLoading();

      JsonCollection pairs = (JsonCollection)response.result;
      List<JsonDictionary> list = new List<JsonDictionary>();

      list = pairs.Select((JsonObject a) => {
        return (JsonDictionary)a;
      }).ToList();

      // Sized to the full list, while only non-null entries fill slots, starting from index 0.
      m_buttonObjs = new GameObject[list.Count];

      var loader = new ParallelRequest();
      loader.LoadIndex();
      loader.LoadBundleAsync("BgmPlayer/BgmTitle");
      loader.Request();

      // Waits frame by frame until the index and the BgmPlayer/BgmTitle bundle have loaded, before
      // any title sprite is requested.
      while (!loader.isDone) {
        yield return null;
      }

      foreach (JsonDictionary PairObj in list) {
        JsonDictionary Pair = null;
        Pair = PairObj;

        if (Pair != null) {
          m_buttonObjs [m_count] = UnityEngine.Object.Instantiate(view.ButtonItemObj);

          // Even indexes go to the left column and odd ones to the right: items 0, 2 and 4 go
          // left, and 1 and 3 go right. The first branch covers the same case as the second.
          if (m_count == 0) {
            m_buttonObjs [m_count].transform.SetParent (view.UIrootL);
          }else if (m_count % 2 == 0) {
            m_buttonObjs [m_count].transform.SetParent (view.UIrootL);
          }else {
            m_buttonObjs [m_count].transform.SetParent (view.UIrootR);
          }

          BgmPlayerItem bgmPlayerItem = m_buttonObjs [m_count].GetComponent<BgmPlayerItem> ();
          bgmPlayerItem.Initialize ();
          bgmPlayerItem.SelectedEvent += OnSelected;
          bgmPlayerItem.setID(m_count);

          if (Pair.ContainsKey("bgm_no")) {
            int bgmID = (int)Pair["bgm_no"];

            bgmPlayerItem.setBgmID (bgmID);

            string titleImagePath = string.Empty;
            titleImagePath = ImageHelper.GetBgmPlayerTitlePath(bgmID);
            bgmPlayerItem.setTitleImage(titleImagePath);
          }

          if (Pair.ContainsKey("bgm_file_name")) {
            bgmPlayerItem.setBgmFileName((string)Pair["bgm_file_name"]);
          
            // The entry matching the stored user BGM starts out selected and playing, and it
            // enables the reset button.
            if(m_status.bgm == (string)Pair["bgm_file_name"]) {
              m_selectedID = m_count + 1;
              bgmPlayerItem.buttonOn();
              var sound = Container.Get<SoundService>();
              sound.Bgm.Play((string)Pair["bgm_file_name"], false, 0f, 0f);
              EnableResetButton(true);
            }
          }

          if (Pair.ContainsKey("bgm_title")) {
          } 

          m_count++;
        }
      }//foreach
      Container.Get<ModalService>().CloseLoading();

      view.header.closeButton.interactable = true;
      view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
      view.ResetButton.OnClickAsObservable().Subscribe(_ => OnClickReset());
    }
    /// 閉じるボタンを押した時の処理
    private void OnClickCloseButton()
    {
      StartCoroutine(CloseAction());
    }

    /// 閉じるボタンを押した時の処理
    IEnumerator CloseAction()
    {
      // The server update is sent only when a track is chosen and no reset has happened since the
      // last pick.
      if (!m_isResetFinish && m_saveBgmName != string.Empty && m_saveBgmName != null) {
        var response = engine.rpc.ObtainResponse();
        yield return engine.rpc.CallWait(BgmPlayer.Update(m_saveBgmName), response);
        Container.Get<SoundService>().setTopPageBGM(m_saveBgmName);
      }

      CloseActionFinish();
    }

    private void CloseActionFinish()
    {
      StopCoroutine(CloseAction());

      // When the opening BGM name was "mypage", a close event is broadcast instead of replaying
      // that name; any other name is played again directly.
      if (m_bgmNameBU == "mypage") {
        dispatcher.BroadcastEvent("OnBgmPlayerClose");
      } else {
        Container.Get<SoundService>().Bgm.Play(m_bgmNameBU, false, 0f, 0f);
      }
    
      // The event name matches OptionAction's OnBgmPlayerMenuChange, which refreshes the BGM
      // button sprite from the user status.
      dispatcher.BroadcastEvent("OnBgmPlayerMenuChange");
      RemoveSelf();
    }

    /// パラメータを渡す処理
    private void OnSelected(int id)
    {
      string bgmFileName = string.Empty;

      // 2回目以降
      if (m_selectedID > 0) {

        // Clicking the item that is already selected deselects it and stops playback: with
        // m_selectedID at 3, a click on id 2 resets it to 0. Clicking a different item turns the
        // old one off and the new one on.
        if (m_selectedID == id + 1) {
          var sound = Container.Get<SoundService>();
          sound.Bgm.Stop();

          var bgmPlayerItem = m_buttonObjs [m_selectedID - 1].GetComponent<BgmPlayerItem>();
          bgmPlayerItem.buttonOff();

          m_selectedID = 0;
          m_saveBgmName = string.Empty;
        } else {
          var bgmPlayerItem = m_buttonObjs [m_selectedID - 1].GetComponent<BgmPlayerItem>();
          bgmPlayerItem.buttonOff();

          m_selectedID = id + 1;

          var bgmPlayerItemDIff = m_buttonObjs [id].GetComponent<BgmPlayerItem>();
          bgmPlayerItemDIff.buttonOn();
          bgmFileName = bgmPlayerItemDIff.getBgmFileName();
        }
      } else {
        m_selectedID = id + 1;
        var bgmPlayerItem = m_buttonObjs [id].GetComponent<BgmPlayerItem>();
        bgmPlayerItem.buttonOn();
        bgmFileName = bgmPlayerItem.getBgmFileName();
      }

      // An empty name, which comes from deselecting, skips playback but still writes the empty
      // m_saveBgmName to the user status.
      if (bgmFileName != string.Empty) {
        m_saveBgmName = bgmFileName;
        StartCoroutine(LoadAndPlay(bgmFileName));
        EnableResetButton(true);
      } 
      m_status.Changebgm(m_saveBgmName);
      m_isResetFinish = false;
    }

    /// 外すボタンを全部消す
    void BgmButtonAllReset() {
      for (var i = 0; i < m_buttonObjs.Length; i++) {
        var bgmPlayerItem = m_buttonObjs [i].GetComponent<BgmPlayerItem>();
        bgmPlayerItem.buttonOff();
      }
      m_selectedID = 0;
      m_saveBgmName = string.Empty;
    }

    /// 外すボタンを押したら
    void OnClickReset() {
      EnableResetButton(false);
      StartCoroutine(BGMReset());
    }

    /// BGMを外すときの処理
    IEnumerator BGMReset()
    {
      var modal = Container.Get<ModalService>();
      modal.OpenLoading();
      yield return engine.rpc.CallWait(BgmPlayer.Reset(), null);

      BgmButtonAllReset();

      // Falls back to "maintheme" unless an event is active and supplies a non-empty my-page BGM
      // name.
      var key = "maintheme";
      if(EventHelper.enableEvent) {
        var looksBGM = dispatcher.getEventLooksMypageBGM(); 
        if(looksBGM != string.Empty) {
          key = looksBGM;
        }
      }

      // 外部から取ってくる
      yield return StartCoroutine(loadBGMs(key));

      ResetPlayMypageBGM(key);

      modal.CloseLoading();
      yield break;
    }

    private void ResetPlayMypageBGM(string _key)
    {
      // Makes the reset key both the top-page BGM and the saved name, and empties the user's
      // stored BGM. Playback returns to the opening BGM, unless that was "mypage", in which case
      // the key plays. Setting m_isResetFinish stops CloseAction from sending this key as an
      // update.
      var filename = _key;
      Container.Get<SoundService>().Bgm.Stop();
      setTopPageBGM(filename);
      m_saveBgmName = filename;
      m_status.Changebgm(string.Empty);


      if(m_bgmNameBU != "mypage") {
        filename = m_bgmNameBU;
      }
      Container.Get<SoundService>().Bgm.Play(filename, false, 0f, 0f);

      m_isResetFinish = true;
    }

    void EnableResetButton(bool _isEnable)
    {
      m_isResetButton = _isEnable;
      view.ResetButton.interactable = m_isResetButton;
    }

    private IEnumerator loadBGMs(string _filename="")
    {
      if(_filename != string.Empty) {
        string[] bgmlist = {_filename};
        yield return StartCoroutine(Container.Get<SoundService>().loadBGMs(bgmlist));
      }

      yield break;
    }

    private void setTopPageBGM(string _name)
    {
      Container.Get<SoundService>().setTopPageBGM(_name);
    }

    /// ラップ鳴らそう
    IEnumerator LoadAndPlay(string _key)
    {
      var modal = Container.Get<ModalService>();
      modal.OpenLoading();

      var sound = Container.Get<SoundService>();
      // The track is loaded and registered before the current BGM stops, so the old track keeps
      // playing while the loading modal is shown.
      yield return StartCoroutine(sound.loadBGM(_key));
      yield return StartCoroutine(sound.AddBGM(_key));

      Container.Get<SoundService>().Bgm.Stop();
      Container.Get<SoundService>().Bgm.Play(_key, false, 0f, 0f);

      modal.CloseLoading();
    }
  }
}
