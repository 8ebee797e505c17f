/*
 * Result popup shown after a trade. It displays the traded entry's name, category and icon with
 * the quantity from Args, and its confirm, close and back buttons each only close it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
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
  public class Event2016NewYearTradeOrderResultAction : Brirezo.Core.Action<Event2016NewYearTradeOrderResultView>
  {
    public class Args : Brirezo.Core.ActionArgs
    {
      public Or.Serialization.JsonDictionary item;
      public int quantity;

      public Args(Or.Serialization.JsonDictionary item, int quantity)
      {
        this.item = item;
        this.quantity = quantity;
      }
    }

    private Args m_args;

    public Event2016NewYearTradeOrderResultAction() { }

    protected override IEnumerator OnViewLoad(Brirezo.Core.ViewLoadEvent eventData)
    {

      // This quantity is the one requested, passed in by the trade screen, not a value read from a
      // server reply.
      m_args = eventData.args as Args;

      view.itemName.text = m_args.item["name"];
      view.quantity.number = m_args.quantity;
      view.category.selectedKey = m_args.item["type"];
      view.itemIcon.Load(ImageHelper.GetItemShopIconPath(((int)m_args.item["image_id"])));

      view.confirmButton.OnClickAsObservable().Subscribe(_ => RemoveSelf());
      view.header.closeButton.OnClickAsObservable().Subscribe(_ => RemoveSelf());
      view.header.backButton.OnClickAsObservable().Subscribe(_ => RemoveSelf());
      yield break;

    }

    private void OnViewAdd()
    {

    }

    private void OnViewRemove()
    {

    }
  }
}
