/*
 * Performs the rest skip for a list of card sequence ids and reports what it cost. On load it
 * sends the ids to the server and waits for the reply. An error reply opens an alert that closes
 * the popup. Otherwise the used item and stone quantities are shown, and each line is hidden when
 * its quantity is zero. The button and the header close button both close with Result(true).
 */
using Brirezo.Commands;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Brirezo.Views
{
  public class Event16102801WomenReturnResultAction : Brirezo.Core.Action<Event16102801WomenReturnResultView>
  {
    public class Args : ActionArgs
    {
      public readonly List<int> cardSeqIds;

      public Args(List<int> cardSeqIds)
      {
        this.cardSeqIds = cardSeqIds;
      }
    }

    public class Result : ActionResult
    {
      public readonly bool clicked;

      public Result(bool clicked)
      {
        this.clicked = clicked;
      }
    }

    private Args m_args;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      m_args = eventData.args as Args;
      var response = engine.rpc.ObtainResponse();
      // The list is sent as an array in one call, so all listed cards are handled by a single
      // request.
      yield return engine.rpc.CallWait(Brirezo.Commands.Event16102801.SkipBreakTime(m_args.cardSeqIds.ToArray()), response);

      // Unlike the single-card check, any error key counts as failure here, even one with an empty
      // value.
      if (response.result.dictionary.ContainsKey("error"))
      {
        Container.Get<ModalService>(null).OpenAlert("社員の復帰に失敗しました", (string)response.result.dictionary["error"], RemoveSelf, true, 0.8f);
      }
      else
      {
        // The quantities are cast to string for the text and to int for the zero checks below, so
        // the reply's values must support both casts.
        view.itemName.text = "・" + (string)response.result.dictionary["skip_item_data"].dictionary["item_name"] + (string)response.result.dictionary["use_item_quantity"] + "個";
        if (engine.config.general.SERVICE_PLATFORM == Brirezo.Types.ServicePlatform.TORVATRA)
        {
          view.stoneName.text = "・  シャインストーン" + (string)response.result.dictionary["use_stone_quantity"] + "個";
        }
        else
        {
          view.stoneName.text = "・  ストーン" + (string)response.result.dictionary["use_stone_quantity"] + "個";
        }
        if((int)response.result.dictionary["use_item_quantity"] == 0)
        {
          view.itemName.gameObject.SetActive(false);
        }
        if ((int)response.result.dictionary["use_stone_quantity"] == 0)
        {
          view.stoneName.gameObject.SetActive(false);
        }

        // Actions
        view.button.OnClickAsObservable().Subscribe(_ => RemoveSelf(new Result(true)));
        view.header.closeButton.OnClickAsObservable().Subscribe(_ => RemoveSelf(new Result(true)));
      }
    }

    void OnViewAdd()
    {
    }
  }
}
