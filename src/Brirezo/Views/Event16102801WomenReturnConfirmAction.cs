/*
 * Shows the cost of ending a card's rest early and asks the player to confirm. The Args item and
 * stone counts are written into two lines, and each line is hidden when its count is 0. The stone
 * name depends on the service platform. The return button closes with Result(true); cancel and the
 * header close button close with a null result, which the caller treats as not confirmed.
 */
using Brirezo.Core;
using Brirezo.Services;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Or.Serialization;
using System.Collections;

namespace Brirezo.Views
{
  public class Event16102801WomenReturnConfirmAction : Brirezo.Core.Action<Event16102801WomenReturnConfirmView>
  {
    public class Args : ActionArgs
    {
      public readonly int itemCount;
      public readonly int stoneCount;
      public readonly JsonDictionary skipItemData;

      public Args(int itemCount, int stoneCount, JsonDictionary skipItemData)
      {
        this.itemCount = itemCount;
        this.stoneCount = stoneCount;
        this.skipItemData = skipItemData;
      }
    }

    public class Result : ActionResult
    {
      public readonly bool confirmed;

      public Result(bool confirmed)
      {
        this.confirmed = confirmed;
      }
    }

    private Args m_args;

    protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
    {
      m_args = eventData.args as Args;
      // The item line is built before its visibility is decided, so skipItemData must carry
      // item_name even when no items are needed.
      view.itemName.text = "・" + (string)m_args.skipItemData["item_name"] + m_args.itemCount.ToString() + "個";
      if (engine.config.general.SERVICE_PLATFORM == Brirezo.Types.ServicePlatform.TORVATRA)
      {
        view.stoneName.text = "・  シャインストーン" + m_args.stoneCount.ToString() + "個";
      }
      else
      {
        view.stoneName.text = "・  ストーン" + m_args.stoneCount.ToString() + "個";
      }
      view.itemName.gameObject.SetActive(m_args.itemCount != 0);
      view.stoneName.gameObject.SetActive(m_args.stoneCount != 0);

      // Actions
      view.returnButton.OnClickAsObservable().Subscribe(_ => OnClickReturnButton());
      view.cancelButton.OnClickAsObservable().Subscribe(_ => RemoveSelf(null));
      view.header.closeButton.OnClickAsObservable().Subscribe(_ => RemoveSelf(null));
      yield break;
    }

    void OnClickReturnButton()
    {
      RemoveSelf(new Result(true));
    }

    void OnViewAdd()
    {
    }
  }
}
