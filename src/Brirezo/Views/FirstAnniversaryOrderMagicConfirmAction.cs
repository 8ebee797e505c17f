/*
 * Runs the popup that confirms buying one anniversary item for magic. SetItem fills the item
 * fields and compares the user's magic with price.magic. It then shows either the purchase panel
 * with the order button or the shortfall panel with the button to the magic shop. SetItem runs on
 * load and again whenever the magic shop popup closes. Ordering sends one Buy with the item's shop
 * id and the price as the assumed resource. On a true result it opens the result popup, and this
 * popup is removed when that one closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Or.DI;
using Brirezo.Core;
using Brirezo.Services;
using Or.Serialization;
using Brirezo.Helpers;
using Brirezo.Models;
using Brirezo.Commands;

namespace Brirezo.Views
{
  public class FirstAnniversaryOrderMagicConfirmAction : Brirezo.Core.Action<FirstAnniversaryOrderMagicConfirmView>
  {
    FirstAnniversaryOrderMagicConfirmAction.Args m_args;
    UserResource m_userResource;

    public class Args : ActionArgs
    {
      public JsonDictionary item;
      public Args(JsonDictionary item)
      {
        this.item = item;
      }
    }

    protected override IEnumerator OnViewLoad(Core.ViewLoadEvent eventData)
    {
      m_args = eventData.args as FirstAnniversaryOrderMagicConfirmAction.Args;
      yield return StartCoroutine(SetItem());
    }

    IEnumerator SetItem()
    {
      // The loading modal is closed at the end of this method, and nothing yields before then.
      Container.Get<ModalService>().OpenLoading();

      view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)m_args.item["image_id"]));
      view.typeIcon.selectedKey = m_args.item["type"].ToString();
      view.itemName.text = (string)m_args.item["name"];
      view.detailText.text = (string)m_args.item["description"];
      view.poorNeedMagicCount.text = m_args.item["price"]["magic"].ToString();

      // Reads engine.user.resource on every run, so a rerun after the magic shop uses whatever
      // amount it holds at that moment.
      m_userResource = engine.user.resource;
      view.poorHaveMagicCount.text = m_userResource.magic.ToString();
      view.purchaseNeedMagicCount.text = m_args.item["price"]["magic"].ToString();
      // Equal counts are enough to buy: with 30 magic and a price of 30, the purchase panel shows
      // and only the order button is usable; with 29, the shortfall panel and the shop button are.
      if (m_userResource.magic >= (int)m_args.item["price"]["magic"])
      {
        view.poor.SetActive(false);
        view.purchase.SetActive(true);
        view.orderButton.interactable = true;
        view.spBuyButton.interactable = false;
      }
      else
      {
        view.poor.SetActive(true);
        view.purchase.SetActive(false);
        view.orderButton.interactable = false;
        view.spBuyButton.interactable = true;
      }

      Container.Get<ModalService>().CloseLoading();
      yield break;
    }

    void OnViewAdd()
    {
      view.header.backButton.onClick.AddListener(RemoveSelf);
      view.header.closeButton.onClick.AddListener(RemoveSelf);
      view.orderButton.onClick.AddListener(() => {
        OnClickOrderButton();
      });
      view.spBuyButton.onClick.AddListener(() => {
        OnClickSpBuyButton();
      });
    }


    void OnClickOrderButton()
    {
      // The order button stays disabled after this; only SetItem makes it usable again, when the
      // user has enough magic.
      view.orderButton.interactable = false;
      StartCoroutine(OrderBuyItem());
    }

    IEnumerator OrderBuyItem()
    {
      var response = engine.rpc.ObtainResponse();
      // Buys a quantity of 1, sending the item's price dictionary along as the expected cost.
      yield return engine.rpc.CallWait(Event15090101.Buy((int)m_args.item["item_shop_id"], 1, (JsonDictionary)m_args.item["price"]), response);
      // Only a result key holding true opens the result popup; any other reply leaves this popup
      // open with the order button still disabled.
      if (((JsonDictionary)response.result).ContainsKey("result") && (bool)((JsonDictionary)response.result)["result"])
      {
        var args = new FirstAnniversaryOrderResultAction.Args(m_args.item);
        dispatcher.AddPopupAction<FirstAnniversaryOrderResultAction>(
          args,
          (a) => {
            // Closing the result popup also removes this confirm popup.
            RemoveSelf();
          });
      }
    }

    void OnClickSpBuyButton()
    {
      // Stays disabled until SetItem runs again after the shop popup closes; SetItem then resets
      // it according to the balance at that time.
      view.spBuyButton.interactable = false;

      dispatcher.AddPopupAction<MagicShopAction>(null, null, (r) => {
        StartCoroutine(SetItem());
      });
    }
  }
}
