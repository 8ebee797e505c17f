/*
 * Detail popup that lists the goods inside one lineup entry. On load it asks the server for the
 * names of the goods under the entry's item_shop_id, shows the entry's icon and name, and adds one
 * text row per returned name under view.content. Both buttons only close the popup.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Services;
using Brirezo.Views;
using UnityEngine.SceneManagement;
using Brirezo.Commands;
using Brirezo.Helpers;

namespace Brirezo.Views
{
  public class Event2016NewYearLuckybackDetailAction : Brirezo.Core.Action<Event2016NewYearLuckybackDetailView>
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
    private Or.Serialization.JsonCollection m_items = null;

    public Event2016NewYearLuckybackDetailAction() { }

    protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
    {

      m_args = eventData.args as Args;

      var response = engine.rpc.ObtainResponse();
      // Waits for the RPC to finish before response is read.
      yield return engine.rpc.CallWait(Event16010101.GetLineupGoodsNameList((int)m_args.item["item_shop_id"]), response);
      view.arrow.SetActive(false);

      view.itemIcon.selectedKey = m_args.item["image_id"].ToString();
      view.itemName.text = m_args.item["name"];

      // A null, empty or non-collection result leaves the list empty and keeps the arrow hidden.
      if (response.result != null && response.result.IsCollection && response.result.collection != null && response.result.collection.Count > 0)
      { 
        m_items = response.result.collection;
        yield return StartCoroutine(MakeItems());

        // The arrow appears only when there are more than ten names; exactly 10 keeps it hidden.
        if(m_items.Count > 10)
        {
          view.arrow.SetActive(true);
        }
      }

      view.button.OnClickAsObservable().Subscribe(_ => OnClickConfirmButton());
      view.header.closeButton.OnClickAsObservable().Subscribe(_ => OnClickCloseButton());
    }

    IEnumerator MakeItems()
    {
      if (m_items != null)
      {
        foreach (var item in m_items)
        {
          var obj = GameObject.Instantiate(view.inItemNamePrefab);
          obj.transform.SetParent(view.content);
          // Each element is taken as a plain string.
          obj.GetComponent<UnityEngine.UI.Text>().text = (string)item;
        }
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
