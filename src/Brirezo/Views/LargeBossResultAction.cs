/*
 * Drives the large-boss battle result screen from the server result JSON passed in Args. On load
 * it loads the boss and title asset bundles, shows their images, waits half a second and starts
 * the result music. It then builds the first-defeat reward popup from first_prize_list; when that
 * list yields no icons, it goes straight to the record popup built from record and boxes. The next
 * button walks through these stages: from the first-prize popup to the record popup, then to the
 * gate screen. m_isClickNext ignores taps until a popup is filled, and m_selectedIcon tracks the
 * one highlighted prize icon across both popups.
 */
using System;
using System.Collections;
using UniLinq;
using Brirezo.Core;
using Brirezo.Views;
using Brirezo.Components.BattleResult;
using Brirezo.Services;
using Or.Serialization;
using Brirezo.Battle.Extensions;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Collections.Generic;
using Or.DI;
using Brirezo.Helpers;

namespace Brirezo.Views {
  public class LargeBossResultAction : Brirezo.Core.Action<LargeBossResultView> {
    public class Args : ActionArgs {
      public readonly JsonDictionary resultJson;

      public Args(JsonDictionary resultJson) {
        this.resultJson = resultJson;
      }
    }

    public event System.Action ClickNextButtonEvent = () => { };
    JsonDictionary m_deckJson;

    PrizeIcon m_selectedIcon;

    bool m_isFirstResult;
    bool m_isFirstResultActive;
    /// <summary>
    /// Kept so that OnClickNextButton can build the record popup later from the same result.
    /// </summary>
    Args m_args;
    /// <summary>
    /// Set true at the end of each popup build and false on each accepted tap, so a tap during
    /// loading or a double tap is ignored.
    /// </summary>
    bool m_isClickNext;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData) {
      // Subscribed first, but taps do nothing until one of the init methods sets m_isClickNext.
      view.nextButton.OnClickAsObservable().Subscribe(_ => {
        OnClickNextButton();
      });

      // Both popups start hidden; CreateFirstPrizeIcon or ResultInit turns on the right one.
      view.PopupRoot_first.SetActive(false);
      view.PopupRoot.SetActive(false);

      m_args = (Args)eventData.args;
      // Waits until both the boss and title bundles are loaded before the image loads below start.
      yield return setAsset((int)m_args.resultJson["large_boss_id"]);
      var bossImagepath = ImageHelper.GetLargeBossResultBossPath((int)m_args.resultJson["large_boss_id"]);
      var titleImagepath = ImageHelper.GetLargeBossResultTitlePath((int)m_args.resultJson["large_boss_id"]);
      view.bossImage.GetComponent<ImageLazyLoader>().Load(bossImagepath);
      view.titleImage.GetComponent<ImageLazyLoader>().Load(titleImagepath);
      yield return new WaitForSeconds(0.5f);
      Container.Get<SoundService>().Bgm.Play("quest_result", true);

      // This must run before the m_isFirstResultActive check, because only this call sets that flag.
      FirstPrize_ResultInit(m_args);

      // m_isFirstResultActive is set only when a first-prize icon is made. Without one, the
      // record popup opens here.
      if(!m_isFirstResultActive){
        ResultInit(m_args);
      }
    }

    /// <summary>
    /// アセット読み込み
    /// </summary>
    IEnumerator setAsset(int _id) {
      int bossID = _id;
      // The two bundles load one after the other, each through its own ParallelRequest.
      yield return StartCoroutine(loadAssetImages("LargeBoss/result_boss/" + bossID));
      yield return StartCoroutine(loadAssetImages("LargeBoss/result_title/" + bossID));
    }

    /// <summary>
    /// パラレルロードで画像読み込み
    /// </summary>
    IEnumerator loadAssetImages(string _path) {
      var req = new ParallelRequest();
      req.LoadIndex();
      req.LoadBundleAsync(_path, null, false);
      req.Request();

      // Polls once a frame until the request reports done; nothing here stops the wait early.
      while (!req.isDone) {
        yield return null;
      }
    }
    
    void FirstPrize_ResultInit(Args args) {
      view.infoPopupUI.Hide();

      // A missing key or a null list makes no icons, which leaves m_isFirstResultActive false so
      // OnViewLoad opens the record popup instead.
      if (args.resultJson.ContainsKey("first_prize_list")) {
        var boxes = (JsonCollection)args.resultJson["first_prize_list"];
        if (boxes != null) {
          var box = new List<JsonDictionary>();
          box = boxes.Select(a => (JsonDictionary)a).ToList();
          foreach (var item in box) {
            var data = item as JsonDictionary;
            if (data != null) {
              // アイテム
              if (data.ContainsKey("item") && data.ContainsKey("quantity")) {
                var table = new Hashtable();
                table.Add("item", data["item"]);
                table.Add("quantity", data["quantity"]);
                CreateFirstPrizeIcon(table.ToJson());
              }
              // 装備
              if (data.ContainsKey("equipment")) {
                var table = new Hashtable();
                table.Add("equipment", data["equipment"]);
                CreateFirstPrizeIcon(table.ToJson());
              }

              // リソース
              if (data.ContainsKey("resource")) {
                m_isFirstResult = true;
                var raw = (JsonDictionary)data["resource"];
                // Each resource key with a positive amount becomes a separate icon. For example,
                // {"a": 5, "b": 0} yields one icon for a, and zero or negative amounts are
                // dropped.
                foreach (string key in raw.Keys) {
                  var value = (int)raw[key];
                  if (value > 0) {
                    var table = new Hashtable();
                    table.Add("resource", new Hashtable {
                                              { key, value }
                                            }.ToJson());
                    CreateFirstPrizeIcon(table.ToJson());
                  }
                }        
              }
            }
          }
        }
      }
      // ここでタップを受け付ける
      m_isClickNext = true;
    }

