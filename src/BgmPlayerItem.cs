/*
 * Represents one selectable BGM entry. It stores the entry's item index, BGM number and file name,
 * shows a title sprite loaded from an asset bundle, and swaps its background sprite between the
 * selected and default images. Once Initialize has run, each button click raises SelectedEvent
 * with the item index, and the owning popup decides the selection.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Or.DI;
using Or.Serialization;
using UniRx;
using System;
using Brirezo.Components;
using Brirezo.Models;
using Brirezo.Helpers;
using Brirezo.Core;
using Brirezo.Services;

public class BgmPlayerItem : MonoBehaviour
{
  [SerializeField]
  Image ImageUI;

  [SerializeField]
  Image TitleUI;

  [SerializeField]
  Sprite SelectedImage;

  [SerializeField]
  Sprite DefaultImage;

  [SerializeField]
  Button ButtonUI;

  public int bgmID;
  public int itemID;

  string BgmFileName = string.Empty;

  public event System.Action<int> SelectedEvent;

  public void setBgmFileName(string name)
  {
    this.BgmFileName = name;
  }

  public string getBgmFileName()
  {
    return this.BgmFileName;
  }

  public void setBgmID(int id)
  {
    this.bgmID = id;
  }

  public int getBgmID()
  {
    return this.bgmID;
  }
  public void setID(int id)
  {
    this.itemID = id;
  }

  public int getID()
  {
    return this.itemID;
  }

  public void setTitleImage(string path)
  {
    var assetLoadService = Container.Get<AssetLoadService>();

    TitleUI.sprite = assetLoadService.LoadBundleAsset<Sprite>(path);
    TitleUI.gameObject.SetActive(true);
  }

  /// 初期化
  public void Initialize()
  {
    // Each call adds another subscription, so calling Initialize twice would raise SelectedEvent
    // twice per click.
    ButtonUI.OnClickAsObservable().Subscribe(_ => OnClickItemButton());
  }
  /// ボタン押したときの処理
  private void OnClickItemButton()
  {
    OnSelected();
  }
  /// 押したときのパラメータ
  private void OnSelected()
  {
    // The value sent is itemID, not bgmID; with no subscribers a click does nothing.
    if (SelectedEvent != null) {
      SelectedEvent(this.getID());
    }
  }
  /// ボタンを黒く
  public void buttonOff()
  {
    ImageUI.sprite = DefaultImage;
  }
  /// ボタンを赤く
  public void buttonOn()
  {
    ImageUI.sprite = SelectedImage;
  }
}
