/*
 * Shows the result popup after a shop exchange with the item's name, icon, category and quantity.
 * It broadcasts OnEvent16102801ShopConfirmed through the dispatcher as soon as it loads. Both the
 * cancel and confirm buttons only close it.
 */
using Brirezo.Core;
using Brirezo.Helpers;
using Or.Serialization;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
  public class Event16102801ShopOrderResultAction : Brirezo.Core.Action<Event16102801ShopOrderResultView>
  {
    public class Args : ActionArgs
    {
      public JsonDictionary item;
      public int quantity;

      public Args(JsonDictionary item, int quantity)
      {
        this.item = item;
        this.quantity = quantity;
      }
    }

    private Args _args;

    protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      _args = eventData.args as Args;
      view.itemName.text = (string)_args.item["name"];
      view.caution.SetActive(false);
      // The item's type is read here as an int and below as a string key; the caution object shows
      // only for type 4.
      if ((int)_args.item["type"] == 4)
      {
        view.caution.SetActive(true);
      }
      view.quantity.number = _args.quantity;
      view.category.selectedKey = (string)_args.item["type"];
      view.itemIcon.Load(ImageHelper.GetItemShopIconPath((int)_args.item["image_id"]));

      view.cancelButton.onClick.AddListener(RemoveSelf);
      view.confirmButton.onClick.AddListener(RemoveSelf);
      // The broadcast happens on load, so listeners hear of the exchange whichever button the
      // player later uses to close.
      dispatcher.BroadcastEvent("OnEvent16102801ShopConfirmed");
      yield break;
    }

    void OnViewAdd()
    {
    }

    void OnViewRemove()
    {
    }
  }
}
