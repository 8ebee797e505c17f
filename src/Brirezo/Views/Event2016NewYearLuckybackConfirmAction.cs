/*
 * Confirmation popup for one paid entry. It shows the item, compares the price with what the user
 * holds, and offers either the order button or, when the user is short, a button that opens a
 * shop. Confirming opens the result popup, which performs the purchase, and closes this one. When
 * the shop popup closes, SetItemInfo runs again so the counts and buttons show any currency just
 * bought.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using UniLinq;

using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Views;
using Brirezo.Commands;
using Brirezo.Components.UI;
using Brirezo.Helpers;
using Brirezo.Views.Event2016NewYear;

namespace Brirezo.Views
{
  public class Event2016NewYearLuckybackConfirmAction : Brirezo.Core.Action<Event2016NewYearLuckybackConfirmView>
  {
    public class Args : Brirezo.Core.ActionArgs
    {
      public readonly Or.Serialization.JsonDictionary item;
      public Args(Or.Serialization.JsonDictionary item)
      {
        this.item = item;
      }
    }

    private Args m_args;

    public Event2016NewYearLuckybackConfirmAction() { }

    protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
    {

      m_args = eventData.args as Args;


      view.itemIcon.selectedKey = m_args.item["image_id"].ToString();
      view.itemName.text = m_args.item["name"];
      
      // The buttons are subscribed only after the price check has chosen which order button is
      // visible.
      yield return StartCoroutine(SetItemInfo());

      //ボタン登録
      view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
      view.itemOrderButton.OnClickAsObservable().Subscribe(_ => OnClickConfirmButton());
      view.spOrderButton.OnClickAsObservable().Subscribe(_ => OnClickMagicStoneButton());
    }

    IEnumerator SetItemInfo()
    {
      view.caution.SetActive(false);
      // The first key of the price dictionary names the currency: {"magic": 30} compares 30 with
      // the user's magic count.
      string priceType = m_args.item["price"].dictionary.Keys.First();
      view.needCount.text = m_args.item["price"].dictionary[priceType].ToString();
      long haveCount = 0;
      // Only "magic" and "money" are read. Any other currency leaves haveCount at 0, so any
      // positive price counts as short.
      if (priceType == "magic")
      {
        haveCount = engine.user.resource.magic;
        view.haveCount.text = engine.user.resource.magic.ToString();
      }
      else if (priceType == "money")
      {
        haveCount = engine.user.resource.money;
        view.haveCount.text = engine.user.resource.money.ToString();
      }

      if ((long)m_args.item["price"][priceType] > haveCount)
      {
        view.haveTitle.color = Color.red;
        view.haveCount.color = Color.red;
        // When the user is short, the caution is shown and the order button is swapped for the
        // shop button.
        view.caution.SetActive(true);
        view.itemOrderButton.gameObject.SetActive(false);
        view.spOrderButton.gameObject.SetActive(true);
      }
      else
      {
        view.itemOrderButton.gameObject.SetActive(true);
        view.spOrderButton.gameObject.SetActive(false);
      }

      yield break;
    }

    private void OnClickCloseButton()
    {
      RemoveSelf();
    }

    private void OnClickConfirmButton() 
    {
      // The result popup gets the same item and performs the purchase itself.
      dispatcher.AddPopupAction<Event2016NewYearLuckybackResultAction>(new Event2016NewYearLuckybackResultAction.Args(m_args.item));
      RemoveSelf();
    }

    /// <summary>
    /// Opens the App Store shop or the other magic shop, depending on the configured platform, and
    /// redoes the price check when that popup closes.
    /// </summary>
    private void OnClickMagicStoneButton()
    {
      //魔法石作る画面
      if (engine.config.general.SERVICE_PLATFORM == Brirezo.Types.ServicePlatform.APPSTORE)
        dispatcher.AddPopupAction<AppleShopAction>(null,null, _ => StartCoroutine(SetItemInfo()));
      else
        dispatcher.AddPopupAction<MagicShopAction>(null,null, _ => StartCoroutine(SetItemInfo()));
    }
  }
}
