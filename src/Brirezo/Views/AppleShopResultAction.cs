/*
 * Shows the result of an Apple shop purchase. Load parses the product string passed in Args,
 * requests the iOS lineup over RPC, and picks the entry whose product_id matches. That entry sets
 * the icon, title and name, and any of the three buttons closes the popup.
 */
using Brirezo.Core;
using Brirezo.Services;
using System.Collections.Generic;
using UnityEngine;
using Brirezo.Commands;
using UniRx;
using UniRx.Triggers;

namespace Brirezo.Views
{
  public class AppleShopResultAction : Brirezo.Core.Action<AppleShopResultView>
  {
    public class Args : ActionArgs
    {
      public readonly string productInfo;

      public Args(string productInfo)
      {
        this.productInfo = productInfo;
      }
    }

    Dictionary<string, string> m_item = new Dictionary<string, string>();
    Or.Serialization.JsonDictionary m_itemInfo;
    Args m_args;

    protected override System.Collections.IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      m_args = eventData.args as Args;
      // Turns the flat "key:value,key:value" product string into a dictionary; it must contain
      // "productId" for the match below.
      m_item = GetShopLineupList(m_args.productInfo);

      var response = engine.rpc.ObtainResponse();
      yield return engine.rpc.CallWait(Brirezo.Commands.MagicShop.ListIos(), response);

      // Takes the first lineup entry whose product_id equals the parsed productId.
      foreach (Or.Serialization.JsonDictionary dic in (Or.Serialization.JsonCollection)response.result)
      {
        if (((string)dic["product_id"]) == m_item["productId"])
        {
          m_itemInfo = dic;
          break;
        }
      }

      // Bonus items use the "stone" images and all others use "jobstone"; the title is resized to
      // its sprite in both cases.
      if ((int)m_itemInfo["bonus_quantity"] > 0)
      {
        view.itemIcon.selectedKey = "stone";
        
        view.title.selectedKey = "stone";
        view.title.GetComponent<Brirezo.Components.UI.Image>().SetNativeSize();
      }
      else
      {
        view.itemIcon.selectedKey = "jobstone";

        view.title.selectedKey = "jobstone";
        view.title.GetComponent<Brirezo.Components.UI.Image>().SetNativeSize();
      }

      view.itemName.text = (string)m_itemInfo["name"];
    }

    /// <summary>
    /// For "productId:abc,price:120" this returns productId → abc and price → 120; empty pieces
    /// between separators are dropped.
    /// </summary>
    Dictionary<string, string> GetShopLineupList(string json)
    {
      Dictionary<string, string> dic = new Dictionary<string, string>();
      
      var items = json.Split(new string[]{","}, System.StringSplitOptions.RemoveEmptyEntries);
      foreach(string item in items)
      {
        var str = item.Split(new string[]{":"}, System.StringSplitOptions.RemoveEmptyEntries);
        // A repeated key makes Dictionary.Add throw.
        dic.Add(str[0], str[1]);
      }
      return dic;
    }

    void OnViewAdd()
    {
      view.confirmButton.OnClickAsObservable().Subscribe(_ => {
        RemoveSelf();
      });

      view.header.backButton.OnClickAsObservable().Subscribe(_ =>
      {
        RemoveSelf();
      });

      view.header.closeButton.OnClickAsObservable().Subscribe(_ =>
      {
        RemoveSelf();
      });
    }
  }
}