    void ResultInit(Args args) {
      view.infoPopupUI.Hide();
      // Both callers reach this with PopupRoot_first hidden: either no first-prize icon was made,
      // or OnClickNextButton has just hidden it.
      view.PopupRoot.SetActive(true);

      JsonDictionary record = null;
      record = (JsonDictionary)args.resultJson["record"];
      view.text_level.text = (string)record["level"];
      view.text_round.text = (string)record["round_count"];
      // The new-record badges are only ever turned on here; an absent or false flag leaves a badge
      // as it was.
      if (record.ContainsKey("is_new_level")) {
        if ((bool)record["is_new_level"]) {
          view.level_NewRecord.SetActive(true);
        }
      }
      if (record.ContainsKey("is_new_min_round")) {
        if ((bool)record["is_new_min_round"]) {
          view.round_NewRecord.SetActive(true);
        }
      }

      // Only item and equipment entries are shown here; the resource kind handled for first prizes
      // is not read from boxes.
      if (args.resultJson.ContainsKey("boxes")) {
        var boxes = (JsonCollection)args.resultJson["boxes"];
        if (boxes != null) {
          var box = new List<JsonDictionary>();
          box = boxes.Select(a => (JsonDictionary)a).ToList();
          foreach (var item in box) {
            var data = item as JsonDictionary;
            if (data != null) {
              // アイテム
              if (data.ContainsKey("item") && data.ContainsKey("quantity")) {
                var table = new Hashtable();
                table.Add("item", data["item"]);
                table.Add("quantity", data["quantity"]);
                CreatePrizeIcon(table.ToJson());
              }
              // 装備
              if (data.ContainsKey("equipment")) {
                var table = new Hashtable();
                table.Add("equipment", data["equipment"]);
                CreatePrizeIcon(table.ToJson());
              }
            }
          }
        }
      }
      // ここでタップを受け付ける
      m_isClickNext = true;
    }

    void OnViewAdd() {
      engine.sound.Se.Load("_30902400", () => {
        engine.sound.Se.Play("_30902400", true);
      });
    }
    
    void OnClickNextButton() {
      // Ignores taps until a popup has been filled, and after the last accepted tap.
      if(!m_isClickNext){return;}

      // The first tap while the first-prize popup is open swaps to the record popup, and
      // ResultInit sets m_isClickNext back to true for the next tap.
      if(m_isFirstResultActive){
        m_isClickNext = false;
        view.PopupRoot_first.SetActive(false);
        m_isFirstResultActive = false;
        ResultInit(m_args);
      }else{
        // The flag stays false, so further taps are ignored while the move to the gate screen
        // happens.
        m_isClickNext = false;
        ClickNextButtonEvent();
        dispatcher.MoveAction<LargeBossGateAction>();
      }
    }

    void CreatePrizeIcon(JsonDictionary raw) {
      var icon = Instantiate(view.prizeIconPrefab);
      icon.Initialize(new Brirezo.Models.Prize(raw));
      icon.transform.SetParent(view.content.transform);
      icon.ClickIconEvent += OnClickItemIcon;
      icon.Unselect();
    }
    
    void OnClickItemIcon(PrizeIcon icon) {
      // m_selectedIcon is shared with OnClickFirstItemIcon, so a click here compares against
      // whichever icon was last selected in either popup.
      var isAlreadySelected = icon == m_selectedIcon;
      if (isAlreadySelected) {
        icon.Unselect();
        view.infoPopupUI.Hide();
        m_selectedIcon = null;

      } else {
        // Clears the highlight on every icon in this popup before selecting the clicked one, so at
        // most one icon here is highlighted.
        var icons = view.content.GetComponentsInChildren<PrizeIcon>();
        var model = icon.model;
        Array.ForEach(
            icons, 
            i => i.Unselect()
            );

        icon.Select();
        view.infoPopupUI.Show(icon.transform, model.category, model.prizeName);
        m_selectedIcon = icon;
      }
    }

    void CreateFirstPrizeIcon(JsonDictionary raw) {
      // Each icon made here opens the first-prize popup and sets the flag that OnViewLoad and
      // OnClickNextButton read to decide the order of popups.
      view.PopupRoot_first.SetActive(true);
      m_isFirstResultActive = true;
      var icon = Instantiate(view.prizeIconPrefab);
      icon.Initialize(new Brirezo.Models.Prize(raw));
      icon.transform.SetParent(view.content_first.transform);
      icon.ClickIconEvent += OnClickFirstItemIcon;
      icon.Unselect();
    }
    
    void OnClickFirstItemIcon(PrizeIcon icon) {
      var isAlreadySelected = icon == m_selectedIcon;
      if (isAlreadySelected) {
        icon.Unselect();
        view.infoPopupUI.Hide();
        m_selectedIcon = null;

      } else {
        // Only icons under content_first are cleared, matching the popup these icons live in.
        var icons = view.content_first.GetComponentsInChildren<PrizeIcon>();
        var model = icon.model;
        Array.ForEach(
            icons, 
            i => i.Unselect()
            );

        icon.Select();
        view.infoPopupUI.Show(icon.transform, model.category, model.prizeName);
        m_selectedIcon = icon;
      }
    }
  }
}
