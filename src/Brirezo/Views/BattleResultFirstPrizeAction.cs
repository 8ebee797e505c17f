/*
 * Lists a battle's first-clear rewards as icons and shows a popup for the icon the player taps.
 * OnViewLoad reads BattleResultAction.Args, sets the title and destroys any PrizeIcon already
 * under the content. It then builds one icon per entry of each reward group found in
 * "first_prize". Each entry is wrapped in a small JSON object keyed by its kind and turned into a
 * Prize in CreatePrizeIcon. m_selectedIcon tracks the tapped icon so a second tap on it closes the
 * popup. The next button only raises ClickNextButtonEvent and leaves removal to the listener.
 */
namespace Brirezo.Views
{
  using Commands;
  using Components.BattleResult;
  using Brirezo.Battle.Extensions;
  using Brirezo.Core;
  using Brirezo.Helpers;
  using Brirezo.Models;
  using Brirezo.Net;
  using Or.Serialization;
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.UI;
  using UniRx;


  public class BattleResultFirstPrizeAction : Brirezo.Core.Action<BattleResultFirstPrizeView>
  {
    /// <summary>
    /// Null while no icon is selected.
    /// </summary>
    PrizeIcon m_selectedIcon;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      var args = eventData.args as BattleResultAction.Args;
      if (args.questInfo != null)
      {
        view.resultTitle.Initialize(args.questInfo.stageId, args.questInfo.questName);
      }
      else
      {
        view.resultTitle.Initialize2(args.quest_caption, Views.BattleResult.ResultQuestTitle.titleImageParams.DUNGEON);
      }
      view.nextButton.OnClickAsObservable().Subscribe(_ => OnClickNextButton());
      view.infoPopupUI.Hide();
      view.lightUI.SetActive(false);
      // Clears icons already under the content so that only this result's rewards are listed.
      Array.ForEach(view.content.GetComponentsInChildren<PrizeIcon>(), i => UnityEngine.Object.Destroy(i.gameObject));

      // BattleResultAction opens this screen only when "first_prize" exists and is not null.
      var firstPrize = (JsonDictionary)args.resultJson["first_prize"];
      {
        // A missing group key gives null and that group is skipped, and the blocks below follow
        // the same pattern.
        var items = (JsonCollection)(!firstPrize.ContainsKey("items") ? null : firstPrize["items"]);
        if (items != null)
        {
          items.ForEach(i =>
          {
            var item = (JsonDictionary)i;
            // An item without "quantity" is shown with quantity 1.
            CreatePrizeIcon(new Hashtable
            {
            { "item", item },
            { "quantity", (!item.ContainsKey("quantity")) ? 1 : (int)item["quantity"] }
            }.ToJson());
          });
        }
      }
      // レシピ
      {
        var recipes = (JsonCollection)(!firstPrize.ContainsKey("recipes") ? null : firstPrize["recipes"]);
        if (recipes != null)
        {
          recipes.ForEach(i => CreatePrizeIcon(new Hashtable { { "recipe", i } }.ToJson()));
        }
      }
      // Resource
      {
        var resource = (JsonDictionary)(!firstPrize.ContainsKey("resource") ? null : firstPrize["resource"]);
        if (resource != null)
        {
          // Each resource key gets its own icon, and amounts of 0 or less are skipped. For
          // example, {a: 100, b: 0} creates one icon for a.
          foreach (var rewardKey in resource.Keys)
          {
            var value = (int)resource[rewardKey];
            var createQuantity = value;
            if (createQuantity > 0)
            {
              CreatePrizeIcon(new Hashtable
              {
              { "resource", new Hashtable { { rewardKey, createQuantity } }.ToJson() },
              }.ToJson());
            }
          }
        }
      }
      // 装備
      {
        var cards = (JsonCollection)(!firstPrize.ContainsKey("equipments") ? null : firstPrize["equipments"]);
        if (cards != null)
        {
          cards.ForEach(i => CreatePrizeIcon(new Hashtable { { "equipments", i } }.ToJson()));
        }
      }
      // 修理キット
      {
        var expanders = (JsonCollection)(!firstPrize.ContainsKey("expanders") ? null : firstPrize["expanders"]);
        if (expanders != null)
        {
          expanders.ForEach(i => CreatePrizeIcon(new Hashtable { { "expanders", i } }.ToJson()));
        }
      }
      // ルーン
      {
        var rules = (JsonCollection)(!firstPrize.ContainsKey("runes") ? null : firstPrize["runes"]);
        if (rules != null)
        {
          rules.ForEach(i => CreatePrizeIcon(new Hashtable { { "runes", i } }.ToJson()));
        }
      }
      // 宝物
      {
        var treasures = (JsonCollection)(!firstPrize.ContainsKey("treasures") ? null : firstPrize["treasures"]);
        if (treasures != null)
        {
          treasures.ForEach(i => CreatePrizeIcon(new Hashtable { { "treasures", i } }.ToJson()));
        }
      }
      yield break;
    }

    void OnViewAdd()
    {
      // The sound effect is played only once its load callback fires.
      engine.sound.Se.Load("_30902400", () =>
      {
        engine.sound.Se.Play("_30902400", true);
      });
    }

    /// <summary>
    /// The empty default delegate makes an invoke with no subscribers do nothing.
    /// </summary>
    public event System.Action ClickNextButtonEvent = () => { };

    void OnClickNextButton()
    {
      ClickNextButtonEvent();
    }

    void CreatePrizeIcon(JsonDictionary raw)
    {
      var icon = UnityEngine.Object.Instantiate(view.prizeIconPrefab);
      icon.Initialize(new Prize(raw));
      icon.transform.SetParent(view.content.transform);
      // Every created icon reports taps to OnClickItemIcon, which manages the single selection.
      icon.ClickIconEvent += OnClickItemIcon;
    }

    void OnClickItemIcon(PrizeIcon icon)
    {
      // Tapping the selected icon again hides the highlight and popup. Tapping another icon moves
      // the highlight to that icon's local position and shows its category and name.
      bool isTheSame = icon == m_selectedIcon;

      if (isTheSame)
      {
        view.lightUI.SetActive(false);
        view.infoPopupUI.Hide();
        m_selectedIcon = null;
      }
      else
      {
        view.lightUI.SetActive(true);
        view.lightUI.transform.localPosition = icon.transform.localPosition;

        var prize = icon.model;
        view.infoPopupUI.Show(icon.transform, prize.category, prize.prizeName);

        m_selectedIcon = icon;
      }
    }
  }
}
