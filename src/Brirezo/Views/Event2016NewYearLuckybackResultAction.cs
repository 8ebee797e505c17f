/*
 * Result popup that buys one lineup entry and lists what was received. On load it shows the entry
 * and calls the Buy RPC for a single unit at the entry's own price. It then either opens an alert,
 * which closes the popup when dismissed, or builds one text row for each item and equipment
 * received. The confirm button is wired only when the purchase succeeds.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using Or.DI;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Views;
using UnityEngine.SceneManagement;
using Brirezo.Commands;
using Brirezo.Helpers;

namespace Brirezo.Views
{
  public class Event2016NewYearLuckybackResultAction : Brirezo.Core.Action<Event2016NewYearLuckybackResultView>
  {
    public class Args : Brirezo.Core.ActionArgs
    {
      public readonly Or.Serialization.JsonDictionary item;

      public Args(Or.Serialization.JsonDictionary item)
      {
        this.item = item;
      }
    }

    Args m_args;
    private Or.Serialization.JsonCollection m_items;
    private Or.Serialization.JsonCollection m_equipments;

    public Event2016NewYearLuckybackResultAction() { }

    protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
    {

      m_args = eventData.args as Args;

      view.itemIcon.selectedKey = m_args.item["image_id"].ToString();
      view.itemName.text = m_args.item["name"];
      view.arrow.SetActive(false);

      var response = engine.rpc.ObtainResponse();
      // The quantity is fixed at 1, and the entry's price dictionary is sent as it is.
      yield return engine.rpc.CallWait(Event16010101.Buy((int)m_args.item["item_shop_id"], 1, (Or.Serialization.JsonDictionary)m_args.item["price"]), response);
     
      // Items and equipments are read before the error checks, but they are shown only on the
      // success branch.
      if (response.result.dictionary.ContainsKey("items"))
      {
        m_items = response.result.dictionary["items"].collection;
      }
      if (response.result.dictionary.ContainsKey("equipments"))
      {
        m_equipments = response.result.dictionary["equipments"].collection;
      }

      // A missing or false result flag gives the generic alert. The error_code branch is reached
      // only when result is true and a code is still present.
      if (ErrorCheck(response.result.dictionary))
      {
        Container.Get<ModalService>().OpenAlert("購入エラー", "購入に失敗しました", () => RemoveSelf());
      }
      else if (response.result.dictionary.ContainsKey("error_code"))
      {
        string message = CheckErrorCode((int)response.result.dictionary["error_code"]);
        Container.Get<ModalService>().OpenAlert("購入エラー", message, () => RemoveSelf());
      }
      else
      {
        yield return StartCoroutine(MakeItems());
        view.button.OnClickAsObservable().Subscribe(_ => OnClickConfirmButton());
      }

    }

    /// <summary>
    /// Returns true, meaning failure, for a null dictionary, a missing "result" key or a result of
    /// false.
    /// </summary>
    bool ErrorCheck(Or.Serialization.JsonDictionary result)
    {
      if (result == null || result.ContainsKey("result") == false) { return true; }
      if (!(bool)result["result"]) { return true; }
      return false;
    }

    /// <summary>
    /// Codes 1 to 5 each have their own message; any other code gets a generic one.
    /// </summary>
    string CheckErrorCode(int errorCode)
    {
      string message = null;
      
      switch (errorCode)
      {
        case 1:
          message = "エルドライトではないアイテムを使用しています";
          break;
        case 2:
          message = "付与するアイテム・装備が設定されていません。\n運営にご連絡ください。";
          break;
        case 3:
          message = "イベント期間が切れています";
          break;
        case 4:
          message = "購入数の上限を超えて購入しようとしております";
          break;
        case 5:
          message = "お金・魔法石のどちらかが足りません";
          break;
        default:
          message = "エラーが発生しました";
          break;
      }

      return message;
    }

    IEnumerator MakeItems()
    {
      int itemCount = 0;
      if (m_items != null)
      {
        foreach (Or.Serialization.JsonDictionary item in m_items)
        {
          var obj = GameObject.Instantiate(view.inItemNamePrefab);
          obj.transform.SetParent(view.content);
          // Each row reads like "name x3". The quantity is cast to a string, not formatted from a
          // number.
          obj.GetComponent<UnityEngine.UI.Text>().text = (string)item["item_name"] + " x" + (string)item["quantity"];
        }
        itemCount = m_items.Count;
      }
      int equipmentCount = 0;
      if (m_equipments != null)
      { 
        foreach (Or.Serialization.JsonDictionary equipment in m_equipments)
        {
          var obj = GameObject.Instantiate(view.inItemNamePrefab);
          obj.transform.SetParent(view.content);
          obj.GetComponent<UnityEngine.UI.Text>().text = (string)equipment["equipment_name"] + " x" + (string)equipment["quantity"];
        }
        equipmentCount = m_equipments.Count;
      }

      // Items and equipments share one list, so 7 items plus 4 equipments make 11 and show the
      // arrow.
      if (itemCount + equipmentCount > 10)
      {
        view.arrow.SetActive(true);
      }
      yield break;
    }


    private void OnClickCloseButton()
    {
      RemoveSelf();
    }

    private void OnClickConfirmButton()
    {
      RemoveSelf();
    }
  }
}
